/*
 * Drives a crawling enemy built on EnemyAI. Each Update turns it relative to the target, then
 * attacks in range once attackRate has elapsed, idles between attacks, or crawls toward the target
 * with its NavMeshAgent. Attacks pick one of two animations at random and play a swing sound.
 */
using UnityEngine;

public class WormAI : EnemyAI {
	
	void attack() {
		
		changeToState(EnemyState.attacking);
		
		int myRandomAttack = Random.Range(0,100);
		
		// 0–50 covers 51 of the 100 values from Random.Range(0,100), so attack_01 is picked
		// slightly more often.
		if(myRandomAttack <= 50) {	
			if(!animation.IsPlaying("attack_01")) {
				animation.CrossFade("attack_01");
			}
		} else {
			if(!animation.IsPlaying("attack_02")) {
				animation.CrossFade("attack_02");
			}
		}
		
		playRandomSFXSwing();
		
	}
	
	void Update () {
		
		if(state == EnemyState.death) {
			// The look direction runs from the player point to the worm, so its forward axis
			// points away from the target.
			thisTransform.rotation = Quaternion.LookRotation(thisTransform.position - playerRotation);
			return;
		}
		
		if(!AIAgent.enabled) {
			return;
		}
		
		if(playerScript.imDead) {
			
			AIAgent.Stop();
			
			animation.CrossFade("idle");
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z); 
			
			thisTransform.rotation = Quaternion.LookRotation(thisTransform.position - targetPosition);

			restoreFullHealth();
			
		} else {
			
			float distance = calculateDistance();
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
			
			thisTransform.rotation = Quaternion.LookRotation(thisTransform.position - targetPosition);
			
			if(distance <= closestDistance) {
				
				AIAgent.Stop();
				
				float currentTime = getTime();
				
				if(currentTime > elapsedTime) {
					attack();
					elapsedTime = (currentTime + attackRate);
				} else {
					changeToState(EnemyState.idleFight);
					animation.CrossFade("idle");
				}
				
			} else {
				// Holds position while a hit, taunt or attack animation plays.
				if(animation.IsPlaying("hit_01") || animation.IsPlaying("hit_02") || animation.IsPlaying("taunt") || imAttacking()) {
					AIAgent.Stop();
				} else {
					animation.CrossFade("crawl");
					AIAgent.SetDestination(target.position);
				}
			}
			
		}
	}
	
	public override bool imAttacking() {
		
		if(animation.IsPlaying("attack_01") || animation.IsPlaying("attack_02")) {
			return true;
		} else {
			return false;	
		}
		
	}
	
}
