/*
 * On a layer-10 trigger entry, opens both doors, plays the pickup clip at the player at 0.4
 * volume, and destroys itself so it fires only once.
 */
using UnityEngine;

public class keyOpenDoor : MonoBehaviour {

	public	Animation	doorLeft;
	public	Animation	doorRight;
	public	AudioClip	SFXPickup;

	void OnTriggerEnter(Collider coli){
		if(coli.gameObject.layer == 10){
			doorLeft.Play();
			doorRight.Play();
			AudioSource.PlayClipAtPoint(SFXPickup, GameManager.playerTransform.position, 0.4f);
			Destroy(gameObject);
		}
	}
}
