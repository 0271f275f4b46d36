/*
 * Runs a boss fight. startBattle removes the barrier collider and rigidbody from the parent,
 * starts the boss music and plays a timed intro on a separate camera, after which the boss enables
 * itself and chases. In combat it mixes melee swings with spells taken from the Spells pool, and
 * makingSpecialAttack holds it still during the windup. OnDie clears GameManager.bossFight, stops
 * a pending spell and fades into a dialog. startBattle must run before startCrowEffect, which uses
 * the cameras and fade script it looks up.
 */
using UnityEngine;
using System.Collections;

public class KimeraAI : EnemyAI {
	public float fadeMaterialsDuration = 2;
	public Transform crowStormEffect;
	public Camera cameraKimera;
	public rotateAroundKimera cameraKimeraScript;

	public Transform kimeraArm;

	public float specialAttackPercent = 15.0f;

	public float specialAttackSpeed = 25.0f;
	public Transform specialAttackStartPoint;
	public Transform[] specialAttackPrefabs;

	public float rangeSpecialAttackDistance = 200;

	private bool makingSpecialAttack = false;

	private float idle2Rate = 8.0f;
	
	private int totalSpecialAttacks;

	// Convert Materials
	public Material[] currentMaterials;
	public Material[] realMaterials;
	public SkinnedMeshRenderer skinnedMesh;

	private BoxCollider blockCollider;
	private Rigidbody blockRigidbody;

	public AudioClip specialAttackSFX;

	private MusicController musicScript;
	private Camera mainCameraObj;

	public DialogManager dialogManagerScript;

	void Awake() {
		// The parent's collider and rigidbody are cached here so that startBattle can destroy them
		// when the fight opens.
		totalSpecialAttacks = specialAttackPrefabs.Length;

		blockCollider = transform.parent.GetComponent<BoxCollider>();
		blockRigidbody = transform.parent.GetComponent<Rigidbody>();
	}
	
	IEnumerator startCrowEffect() {
		// Intro timeline: fade for 0.5 s, then switch to the boss camera and wait 4 s. Crows spawn
		// and live 4.5 s, the real materials swap in 2.5 s later, and after 4 more seconds (11 s
		// in all) control returns. The battle layer and navigation are turned on only at that end.
		GameManager.bossFight = true;
		fadeCameraObject.CameraFadeIn();
		yield return new WaitForSeconds(0.5f);
		
		mainCameraObj.enabled = false;
		fadeCameraObject.CameraFadeOutImmediate();
		
		cameraKimeraScript.enabled = true;
		cameraKimera.enabled = true;
		
		yield return new WaitForSeconds(4);
		
		Transform effectCrow = (Transform)Instantiate(crowStormEffect, transform.position, transform.rotation);
		Destroy(effectCrow.gameObject, 4.5f);
		
		yield return new WaitForSeconds(2.5f);
		//Convert materials
		skinnedMesh.renderer.materials = realMaterials;

		
		animation.CrossFade("idle2");
		
		AudioSource.PlayClipAtPoint(SFXPresence[0], GameManager.playerTransform.position, 0.4f);
		
		yield return new WaitForSeconds(4);
		state = EnemyState.idle;		
		// Setting enabled lets Update run from here on if the component was disabled.
		enabled = true;
		
		healthProgressBar = healthTransform.GetComponent<UIProgressBar>();
		healthProgressBar.Hide(false);
		gameObject.layer = 14; //change to the battle layer just after he could do something
		activateNavigation(true);

		cameraKimera.enabled = false;
		cameraKimeraScript.enabled = false;
		mainCameraObj.enabled = true;
	}
	
	public override void startBattle() {
		fadeCameraObject = GameObject.Find("Fade Script").GetComponent<FadeScript>();
		mainCameraObj = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		musicScript = GameObject.Find("Music Manager").GetComponent<MusicController>();

		// Remover las barreras
		Destroy(blockCollider);
		Destroy(blockRigidbody);
		
		musicScript.playMusic(5);
		StartCoroutine("startCrowEffect");
		
		startAllDynamicMana();
	}
	
	IEnumerator launchSpecialAttack() {
		AudioSource.PlayClipAtPoint(specialAttackSFX, thisTransform.position, 0.6f);
		animation.CrossFade("skill");
		
		yield return new WaitForSeconds(0.75f);
		// The index spans every entry of specialAttackPrefabs, counted in Awake; only index 0 is
		// set up to damage the player, using specialAttackDamage.
		int randomSpecialAttack = Random.Range(0, totalSpecialAttacks);
		
		specialAttackStartPoint.LookAt(target);
		Transform objectSpell = PoolManager.Pools["Spells"].Spawn(specialAttackPrefabs[randomSpecialAttack], specialAttackStartPoint.position, specialAttackStartPoint.rotation);
		
		// Si es la primera bola de fuego
		if(randomSpecialAttack == 0) {
			MagicCollisions objectSpawned = objectSpell.GetComponent<MagicCollisions>();
			
			objectSpawned.canDamagePlayer = true;
			objectSpawned.damageToPlayer = specialAttackDamage;
		}

		Rigidbody fireballRB = objectSpell.GetComponent<Rigidbody>();		
		fireballRB.velocity = objectSpell.TransformDirection(Vector3.forward * specialAttackSpeed);
		
		// Clearing the flag ends the 0.75 s windup, during which Update keeps the agent stopped.
		makingSpecialAttack = false;
	}

