/*
 * Sends OnDamage with a random amount between the two limits to anything inside this trigger
 * collider, both when it enters and on each physics step while it stays.
 */
using UnityEngine;

[AddComponentMenu("Bun Bun/Trap/Contact Trap")]
public class ContactTrap:MonoBehaviour {
	[SerializeField]
	float _mininumDamage = 2;
	[SerializeField]
	float _maximumDamage = 5;
  
    void OnTriggerEnter (Collider other) {
		other.gameObject.SendMessage("OnDamage", Random.Range(_mininumDamage, _maximumDamage), SendMessageOptions.DontRequireReceiver);
  	}
	
	void OnTriggerStay (Collider other) {
		other.gameObject.SendMessage("OnDamage", Random.Range(_mininumDamage, _maximumDamage), SendMessageOptions.DontRequireReceiver);
	}
}
