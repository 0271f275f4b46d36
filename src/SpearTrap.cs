/*
 * Kills the player outright when a layer-10 collider enters the trap's trigger. It can also play
 * the trap sound at the player's position.
 */
using UnityEngine;

public class SpearTrap : MonoBehaviour {
	public AudioClip SFXTrap;

	private MyHealth myHealthScript;

	public bool playSFXTrap= true;

	void Start() {
		myHealthScript = GameManager.playerTransform.GetComponent<MyHealth>(); 
	}

	void OnTriggerEnter (Collider coli) {
		if (coli.gameObject.layer == 10) {
			if (playSFXTrap)
				AudioSource.PlayClipAtPoint(SFXTrap, GameManager.playerTransform.position, 0.4f);
			myHealthScript.instantKill();
		}
	}

}