	void prepareSpecialAttack() {
		changeToState(EnemyState.specialAttack);
		makingSpecialAttack = true;
		
		StartCoroutine("launchSpecialAttack");
	}

	IEnumerator delayShowSlash() {
		yield return new WaitForSeconds(0.35f);
		
		PoolManager.Pools["Slashes"].Spawn(gameManagerScript.getSlashObject(0), kimeraArm.position, kimeraArm.rotation);
	}

	void attack() {
		changeToState(EnemyState.attacking);
		
		// With specialAttackPercent 15, rolls of 0 to 15 (16 of 100) take the special attack and
		// skip the swing sound. Otherwise 0 to 70 picks attack1 with its slash and 71 to 99 picks
		// attack2.
		int specialPercentAttack = Random.Range(0, 100);
		if(specialPercentAttack <= specialAttackPercent) {
			prepareSpecialAttack();
		} else {
			int attackType = Random.Range(0, 100);

			if(attackType <= 70) {
				if(!animation.IsPlaying("attack1")) {
					// delayShowSlash spawns the slash effect at the arm 0.35 s later, lining it up
					// with the swing.
					StartCoroutine("delayShowSlash");
					animation.CrossFade("attack1");					
				}
			} else {
				if(!animation.IsPlaying("attack2")) {
					animation.CrossFade("attack2");				
				}
			}
			
			playRandomSFXSwing();
		}
	}
	
	void Update() {
		if(state == EnemyState.death) { 
			thisTransform.LookAt(playerRotation);
			return;
		}
		
		if (!AIAgent.enabled) return;

		if (playerScript.imDead) {
			AIAgent.Stop();
			if(!animation.IsPlaying("idle1")) {
				animation.CrossFade("idle1");
			}
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
			thisTransform.LookAt(targetPosition);
			
			restoreFullHealth();
		
			return;
		}
		
		
		Vector3 newPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
		thisTransform.LookAt(newPosition);
		
		float distance = calculateDistance();
		
		if(makingSpecialAttack) {
			AIAgent.Stop();
			return;
		}
		
		if (distance <= closestDistance) {
			AIAgent.Stop();
			
			float currentTime = getTime();
			if(currentTime > elapsedTime) {
				attack();
				elapsedTime = currentTime + attackRate;
			} else {
			changeToState(EnemyState.idleFight);
				if(makingSpecialAttack) {
					return;
				}
				// Realizar los idles
				if(currentTime > idle2Time) {
					if(!animation.IsPlaying("idle2")) {
						animation.CrossFade("idle2");
					}
					
					idle2Time = currentTime + idle2Rate;
				} else if(!animation.IsPlaying("idle2") && !animation.IsPlaying("idle1")) {
					animation.CrossFade("idle1"); 
				}
			}
		} else {
			float currentTime = getTime();
			// Out of melee range but within rangeSpecialAttackDistance, a ready boss rolls for a
			// spell. Only a success resets elapsedTime, so a failed roll repeats on later frames
			// while those conditions hold.
			if(currentTime > elapsedTime && distance <= rangeSpecialAttackDistance) {
				int specialPercentAttack = Random.Range(0, 100);
				if(specialPercentAttack <= specialAttackPercent) {
					prepareSpecialAttack();
					elapsedTime = currentTime + attackRate;
					return;
				}
			}
					
			// The chase waits while the damage clip, a swing or the skill clip plays.
			if(animation.IsPlaying("damage") || imAttacking()) {
				AIAgent.Stop();
			//O bien si se pueden realizar los desplazamientos
			} else {
				if(!makingSpecialAttack) {
					if(!animation.IsPlaying("run")) {
						animation.CrossFade("run");
					}
					AIAgent.SetDestination(target.position);					
				} else {
					AIAgent.Stop();
				}
			}
		}
	}
	
	public override bool imAttacking() {
		bool attacking = false;
		for(int i = 1; i <= 2; i++) {
			if(animation.IsPlaying("attack" + i)) {
				attacking = true;
			}
		}
		if(animation.IsPlaying("skill")) {
			attacking = true;
		}
		
		return attacking;
	}
	
	protected override void OnDie() {
		stopAllDynamicMana();
		GameManager.bossFight = false;
		// Stopping launchSpecialAttack keeps a spell from launching after death.
		StopCoroutine("launchSpecialAttack");

		if (AIAgent.enabled) {
			AIAgent.Stop();
			AIAgent.enabled = false;
		}

		animation.CrossFade("dead");
		
		StartCoroutine("startDialog");
	}

	IEnumerator startDialog() {
		// Waits four seconds for the death clip, fades the player's camera, then opens the dialog
		// half a second later.
		yield return new WaitForSeconds(4);
		playerScript.fadeCameraScript.CameraFadeIn();

		yield return new WaitForSeconds(0.5f);
		dialogManagerScript.startDialog();
	}
}
