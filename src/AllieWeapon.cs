/*
 * Forwards the weapon's attack-state and damage queries to the linked AllieAI script, which holds
 * both values.
 */
using UnityEngine;

// requiere que el arma tenga colisiones
[RequireComponent (typeof (BoxCollider))]
[RequireComponent (typeof (Rigidbody))]

public class AllieWeapon : MonoBehaviour {
	
	public AllieAI allieScript;

	public bool imAttacking() {
	
		return allieScript.imAttacking();
		
	}
	
	public float getWeaponDamage() {
		
		return allieScript.getWeaponDamage();
		
	}
	
}
