using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled mana pickup in the "Effects" pool. After a delay it homes in on the player, and on
/// contact it despawns, shows a glow and adds mana.
/// </summary>
public class ManaFollowPlayer : MonoBehaviour {
	
	public float secondsToFollowPlayer = 5.0f;
	
	public AudioClip SFXPickUp;

	/// <summary>
	/// Not reset on spawn, so a reused instance keeps the last value set.
	/// </summary>
	private int howManyMana = 10;
	
	// Character Controller object references
    private Transform thisTransform;
	private Rigidbody thisRigidbody;
	
	// Glow effect
	public Transform glowPrefab;
	private Transform glowEffect;
	
	// Reference to PlayerMain.cs
	private PlayerMain playerScript;
	
	// Use this for initialization
	void Awake () {
        thisTransform = this.transform;	
	}
	
	// Use this for initialization
	void Start () {
		// Access player
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}
	
	public void setHowManyMana(int newMana) {
		howManyMana = newMana;
	}
	
	// Called by factory when spawned
	void OnSpawned(){
		// Start following coroutine
		StartCoroutine("goToPlayer");
	}	
	
	IEnumerator goToPlayer(){
		yield return new WaitForSeconds(secondsToFollowPlayer);

		// The loop ends once the pickup is despawned.
		while (PoolManager.Pools["Effects"].IsSpawned(thisTransform)) {
			thisTransform.LookAt(GameManager.playerTransform.position);
			// Moves a deltaTime fraction of the remaining gap each frame, about 1/60 at 60 fps, so
			// it slows as it closes in.
			thisTransform.position = Vector3.Lerp(thisTransform.position,GameManager.playerTransform.position,Time.deltaTime);
			
			// Keep it vertically moved to the player
			Vector3 newY = new Vector3(thisTransform.position.x,GameManager.playerTransform.position.y+1.5f,thisTransform.position.z);
			
			// Height is pinned to the player's y + 1.5 every frame.
			thisTransform.position = newY;
			
            yield return null;
		}	
	}
	
	IEnumerator despawnGlow(){
		// The glow it was started for: the pool may hand this pickup out again within the wait.
		Transform glow = glowEffect;
		yield return new WaitForSeconds(3.0f);	
		PoolManager.Pools["Effects"].Despawn(glow);
	}

	// Activate for Coli
	void OnTriggerEnter(Collider coli){
		// Don't count other mana / glow collisions
		if (coli.gameObject.layer == 10 || coli.gameObject.layer == 21 || coli.gameObject.layer == 24) {
			// Guards against counting one pickup twice when several colliders touch in the same
			// frame.
			if (PoolManager.Pools["Effects"].IsSpawned(thisTransform)) {
				// Despawn mana meassge
				PoolManager.Pools["Effects"].Despawn(thisTransform);
				// Create a glow effect until anim finishes
				Vector3 glowPos = new Vector3(GameManager.playerTransform.position.x,GameManager.playerTransform.position.y+1.5f,GameManager.playerTransform.position.z);
				glowEffect = PoolManager.Pools["Effects"].Spawn(glowPrefab,glowPos,thisTransform.rotation);		
				// Parented to the player so the glow follows them.
				glowEffect.parent = GameManager.playerTransform;
				// Runs on the player: this pickup is inactive once despawned.
				playerScript.StartCoroutine(despawnGlow());
						
				// SFX
				AudioSource.PlayClipAtPoint(SFXPickUp,GameManager.playerTransform.position,0.4f);
			
				playerScript.addMana(howManyMana);
			}
		}
	}
}
