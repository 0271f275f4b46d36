/*
 * Drives a melee goblin each frame. It faces and chases the target on a NavMeshAgent, swings a
 * sword once within closestDistance and past its cooldown, and walks home once the target is at or
 * beyond maxDistance. Update, attack and OnDie share state, elapsedTime and the animation
 * component with the EnemyAI base.
 */
using UnityEngine;

public class GoblinAI : EnemyAI {
	public bool allowJumping = true;
	public bool playIdleBreakAnimation = true;

	public override bool imAttacking() {
		if(animation.IsPlaying("sword attack") || animation.IsPlaying("sword double attack")) {
			return true;
		}		
		
		return false;
	}
	
	void attack() {
		changeToState(EnemyState.attacking);

		// Integer Random.Range excludes its upper bound, so attackType is 0 or 1 at even odds;
		// neither branch restarts a sword clip while the other one is playing.
		int attackType = Random.Range(0, 2);
		if(attackType == 1) {
		    if(!animation.IsPlaying("sword double attack")) {
				animation.CrossFade("sword attack");
			}
		} else {
			if(!animation.IsPlaying("sword attack")) {
				animation.CrossFade("sword double attack");
			}
		}

		playRandomSFXSwing();
	}
	
	void Update() {
        if (state == EnemyState.death) { 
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
		
		if (distance >= maxDistance) {
			
			float distanceToHome = calculateDistanceToHome();
			// Example: with home 8 units away the goblin runs back; at 5 units or less it stops
			// and idles.
			if (distanceToHome > 5) {
				animation.CrossFade("run fast");
				returnHome();
			} else {
						
				AIAgent.Stop();
				changeToState(EnemyState.idle);
				animation.CrossFade("idle");	
			}
		} else {
			
			
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
			thisTransform.LookAt(targetPosition);
			
			//Attacking
			if (distance <= closestDistance) {
				AIAgent.Stop();
				
				float currentTime = getTime();
				// With attackRate 2 and getTime() at 10 the swing happens, and the next one waits
				// until getTime() passes 12; frames in between show the fight idle.
				if(currentTime > elapsedTime) {
					attack();			
					elapsedTime = currentTime + attackRate;
				} else {
					changeToState(EnemyState.idleFight);
					if(playIdleBreakAnimation) { animation.CrossFade("idle break 2"); }
					animation.CrossFade("idle fight"); 
				}
			//Not attacking
			} else {
				if(!animation.IsPlaying("idle break 2")) {
					//Running
					if(!animation.IsPlaying("blocking")) {
						AIAgent.SetDestination(target.position);	
						
						
						// Clearing allowJumping makes the jump opener fire once, until something
						// sets the public flag again; later chases use the run.
						if(allowJumping && distance <= 200) {
							allowJumping = false;
							if(!animation.IsPlaying("jump complete")) {
								animation.CrossFade("jump complete");
							}
							
							changeToState(EnemyState.jumping);
						} else {
							changeToState(EnemyState.running);
							animation.CrossFade("run fast");
						}
					} else {
						AIAgent.Stop();
					}
				} else {
					AIAgent.Stop();
				}
					
				
			}
		}
	}

	protected override void OnDie () {
		if (AIAgent.enabled) {
			AIAgent.Stop();
			AIAgent.enabled = false;
		}
		
		// A goblin dying mid-fall is detached from its parent and put back at the saved
		// positionBeforeTornado height before its death clip starts.
		if(animation.IsPlaying("falling")) {
			thisTransform.parent = null;
			thisTransform.position = new Vector3(thisTransform.position.x, positionBeforeTornado.y, thisTransform.position.z);
			animation.Stop();
		}
		
		if(lastAttackWasMagic) {
			animation.CrossFade("die hard");
		} else {
			animation.CrossFade("die soft");
		}
		
	}
}
