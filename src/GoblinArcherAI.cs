/*
 * Drives a stationary archer. Each frame it faces the target and, whenever the cooldown has
 * passed, plays its draw and launches an arrow 1.25 seconds later, with no distance check and no
 * movement. attack starts the spawnArrow coroutine by name so that OnDie can stop a pending shot.
 */
using UnityEngine;
using System.Collections;

public class GoblinArcherAI : EnemyAI {
	public enum Arrows { normal, fire };

	public Transform arrowObject;
	public Transform arrowPosition;
	public Arrows typeArrow;
	public bool allowJumping = true;
	public bool playIdleBreakAnimation = true;
	public float arrowSpeed = 10.0f;

	public override bool imAttacking() {
		if(animation.IsPlaying("arch attack")) {
			return true;
		}		
		
		return false;
	}

	void attack() {
		changeToState(EnemyState.attacking);
		
		if(!animation.IsPlaying("arch attack")) {
			animation.CrossFade("arch attack");
		}
		
		playRandomSFXSwing();

		StartCoroutine("spawnArrow");
	}
	
	//spawn the arrow exactly in 1.25 seconds after
	IEnumerator spawnArrow() {
		yield return new WaitForSeconds(1.25f);
		
		// The arrow point is aimed at the scene object named Player Arrow Point at release time.
		// The arrow then gets velocity along that point's forward axis scaled by arrowSpeed, and
		// fire arrows are switched on through ArrowHitPlayer first.
		arrowPosition.LookAt(GameObject.Find("Player Arrow Point").transform.position);
		Transform newArrow = (Transform)Instantiate(arrowObject, arrowPosition.position, arrowPosition.rotation);

		if(typeArrow == Arrows.fire) {
			ArrowHitPlayer arrowScript = newArrow.GetComponent<ArrowHitPlayer>();

			arrowScript.activateFire();
		}

		Rigidbody RB = newArrow.GetComponent<Rigidbody>();	
		
		RB.velocity = arrowPosition.TransformDirection(Vector3.forward * arrowSpeed);
	}	
		
	void Update() {
		if(state == EnemyState.death) { 
			thisTransform.LookAt(playerRotation);
			return;
		}

		if (playerScript.imDead) {
			AIAgent.Stop();
			animation.CrossFade("idle");
			
			Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
			thisTransform.LookAt(targetPosition);
				
			restoreFullHealth();
		
			return;
		}
		
		// Si esta cayendo no hacer nada
		if(animation.IsPlaying("falling")) return;
		
		Vector3 newPosition  = new Vector3(target.position.x, thisTransform.position.y, target.position.z);
		thisTransform.LookAt(newPosition);
			
		float currentTime = getTime();
		// Unlike the melee enemies, shots fire at any range; between shots the archer holds its
		// fight idle.
		if(currentTime > elapsedTime) {
			attack();			
			elapsedTime = currentTime + attackRate;
		} else {
			changeToState(EnemyState.idleFight);
			if(playIdleBreakAnimation) { animation.CrossFade("idle break 2"); }
			animation.CrossFade("idle fight"); 
		}
	
	}
	
	protected override void OnDie () {
		// Stopping spawnArrow by name cancels an arrow still waiting out its 1.25 seconds.
		StopCoroutine("spawnArrow");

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
