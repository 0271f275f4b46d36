/*
 * A pooled spell projectile that, when it hits something, returns itself to the "Spells" pool,
 * spawns impact effects from the "Explosions" pool and plays SFXHit at its position. The effects
 * depend on explosionType: Fire spawns every prefab in prefabExplosion, and the other kinds spawn
 * their single effect Transform if it is set. OnSpawned starts a timed despawn when duration is
 * above zero, and each hit path stops that timer before despawning. Trigger hits only count when
 * canDamagePlayer is false, while physics collisions can also damage the player. OnDespawned
 * clears canDamagePlayer, so whatever spawns a hostile spell has to set it again for each spawn.
 */
using UnityEngine;
using System.Collections;

public class MagicCollisions : MonoBehaviour {
	
	public bool canDamagePlayer;
	
	public ParticleEmitter[] prefabExplosion;
	
	public AudioClip SFXHit;
	
	public Explosions explosionType;
	
	public Transform arcaneExplosionEffect;
	public Transform lightningExplosionEffect;
	public Transform normalExplosionEffect;
	
	public float duration = 5.0f; // Seconds before despawning, 0 to keep it
	public float damageToPlayer = 20.0f;
	
	// Character Controller object references
	private Transform thisTransform;
	/// <summary>
	/// Cached once in Awake, so the Fire loops use the array length as it was at that point.
	/// </summary>
	private int prefabExplosionLength;
	
	// Reference to PlayerMain.cs
	private PlayerMain playerScript;
	
	/// <summary>
	/// Fire is the only kind that uses the prefabExplosion array; the other three each map to one
	/// optional effect Transform.
	/// </summary>
	public enum Explosions {
		Fire = 0,
		Arcane = 1,
		Lightning = 2,
		Normal = 3
	}
	
	void Awake () {
		thisTransform = this.transform;
		prefabExplosionLength = prefabExplosion.Length;
	}
	
	void Start () {
		// Access player
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}
	
	// Functions
	void makeExplosion(){
		// Guards against a second hit in the same moment: once this instance is despawned, any
		// further trigger or collision calls return here without spawning effects twice.
		if (!PoolManager.Pools["Spells"].IsSpawned(thisTransform)) {
			return;
		}
		if (duration > 0.0f) {
			// The timer was started by name in OnSpawned, so it has to be stopped by the same
			// name.
			StopCoroutine("TimedDespawn");
		}
		PoolManager.Pools["Spells"].Despawn(thisTransform);
		
		for (int i=0;i<prefabExplosionLength;i++) {
			PoolManager.Pools["Explosions"].Spawn(prefabExplosion[i],thisTransform.position,thisTransform.rotation);
		}
		AudioSource.PlayClipAtPoint(SFXHit,thisTransform.position);
	}
	
	void makeNormalExplosion(){
		if (!PoolManager.Pools["Spells"].IsSpawned(thisTransform)) {
			return;
		}
		if (duration > 0.0f) {
			StopCoroutine("TimedDespawn");
		}
		PoolManager.Pools["Spells"].Despawn(thisTransform);
		
		if (normalExplosionEffect != null) {
			PoolManager.Pools["Explosions"].Spawn(normalExplosionEffect,thisTransform.position,thisTransform.rotation);
		}
		AudioSource.PlayClipAtPoint(SFXHit,thisTransform.position);
	}
	
	void makeArcaneExplosion(){
		if (!PoolManager.Pools["Spells"].IsSpawned(thisTransform)) {
			return;
		}
		if (duration > 0.0f) {
			StopCoroutine("TimedDespawn");
		}
		PoolManager.Pools["Spells"].Despawn(thisTransform);
		
		if (arcaneExplosionEffect != null) {
			PoolManager.Pools["Explosions"].Spawn(arcaneExplosionEffect,thisTransform.position,thisTransform.rotation);
		}
		AudioSource.PlayClipAtPoint(SFXHit,thisTransform.position);
	}
	
