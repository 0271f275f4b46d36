/*
 * Drives a club-wielding ogre that faces the target each frame. It picks one of four club attacks
 * when within closestDistance and off cooldown, and otherwise charges on its NavMeshAgent unless
 * dodging or attacking. OnDie disables the agent and plays one of two death clips at random.
 */
using UnityEngine;

public class OgreAI : EnemyAI {
		
	public override bool imAttacking() {
		bool attacking = false;
		for(int i = 1; i <= 9; i++) {
			if(	animation.IsPlaying("Club_Swing_Low_Left") || 
				animation.IsPlaying("Club_Swing_Low_Right") ||
				animation.IsPlaying("Club_Thrust_Mid") ||
				animation.IsPlaying("Club_High_Straight_Down")) {
					
				attacking = true;
			}
		}
		
		return attacking;
	}
	
	void attack() {
		changeToState(EnemyState.attacking);
		
		// attackType spans 0 to 99: 0 to 25 (26 values) swings low left, 26 to 50 swings low
		// right, 51 to 75 thrusts, and 76 to 99 (24 values) strikes down.
		int attackType = Random.Range(0, 100);
		if(attackType <= 25) {
			if(!animation.IsPlaying("Club_Swing_Low_Left")) {
				animation.CrossFade("Club_Swing_Low_Left");
			}
		} else if(attackType > 25 && attackType <= 50) {
			if(!animation.IsPlaying("Club_Swing_Low_Right")) {
				animation.CrossFade("Club_Swing_Low_Right");
			}
		} else if(attackType > 50 && attackType <= 75) {
			if(!animation.IsPlaying("Club_Thrust_Mid")) {
				animation.CrossFade("Club_Thrust_Mid");
			}
		} else {
			if(!animation.IsPlaying("Club_High_Straight_Down")) {
				animation.CrossFade("Club_High_Straight_Down");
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
			
		//Si esta dentro de un rango para pegarle al personaje
		if (distance <= closestDistance) {
			AIAgent.Stop();
			
			float currentTime = getTime();
			if(currentTime > elapsedTime) {
				attack();		
				elapsedTime = currentTime + attackRate;
			} else {
				changeToState(EnemyState.idleFight);
				animation.CrossFade("Idle");
			}
		//Correr si no esta atacando
		} else {
			// The agent is held while Dodge_Backwards or any club clip plays.
			if(animation.IsPlaying("Dodge_Backwards") || imAttacking()) {
				AIAgent.Stop();
			} else {
				animation.CrossFade("Charge");
				AIAgent.SetDestination(target.position);
			}
		}
	}

	protected override void OnDie() {
		if (AIAgent.enabled) {
			AIAgent.Stop();
			AIAgent.enabled = false;
		}
		
		// Random.Range(1, 3) yields 1 or 2, so each death clip has even odds.
		int deathType = Random.Range(1, 3);
		if(deathType == 1) {
			animation.CrossFade("DyingA");
		} else {
			animation.CrossFade("DyingB");
		}
	}
}
