/*
 * Caches its transform and logs the root object when it wakes.
 */
using UnityEngine;

public class EnemyWeaponHit : MonoBehaviour {

	PlayerMain playerScript;
	Transform thisTransform;
	
	void Awake () {
		thisTransform = transform;
		Debug.Log (thisTransform.root);
	}

	void OnTriggerEnter (Collider coli) {
		
		if (coli.gameObject.layer == 10) {

		}
	}
}
