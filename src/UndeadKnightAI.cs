/*
 * Runs an undead knight that reveals itself through showEnemy and taunts the first time the target
 * comes within reach. After that it alternates two melee attacks on a cooldown and otherwise
 * chases on its NavMeshAgent. The private aggro flag, set only in Update, limits the taunt to once
 * per instance when aggroFirstTime is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UndeadKnightAI : EnemyAI {
	
	public ParticleEmitter [] prefabVanish;
	
	private bool aggro;
	public bool aggroFirstTime = true;

	/// <summary>
	/// Reveal: after one second the meshes, health bar and battle layer appear, with the presence
	/// sound if there is one; the agent is enabled half a second later.
	/// </summary>
	IEnumerator showEnemy() {
		yield return new WaitForSeconds(1);

		showAllMeshRenderers(true);
		healthProgressBar.Hide(false);
		gameObject.layer = 14; //change to the battle layer just after he could do something
		
		if(SFXPresenceLength > 0) {
			AudioSource.PlayClipAtPoint(SFXPresence[0], target.position, SFXVolume);
		}
		
		yield return new WaitForSeconds(0.5f);
		AIAgent.enabled = true;
	}

	void attack() {
		changeToState(EnemyState.attacking);
		
		// Random.Range(1, 3) gives 1 or 2, so the two attacks have even odds.
		int attackType = Random.Range(1, 3);
		if(attackType == 1) {
			if(!animation.IsPlaying("attack1")) {
				animation.CrossFade("attack1");
			}
		} else {
			if(!animation.IsPlaying("attack2")) {
				animation.CrossFade("attack2");
			}			
		}
			
		playRandomSFXSwing();
	}
			
	void makeVanishEffect() {
		for(int i = 0; i < 4; i++)  {
			 PoolManager.Pools["Effects"].Spawn(prefabVanish[i], thisTransform.position, thisTransform.rotation);
		}	
	}
	
	void Update() {
		if(state == EnemyState.death) { 
			thisTransform.LookAt(playerRotation);
			return;
		}
		
		if (AIAgent == null || !AIAgent.enabled) return;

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
			
			// Siempre hacer al undead dar el taunt
			if(aggroFirstTime && !aggro) {
				if(!animation.IsPlaying ("taunt")) {
					if(SFXPresenceLength > 0) {
						AudioSource.PlayClipAtPoint(SFXPresence[0], target.position, SFXVolume);
					}
					
					animation.CrossFade("taunt");
				}

				aggro = true;
			} else {
				if(animation.IsPlaying("taunt")) {
					return;
				}
				float currentTime = getTime();
				if(currentTime > elapsedTime) {
					attack();
					elapsedTime = currentTime + attackRate;
				} else {
					changeToState(EnemyState.idleFight);
					animation.CrossFade("idle");
				}				
			}
		//Correr si no esta atacando
		} else {
			//Si esta atacando, dando el taunt o recibiendo un golpe, no puede correr
			if(animation.IsPlaying("hit1") || animation.IsPlaying("hit2") || animation.IsPlaying("taunt") || imAttacking()) {
				AIAgent.Stop();
			} else {
				changeToState(EnemyState.running);
				animation.CrossFade("run");
				AIAgent.SetDestination(target.position);
			}
		}
	}
	
	public override bool imAttacking() {
		if(animation.IsPlaying("attack1") || animation.IsPlaying("attack2")) {
			return true;
		}		
		
		return false;
	}
}
