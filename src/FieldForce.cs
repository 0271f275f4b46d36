/*
 * A destructible barrier that spawns enemies. startSpawning calls spawnEnemyMethod every spawnRate
 * seconds. Each call starts spawnEnemy, which takes a pooled enemy at a random spawn point and
 * starts its battle. Player weapon and spell triggers lower life through reduceLife. When life
 * reaches zero, reduceLife stops spawning, deactivates the listed objects, plays a sound, disables
 * the component and spawns smoke.
 */
using UnityEngine;
using System.Collections;

public class FieldForce : MonoBehaviour {

	public float life = 500f;
	public float spawnRate = 15f;
	public AudioClip SFXHit;
	public AudioClip SFXDestroyed;
	public Transform spawnPointsParent;
	public Transform enemyPrefab;
	private Transform[] spawnPoint;
	private int totalSpawnPoints;
	private PlayerMain playerScript;
	public GameObject[] disableGameObjects;
	private int totalToDisable;
	public SpellManager spellManager;
	public bool isDestroyed;
	public Transform smokeEffect;
	public Transform smokePoint;

	public void showMessage () {
		playerScript.showPanelText ();
	}

	public void hideMessage () {
		playerScript.hidePanelText ();
	}

	void Awake () {
		// GetComponentsInChildren includes spawnPointsParent's own transform, so the parent can
		// also be picked as a spawn point.
		spawnPoint = spawnPointsParent.GetComponentsInChildren<Transform>();
		totalSpawnPoints = spawnPoint.Length;
		totalToDisable = disableGameObjects.Length;
	}

	// In Start: the player and spell manager come with the level's prefabs, after the level's objects wake.
	void Start () {
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		spellManager = GameManager.spellManagerTransform.GetComponent<SpellManager>();
		// Difficulty overrides the inspector values; hard, for example, spawns every 8s with 600
		// life.
		switch (GameManager.difficulty) {
		case GameManager.gameDifficulty.normal:
			spawnRate = 10f;
			life = 500f;
			break;
		case GameManager.gameDifficulty.hard:
			spawnRate = 8f;
			life = 600f;
			break;
		case GameManager.gameDifficulty.hardcore:
			spawnRate = 6f;
			life = 700f;
			break;
		case GameManager.gameDifficulty.heroic:
			spawnRate = 4f;
			life = 800f;
			break;
		}
	}

	/// <summary>
	/// For example, 500 life hit for 120 leaves 380 and plays the hit sound, and any hit that
	/// brings life to 0 or below destroys the barrier.
	/// </summary>
	void reduceLife (float howMuch) {
		life -= howMuch;
		if (life <= 0f) {
			isDestroyed = true;
			stopSpawning ();
			for (int i=0; i < totalToDisable; i++) {
				disableGameObjects[i].active = false; // desactiva el objeto
			}
			if (SFXDestroyed != null) AudioSource.PlayClipAtPoint (SFXDestroyed, GameManager.playerTransform.position, .4f);
			this.enabled = false;
			PoolManager.Pools["Explosions"].Spawn(smokeEffect, smokePoint.position, smokePoint.rotation);
		} else if (SFXHit != null) AudioSource.PlayClipAtPoint (SFXHit, GameManager.playerTransform.position, .4f);
	}

	IEnumerator spawnEnemy () {
		yield return new WaitForSeconds (1f);
		Transform newPosition = spawnPoint[Random.Range(0, totalSpawnPoints)];
		Transform newEnemy = PoolManager.Pools["Enemies"].Spawn (enemyPrefab, newPosition.position, GameManager.playerTransform.rotation);
		// The battle starts after the new enemy's Start, which sets it up and disables it.
		yield return null;
		newEnemy.GetComponent<EnemyAI>().startBattle ();
	}

	void OnTriggerEnter (Collider coli) {
		// Disabling the component does not stop trigger messages; a destroyed barrier takes no more hits.
		if (isDestroyed) return;
		// A weapon collider counts only when imAttacking returns the same layer number it was
		// asked about.
		if ((coli.gameObject.layer == 21) && (playerScript.imAttacking (21) == 21)) {
			reduceLife (playerScript.getWeaponDamage ());
		} else if ((coli.gameObject.layer == 24) && (playerScript.imAttacking (24) == 24)) { // magic burst
			reduceLife (playerScript.getWeaponDamage ());
		}
		// This check is a separate if, so spell colliders are tested too. Damage is looked up by
		// tag, skips "Tornado", and is multiplied while the player has ancient power.
		if ((coli.gameObject.layer == 13) && (coli.gameObject.tag != "Tornado")) { // spells
			float spellDamage = spellManager.getSpellDamage (coli.gameObject.tag);
			if (playerScript.iveAncientPower ()) {
				spellDamage *= playerScript.getAncientPowerMultiplier ();
			}
			reduceLife (spellDamage);
		}
		
	}

	public void spawnEnemyMethod() {
		if (playerScript.imDead) {
			stopSpawning ();
		} else {
			StartCoroutine ("spawnEnemy");
		}
	}

	public void startSpawning () {
		// The first spawn starts immediately, then one every spawnRate seconds.
		InvokeRepeating ("spawnEnemyMethod", 0f, spawnRate);
	}

	public void stopSpawning () {
		// CancelInvoke without a name cancels every invoke on this component.
		CancelInvoke ();
	}
}
