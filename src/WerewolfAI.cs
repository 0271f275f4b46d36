/*
 * Melee enemy built on EnemyAI. startBattle shows its health bar and meshes, roars, moves it to
 * layer 14 and enables it with its NavMeshAgent. Each Update faces the target on the horizontal
 * plane, then chases, waits or attacks once attackRate has elapsed. Attacks pick one of four
 * animations and spawn pooled slashes after a delay.
 */
using UnityEngine;
using System.Collections;

public class WerewolfAI : EnemyAI {
	
	public Transform slashTransform;
	private int myLastAttack;
	
	public AudioClip SFXRecover;
	public AudioClip[] SFXAttack;
	
	/// <summary>
	/// Read when each slash coroutine starts, since StartCoroutine runs it up to its first yield at
	/// once. Attack1 therefore gets slashes at 0.5 s and 1 s.
	/// </summary>
	private float delaySlash = 0.5f;

	public override void startBattle() {
		
		reAssignComponents();
		
		healthProgressBar.Hide(false);
		
		showAllMeshRenderers(true);
		
		battleStarted = true;
		
		animation.CrossFade("Roar");
		playRandomSFXPresence();
		
		gameObject.layer = 14;
		
		enabled = true;
		AIAgent.enabled = true;
	}
	
	void Awake() {
        // Componentes reutilizables
        thisTransform = transform;
		AIAgent = GetComponent<NavMeshAgent>();
	}
	
	void attack() {
		
		changeToState(EnemyState.attacking);
		
		// Random.Range(0,100) gives 0–99. 0–25 picks Attack1 (26 values), 26–50 Attack2, 51–75
		// Attack3 and 76–99 Attack20 (24 values).
		int myRandomAttack = Random.Range(0,100);
		
		if(myRandomAttack <= 25) {
			
			if(!animation.IsPlaying("Attack1")) {
				
				myLastAttack = 0;
				delaySlash = 0.5f;
				
				StartCoroutine("delayShowSlash");
				
				animation.CrossFade("Attack1");
				
				delaySlash = 1f;
				
				StartCoroutine("anotherSlash");
			}
			
		} else if(myRandomAttack > 25 && myRandomAttack <= 50) {
			
			if(!animation.IsPlaying("Attack2")) {
				
				myLastAttack = 1;
				delaySlash = 0.5f;
				
				StartCoroutine("delayShowSlash");
				
				animation.CrossFade("Attack2");
			}
			
		} else if(myRandomAttack > 50 && myRandomAttack <= 75) {
			
			if(!animation.IsPlaying("Attack3")) {
				
				myLastAttack = 2;
				delaySlash = 0.5f;
				
				StartCoroutine("delayShowSlash");
				
				animation.CrossFade("Attack3");
			}
			
		} else if(myRandomAttack > 75) {
			
			if(!animation.IsPlaying("Attack20")) {
				
				myLastAttack = 3;
				delaySlash = 1f;
				
				StartCoroutine("delayShowSlash");
				
				animation.CrossFade("Attack20");
			}
			
		}
		
	}
	
	IEnumerator anotherSlash() {
		
		yield return new WaitForSeconds(delaySlash);
		
		PoolManager.Pools["Slashes"].Spawn(gameManagerScript.getSlashObject(0), slashTransform.position, slashTransform.rotation);
		
	}
	
	IEnumerator delayShowSlash() {
		
		yield return new WaitForSeconds(delaySlash);
		
		if(SFXAttack[myLastAttack] != null) {
			AudioSource.PlayClipAtPoint(SFXAttack[myLastAttack], thisTransform.position, SFXVolume);	
		}
		
		PoolManager.Pools["Slashes"].Spawn(gameManagerScript.getSlashObject(0), slashTransform.position, slashTransform.rotation);
		
	}
	
	void Update () {
		
		if(state == EnemyState.death) {
			// While dead, it keeps turning toward playerRotation each frame and skips all other
			// logic.
			thisTransform.LookAt(playerRotation);
			return;
		}
		
		if(!AIAgent.enabled) {
			return;
		}
		
		// With the player dead, the wolf stops, idles facing the target and refills its health
		// every frame.
		if(playerScript.imDead) {
			
			AIAgent.Stop();
			animation.CrossFade("Standby");
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z); 
			
			thisTransform.LookAt(targetPosition);
			
			restoreFullHealth();
			
		} else {
			
			float distance = calculateDistance();
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
			
			thisTransform.LookAt(targetPosition);
			
			if(distance <= closestDistance) {
				
				AIAgent.Stop();
				
				float currentTime = getTime();
				
				// Attacks only when the cooldown has passed and no roar or recover animation is
				// playing. E.g. attackRate 2 at time 10 allows the next attack after 12.
				if(currentTime > elapsedTime && !animation.IsPlaying("Roar") && !animation.IsPlaying("recover")) {
					attack();
					elapsedTime = (currentTime + attackRate);
				} else {
					changeToState(EnemyState.idleFight);
					animation.CrossFade("Standby");
				}
				
			} else {
				// Out of range, it stays put while beaten, recovering, roaring or attacking, and
				// otherwise runs toward the target.
				if(animation.IsPlaying("Beaten") || animation.IsPlaying("recover") || animation.IsPlaying("Roar") || imAttacking()) {
					AIAgent.Stop();
				} else {
					animation.CrossFade("run");
					AIAgent.SetDestination(target.position);
				}
			}
			
		}
		
	}
	
	public override bool imAttacking() {
		
		if(animation.IsPlaying("Attack1") || animation.IsPlaying("Attack2") || animation.IsPlaying("Attack3") || animation.IsPlaying("Attack20")) {
			return true;
		} else {
			return false;	
		}
		
	}
	
	/// <summary>
	/// Stops and disables the agent before the death animation plays.
	/// </summary>
	protected override void OnDie() {
		
		if(AIAgent.enabled) {
			AIAgent.Stop();
			AIAgent.enabled = false;
		}
		
	    animation.CrossFade("Death");
 	}
	
}