	void makeLightningExplosion(){
		if (!PoolManager.Pools["Spells"].IsSpawned(thisTransform)) {
			return;
		}
		if (duration > 0.0f) {
			StopCoroutine("TimedDespawn");
		}
		PoolManager.Pools["Spells"].Despawn(thisTransform);
		
		if (lightningExplosionEffect != null) {
			PoolManager.Pools["Explosions"].Spawn(lightningExplosionEffect,thisTransform.position,thisTransform.rotation);
		}
		AudioSource.PlayClipAtPoint(SFXHit,thisTransform.position);
	}
	
	// Activate for Coli
	void OnTriggerEnter(Collider collider){
		if (!canDamagePlayer) {
			// Only colliders on layers 14 or 22 set off a trigger explosion. Every other layer
			// passes through.
			if (collider.gameObject.layer == 14 || collider.gameObject.layer == 22) {
				switch (explosionType) {
					case Explosions.Fire:{makeExplosion();}break;
					case Explosions.Arcane:{makeArcaneExplosion();}break;
					case Explosions.Lightning:{makeLightningExplosion();}break;
					case Explosions.Normal:{makeNormalExplosion();}break;
				}
			}
		}
	}
	
	// Called by factory when despawned
	void OnDespawned(){
		// Resets on every despawn, so a reused instance starts out harmless unless its spawner
		// sets the flag again.
		canDamagePlayer = false;
	}
	
	// Called by factory when spawned
	void OnSpawned(){
		if (duration > 0.0f) {
			StartCoroutine("TimedDespawn");
		}
	}
	
	// Coroutines
	IEnumerator TimedDespawn(){
		yield return new WaitForSeconds(duration);
		PoolManager.Pools["Spells"].Despawn(thisTransform);
	}
	
	void OnCollisionEnter(Collision collision){
		if (!PoolManager.Pools["Spells"].IsSpawned(thisTransform)) {
			return;
		}
		
		if (canDamagePlayer && collision.gameObject.layer == 10) {
			// The first contact point is used both for the dodge distance test and as the hit
			// position passed to the player.
			Vector3 hitPoint = collision.contacts[0].point;
			if (playerScript.isDodging()) {
				// Only hit a dodging player when close to the dodge point
				float distance = (playerScript.dodgePoint.position - hitPoint).sqrMagnitude;
				// The distance is squared, so the radius is about 0.67 units. A contact 0.5 away
				// gives 0.25, which counts as a hit. A contact 0.7 away gives 0.49, which returns
				// early, so the spell is not despawned and keeps flying past the dodging player.
				if (distance < 0.45f) {
					playerScript.getEnemyHit(damageToPlayer,hitPoint,thisTransform.rotation);
				} else {
					return;
				}
			} else {
				playerScript.getEnemyHit(damageToPlayer,hitPoint,thisTransform.rotation);
			}
		}
		
		// Any collision reaches this point, including ones with no player damage, so the spell
		// explodes on whatever it touches.
		if (duration > 0.0f) {
			StopCoroutine("TimedDespawn");
		}
		PoolManager.Pools["Spells"].Despawn(thisTransform);
		
		switch (explosionType) {
			case Explosions.Fire:{
				for (int i=0;i<prefabExplosionLength;i++) {
					PoolManager.Pools["Explosions"].Spawn(prefabExplosion[i],thisTransform.position,thisTransform.rotation);
				}
			}break;
			case Explosions.Arcane:{
				if (arcaneExplosionEffect != null) {
					PoolManager.Pools["Explosions"].Spawn(arcaneExplosionEffect,thisTransform.position,thisTransform.rotation);
				}
			}break;
			case Explosions.Lightning:{
				if (lightningExplosionEffect != null) {
					PoolManager.Pools["Explosions"].Spawn(lightningExplosionEffect,thisTransform.position,thisTransform.rotation);
				}
			}break;
			case Explosions.Normal:{
				if (normalExplosionEffect != null) {
					PoolManager.Pools["Explosions"].Spawn(normalExplosionEffect,thisTransform.position,thisTransform.rotation);
				}
			}break;
		}
		AudioSource.PlayClipAtPoint(SFXHit,thisTransform.position);
	}
}
