/*
 * A projectile that damages the player when it enters the player's layer-10 trigger, and destroys
 * itself there, on layers 8, 14, 17 or 28, or after destroyAfter seconds. Awake caches the
 * transform, the player script and the clip count. Start schedules the timed destroy, and
 * OnTriggerEnter picks the player branch or the surface branch by layer.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]

public class ArrowHitPlayer : MonoBehaviour {
	
	public float 		damage = 8f;
	public float		destroyAfter = 35f;
	
	private Transform 	thisTransform;

	public AudioClip[] 	SFXHit;
	private int totalSFX;
	
	private PlayerMain playerScript;
	
	public ParticleSystem fireEmitter;
	
	public void activateFire() {
		
		// Raises damage by half, e.g. 8 becomes 12; a second call compounds this to 18.
		damage += damage/2;
		
		fireEmitter.enableEmission = true;
		
	}
	
	void Awake() {
		
		thisTransform = transform;
		
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		
		totalSFX = SFXHit.Length;
		
	}
	
	// Use this for initialization
	void Start () {
		Destroy (gameObject, destroyAfter);	
	}
	
	void playHitSound() {
		if(totalSFX > 0) {
			AudioSource.PlayClipAtPoint(SFXHit[Random.Range(0, totalSFX)], GameManager.playerTransform.position, 0.4f);	
		}
	}
	
	void OnTriggerEnter (Collider coli) {
		
		// hitt the player
		if(coli.gameObject.layer == 10) {
						
			Vector3 myHitPoint = coli.ClosestPointOnBounds(thisTransform.position);
			
			playerScript.getEnemyHit(damage, myHitPoint, thisTransform.rotation);
			
			playHitSound();
			
			Destroy (gameObject);
			
		// hit some wall or other walkable element
		} else if(coli.gameObject.layer == 8 || coli.gameObject.layer == 14 || coli.gameObject.layer == 17 || coli.gameObject.layer == 28) {
			
			Destroy (gameObject);
			
		}
		
	}
	
}
