/*
 * Sends OnDamage with a random amount between the two limits to any body touching this collider,
 * both on first contact and on each physics step while contact lasts.
 */
using UnityEngine;

[AddComponentMenu("Bun Bun/Trap/Collision Trap")]
public class CollisionTrap:MonoBehaviour {
	[SerializeField]
	float _minDamage = 2;
	[SerializeField]
	float _maxDamage = 5;

	void OnCollisionEnter (Collision collision) {
		collision.gameObject.SendMessage("OnDamage", Random.Range(_minDamage, _maxDamage), SendMessageOptions.DontRequireReceiver);
	}

	void OnCollisionStay (Collision collision) {
		collision.gameObject.SendMessage("OnDamage", Random.Range(_minDamage, _maxDamage), SendMessageOptions.DontRequireReceiver);
	}
}
