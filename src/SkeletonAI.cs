/*
 * Brings a hidden skeleton into battle and then runs its melee loop. startBattle spawns vanish
 * effects and, after one second, shows the meshes, health bar and battle layer; the agent and the
 * component are enabled half a second later. Update does nothing while the agent is disabled.
 */
using UnityEngine;
using System.Collections;

public class SkeletonAI : EnemyAI {
	
	public ParticleEmitter [] prefabVanish;
	
	void Awake() {
		// thisTransform is cached in Awake so that it is set before startBattle uses it in
		// makeVanishEffect.
		thisTransform = transform;
	}
	
	public override void startBattle() {
		makeVanishEffect();

		StartCoroutine("showEnemy");
	}

	IEnumerator showEnemy() {
		yield return new WaitForSeconds(1);

		showAllMeshRenderers(true);
		healthProgressBar.Hide(false);
		gameObject.layer = 14; //change to the battle layer just after he could do something
		
		AudioSource.PlayClipAtPoint(SFXPresence[0], target.position, SFXVolume);

		yield return new WaitForSeconds(0.5f);
		AIAgent.enabled = true;
		enabled = true;
	}

	void attack() {
		changeToState(EnemyState.attacking);
		
		if(!animation.IsPlaying("attack")) {
			animation.CrossFade("attack");
		}
			
		playRandomSFXSwing();
	}
			
	void makeVanishEffect() {
		// Spawns the first four prefabVanish entries from the Effects pool, so the array needs at
		// least four.
		for(int i=0;i<4;i++)  {
			 PoolManager.Pools["Effects"].Spawn(prefabVanish[i], thisTransform.position, thisTransform.rotation);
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
			
			animation.CrossFade("idle");	
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
			thisTransform.LookAt(targetPosition);
				
			restoreFullHealth();
	
			return;
		}
		
		float distance = calculateDistance();
		
		Vector3 newPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
		thisTransform.LookAt(newPosition);
			
		// Within closestDistance the skeleton stops and attacks once getTime() passes elapsedTime;
		// until then it waits in waitingforbattle.
		if (distance <= closestDistance) {
			AIAgent.Stop();
			
			float currentTime = getTime();
			if(currentTime > elapsedTime) {
				attack();
				elapsedTime = currentTime + attackRate;
			} else {
				changeToState(EnemyState.idleFight);
				animation.CrossFade("waitingforbattle"); 
			}
		//Correr si no esta atacando
		} else {
			if(animation.IsPlaying("gethit") || imAttacking()) {
				AIAgent.Stop();
			} else {
				animation.CrossFade("run");
				AIAgent.SetDestination(target.position);
			}
		}
	}
	
	public override bool imAttacking() {
		if(animation.IsPlaying("attack")) {
			return true;
		}		
		
		return false;
	}
}
