/*
 * Drives a melee horror that always faces the target. Within closestDistance it stops and attacks
 * when the cooldown allows; otherwise it walks toward the target on its NavMeshAgent unless a hit
 * or attack clip is playing. While the player is dead it idles and calls restoreFullHealth on
 * every frame.
 */
using UnityEngine;

public class HorrorAI : EnemyAI {
	
	public override bool imAttacking() {
		bool attacking = false;
		for(int i = 1; i <= 9; i++) {
			if(animation.IsPlaying("AttackA") || animation.IsPlaying("AttackB")) {
				attacking = true;
			}
		}
		
		return attacking;
	}
	
	void attack() {
		changeToState(EnemyState.attacking);
		
		// attackType spans 0 to 99, so 0 to 50 picks AttackA (51 percent) and 51 to 99 picks
		// AttackB (49 percent).
		int attackType = Random.Range(0, 100);

		if(attackType <= 50) {
			if(!animation.IsPlaying("AttackA")) {
				animation.CrossFade("AttackA");
			}
		} else {
			if(!animation.IsPlaying("AttackB")) {
				animation.CrossFade("AttackB");
			}
		}
			
		playRandomSFXSwing();
	}
	
	void Update() {
		if(state == EnemyState.death) { 
			thisTransform.LookAt(playerRotation);
			return;
		}
		
		if (!AIAgent.enabled) return;

		if (playerScript.imDead) {
			AIAgent.Stop();
			
			animation.CrossFade("Idle");
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
			thisTransform.LookAt(targetPosition);
			
			restoreFullHealth();
		
			return;
		}
		
		float distance = calculateDistance();
		
		Vector3 newPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
		thisTransform.LookAt(newPosition);
			
		if (distance <= closestDistance) {
			AIAgent.Stop();
			
			float currentTime = getTime();
			if(currentTime > elapsedTime) {
				attack();			
				elapsedTime = currentTime + attackRate;
			} else {
				changeToState(EnemyState.idleFight);
				animation.CrossFade("IdleB"); 
			}
		//Correr si no esta atacando
		} else {
			// Holding the agent during Hit or an attack keeps the horror from sliding while those
			// clips play.
			if(animation.IsPlaying("Hit") || imAttacking()) {
				AIAgent.Stop();
			} else {
				animation.CrossFade("Walk");
				AIAgent.SetDestination(target.position);			
			}
		}
	}
	
	protected override void OnDie() {
		if (AIAgent.enabled) {
			AIAgent.Stop();
			AIAgent.enabled = false;
		}

		animation.CrossFade("Death");
	}
}
