/*
 * Drives a warrior whose three attacks differ in timing. attack1 plays its sound at once, while
 * attack2 and attack3 start delayShowSlash coroutines that later play a sound and spawn a slash
 * effect from the Slashes pool. Awake resolves the transform and NavMeshAgent itself. Update holds
 * attacks and movement while the recover, dodge, jump or hit clips play.
 */
using UnityEngine;
using System.Collections;

public class UnderworldWarriorAI : EnemyAI {

	public Transform slashTransform;
	public AudioClip SFXRecover;	
	
	public AudioClip[] SFXAttack;
	
	private int myLastAttack;
	
	private float delaySlash = 0.5f;
	/// <summary>
	/// Resolves its own references in Awake; the player ones come from EnemyAI.Start, before the first Update.
	/// </summary>
	void Awake() {
		thisTransform = transform;
		AIAgent = GetComponent<NavMeshAgent>();
	}
	
	void attack() {
		changeToState(EnemyState.attacking);
		
		// Rolls 0 to 99: 0 to 33 (34 values) picks attack1, 34 to 66 attack2 and 67 to 99 attack3,
		// each skipped while that clip already plays.
		int attackTypeProbability = Random.Range(0, 100);
		if(attackTypeProbability <= 33) {
			if(!animation.IsPlaying("attack1")) {
				animation.CrossFade("attack1");
				AudioSource.PlayClipAtPoint(SFXAttack[0], thisTransform.position, SFXVolume);
			}
		} else if(attackTypeProbability > 33 && attackTypeProbability <= 66) {
			if(!animation.IsPlaying("attack2")) {
				myLastAttack = 1;
				// StartCoroutine by name runs delayShowSlash up to its first yield at once, so
				// each WaitForSeconds captures delaySlash at that moment. attack2 therefore gets
				// two slashes, at 0.5 and 1 second.
				delaySlash = 0.5f;
				StartCoroutine("delayShowSlash");
				animation.CrossFade("attack2");
				delaySlash = 1;
				StartCoroutine("delayShowSlash");
			}
		} else if(attackTypeProbability > 66) {
			if(!animation.IsPlaying("attack3")) {
				myLastAttack = 2;
				delaySlash = 0.5f;
				StartCoroutine("delayShowSlash");
				animation.CrossFade("attack3");
			}
		}
	}
	
	IEnumerator delayShowSlash() {
		yield return new WaitForSeconds(delaySlash);
		
		// myLastAttack is read when the wait ends, as index 1 or 2 into SFXAttack, so the array
		// needs at least three entries; a null entry skips only the sound.
		if(SFXAttack[myLastAttack] != null) {
			AudioSource.PlayClipAtPoint(SFXAttack[myLastAttack], thisTransform.position, SFXVolume);
		}
		
		PoolManager.Pools["Slashes"].Spawn(gameManagerScript.getSlashObject(0), slashTransform.position, slashTransform.rotation);
	}
		
	
	void Update() {
		if(state == EnemyState.death) { 
			thisTransform.LookAt(playerRotation);
			return;
		}
		
		if (!AIAgent.enabled) return;

		if (playerScript.imDead) {
			AIAgent.Stop();
			
			animation.CrossFade("idle");	
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
			thisTransform.LookAt(targetPosition);
				
			restoreFullHealth();
	
			return;
		}
		
		float distance = calculateDistance();

		Vector3 newPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
		thisTransform.LookAt(newPosition);
			
		//Si esta dentro de un rango para pegarle al personaje
		if (distance <= closestDistance) {
			AIAgent.Stop();
			
			float currentTime = getTime();

			// No new attack starts while recover, dodge, jump or hit plays; the warrior idles
			// instead.
			if(currentTime > elapsedTime && (
				!animation.IsPlaying("recover") &&
				!animation.IsPlaying("dodge") &&
				!animation.IsPlaying("jump") &&
				!animation.IsPlaying("hit") )) {
				
				attack();
				elapsedTime = currentTime + attackRate;
			} else {
				changeToState(EnemyState.idleFight);
				animation.CrossFade("idle");
			}				
		//Correr si no esta atacando
		} else {
			if(animation.IsPlaying("hit") || animation.IsPlaying("recover") || animation.IsPlaying("dodge") || imAttacking()) {
				AIAgent.Stop();
			} else {
				animation.CrossFade("run");
				AIAgent.SetDestination(target.position);
			}
		}
	}
	
	public override bool imAttacking() {
		if(	animation.IsPlaying("attack1") || 
			animation.IsPlaying("attack2") || 
			animation.IsPlaying("attack3")) {
			
			return true;
		}
		return false;
	}
	
	protected override void OnDie() {
		if (AIAgent.enabled) {
			AIAgent.Stop();
			AIAgent.enabled = false;
		}
		
		animation.CrossFade("dead");
	}
}
