/*
 * A pickup that, when a collider on layer 10 enters its trigger, passes valuePotion to the
 * player's addHealth or addMana according to PotionType. It then plays its clip at the player and
 * deactivates itself, and its glow renderer is shown only while the potion is on screen.
 */
using UnityEngine;

public class Potion : MonoBehaviour {
	
	public enum typePotion{ health, mana };
	public typePotion PotionType = typePotion.health;
	public ParticleSystem glowParticles;
	public AudioClip SFXClip;
	
	private PlayerMain playerScript;
	public float valuePotion = 10f;

	// Use this for initialization
	void Start () {
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		// Hides the glow at start until a later visibility callback turns it back on.
		OnBecameInvisible();
	}

	void OnTriggerEnter(Collider coli){
		if(coli.gameObject.layer == 10){
			switch(PotionType){
			case typePotion.health:
				playerScript.addHealth(valuePotion);
				break;
			case typePotion.mana:
				playerScript.addMana(valuePotion);
				break;
			}
			
			if(SFXClip != null){
				AudioSource.PlayClipAtPoint(SFXClip, GameManager.playerTransform.position, 0.4f);
			}
			
			if(glowParticles != null){
				glowParticles.gameObject.active = false;
			}
			this.gameObject.active = false;
		}
	}
	
	void OnBecameVisible(){
		if(glowParticles != null){
			glowParticles.renderer.enabled = true;
		}
	}
	
	void OnBecameInvisible(){
		if(glowParticles != null){
			glowParticles.renderer.enabled = false;
		}
	}

}
