/*
 * Drives the final boss, built on EnemyAI, mixing melee swings with a ranged special attack. An
 * attack roll from 0 to 99 at or under specialAttackPercent goes to prepareSpecialAttack. That
 * sets the specialAttack state and makingSpecialAttack and starts launchSpecialAttack, which plays
 * a spell clip, waits for it, fires a pooled projectile at the target and clears the flag. Update
 * also tries the special attack from range once the attack timer has run out, and holds still
 * during hit, spell or attack clips or a special attack. On death it ends boss mode and, once,
 * fades the camera and calls endGameScript.
 */
using UnityEngine;
using System.Collections;

public class DarkMageAI : EnemyAI
{
	public endGame endGameScript;
	public float specialAttackPercent = 30;
	public float specialAttackSpeed = 25;
	public float rangeSpecialAttackDistance = 200;
	public AudioClip specialAttackSFX;
	public Transform specialAttackStartPoint;
	public Transform[] specialAttackPrefabs;
	private bool makingSpecialAttack;
	private int totalSpecialAttacks;
	private bool gameEnd;
	
	void Awake()
	{
		// The prefab count is read once here and used as the exclusive maximum when
		// launchSpecialAttack picks a prefab.
		totalSpecialAttacks = specialAttackPrefabs.Length;
	}
	
	void attack()
	{
		changeToState(EnemyState.attacking);
		// Example: with specialAttackPercent 30, rolls 0 to 30 (31 of 100) choose the special
		// attack; otherwise melee picks attack-1 to attack-4, since the max of 5 is excluded.
		int randomSP = Random.Range(0,100);
		if(randomSP <= specialAttackPercent)
		{
			prepareSpecialAttack();
		}else{
			int attackNumber = Random.Range(1,5);
			if(!animation.IsPlaying("attack-"+attackNumber))
				animation.CrossFade("attack-"+attackNumber);
			
			playRandomSFXSwing();
		}
	}
	
	//launch special attack
	IEnumerator launchSpecialAttack()
	{
		 //play throw sound
		AudioSource.PlayClipAtPoint(specialAttackSFX,thisTransform.position,0.6f);
		
		//play special attack animation
		int rndAnimation = Random.Range(0,300);
		// Random.Range(0,300) gives 0 to 299: 0 to 100 plays spell-1 with a 0.75 s wait, and 101
		// to 200 plays spell-2 and 201 to 299 spell-5, each with 1.25 s, so the projectile leaves
		// after the cast.
		if(rndAnimation <= 100)
		{
			animation.CrossFade("spell-1");
			yield return new WaitForSeconds(0.75f);
		}
		else if(rndAnimation > 100 && rndAnimation <= 200)
		{
			animation.CrossFade("spell-2");
			yield return new WaitForSeconds(1.25f);
		}
		else if(rndAnimation > 200 && rndAnimation <= 300)
		{
			animation.CrossFade("spell-5");
			yield return new WaitForSeconds(1.25f);
		}
		
		int randomSpecialAttack = Random.Range(0,totalSpecialAttacks);
		// Aiming the start point first gives the spawned spell the rotation toward the target that
		// the velocity below is based on.
		specialAttackStartPoint.LookAt(target);
		//spawn one special attack prefab
		Transform objectSpell = PoolManager.Pools["Spells"].Spawn(specialAttackPrefabs[randomSpecialAttack],specialAttackStartPoint.position,specialAttackStartPoint.rotation);
		if(randomSpecialAttack == 0)
		{
			 //first prefab receives special attack damage
			MagicCollisions objectSpawned = objectSpell.GetComponent<MagicCollisions>();			
			objectSpawned.canDamagePlayer = true;
			objectSpawned.damageToPlayer = specialAttackDamage;
		}
		
		Rigidbody fireballRB = objectSpell.GetComponent<Rigidbody>();			
		// Forward in the spell's own space is toward the target, so this launches it at
		// specialAttackSpeed units per second.
		fireballRB.velocity = objectSpell.TransformDirection (Vector3.forward * specialAttackSpeed);
		
		// Clearing the flag lets Update resume running toward the target.
		makingSpecialAttack = false;
	}
	
	void prepareSpecialAttack()
	{
		//change state and start coroutine
		changeToState(EnemyState.specialAttack);
		makingSpecialAttack = true;
		StartCoroutine("launchSpecialAttack");
	}
	
	void Update()
	{
		if(state == EnemyState.death) { 
			thisTransform.LookAt(playerRotation);
			return;
		}		
		
		if(!AIAgent.enabled || AIAgent == null) return;
		
		if(playerScript.imDead)
		{  
			AIAgent.Stop();
			animation.CrossFade("emo-"+Random.Range(1,5));	
			//calculate player direction
			Vector3 targetPos = new Vector3(target.position.x, thisTransform.position.y,target.position.z);
			thisTransform.LookAt(targetPos);
			animation.CrossFade("idle-2");
			restoreFullHealth();	
			return;
		}
		
		float dist = calculateDistance();
		
		Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y,target.position.z);
		thisTransform.LookAt(targetPosition);
		
		if(dist <= closestDistance)
		{
			AIAgent.Stop();
			float time = getTime();	
			if(time > elapsedTime)
			{
				attack();
				elapsedTime = time + attackRate;
			}else{
				changeToState(EnemyState.idleFight);
				animation.CrossFade ("idle-1");
			}
		}
		else
		{
			float specialTime = getTime();
			// Ranged tries share elapsedTime with melee, so a special attack fired here also holds
			// back the next swing by attackRate.
			if(specialTime > elapsedTime && dist <= rangeSpecialAttackDistance)
			{ 
				int randomSP = Random.Range(0,100);
				if(randomSP <= specialAttackPercent)
				{
					prepareSpecialAttack();
					elapsedTime = specialTime + attackRate;
					return;
				}
			}
			
			if(animation.IsPlaying("hit-1") || animation.IsPlaying("hit-2") || animation.IsPlaying("hit-3") || animation.IsPlaying("spell-1") || animation.IsPlaying("spell-2") ||  animation.IsPlaying("spell-5") || imAttacking())
			{
				AIAgent.Stop();
			}	
			else if(!makingSpecialAttack)
			{
				animation.CrossFade("run");
				AIAgent.SetDestination(target.position);
			}else
			{
			    AIAgent.Stop();
			}
		}
	}
	
	public override bool imAttacking()
	{
		bool returned = false;
		for(int i = 1; i <= 5; i++)
		{
			if(animation.IsPlaying("attack-"+i))
			{
				returned = true;
			}
		}
		return returned;
	}
	
	protected override void OnDie()
	{
		//called when is killed
		stopAllDynamicMana();	//stop all dynamic mana from energy asked to GameManager
		GameManager.bossFight = false;
		// Stopping the coroutine by name keeps a spell that is still being cast from spawning
		// after death.
		StopCoroutine("launchSpecialAttack");
		if(AIAgent.enabled)
		{
			AIAgent.Stop();
			AIAgent.enabled = false;
		}
		animation.CrossFade("once death-"+Random.Range(1,3));	
		
		// gameEnd makes the fade and the end sequence run only once even if OnDie is called again.
		if(endGameScript != null && !gameEnd)
		{
			gameEnd = true;
			playerScript.fadeCameraScript.CameraFadeIn(); 
			StartCoroutine("startEndGame");
		}
	}
	
	IEnumerator startEndGame()
	{
		yield return new WaitForSeconds(0.5f);
		endGameScript.activate();
	}
}
