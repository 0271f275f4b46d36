using UnityEngine;

/// <summary>
/// Drives an allied swordsman built on AllieAI. Each frame Update dispatches on action to idle,
/// attack or follow behaviour, and falls back to idle while the player is dead. Follow stays with
/// the target, which is set to the player when followPlayerAtStart is on, and checks for enemies,
/// switching to attackNearestEnemy when one is in range. Attack chases its target enemy and swings
/// on the attackRate timer. OnTriggerEnter turns contacts on layer 23 into damage through
/// OnHitReceived, limited by lastDamageTime, and onDie disables the agent and the script.
/// </summary>
public class CrusaderAI : AllieAI
{
	// Use this for initialization
	void Start ()
	{
		if(followPlayerAtStart)
		{
			target = GameManager.playerTransform;		
		}
		// Seeding lastDamageTime with the current time lets OnTriggerEnter accept a hit once
		// getTime moves past it.
		lastDamageTime = Time.time;
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}
		
	void Update()
	{
		if( state == availableStates.death) return;
		
		if(playerScript.imDead)
		{
			processIdle();
		}
		else
		{
			//process states for different actions
			switch(action)
			{
				case availableActions.idle: 
					processIdle();
					break;
				case availableActions.attack:
					processAttack();
					break;
				case availableActions.follow:
					processFollow();
					break;
			}
		}
	}
	
	void processIdle()
	{
		AIAgent.Stop();
		// The check keeps the cross-fade from being restarted every frame while the ready pose
		// already plays.
		if(!animation.IsPlaying("SwordCombatReady"))
		{
		    animation.CrossFade("SwordCombatReady");
		}
	}
	
	void attack()
	{
		// No swing sound is played when the list is empty; otherwise Random.Range(0,totalSwingSFX)
		// picks an index from 0 to totalSwingSFX minus 1.
		if(totalSwingSFX > 0)
		{
			int randomSFX = Random.Range(0,totalSwingSFX);
			AudioSource.PlayClipAtPoint(swingSFX[randomSFX],thisTransform.position);
		}
		// Random.Range(0,350) yields 0 to 349: the first branch takes 0 to 50 (51 values), the
		// middle five take 50 values each and the last 301 to 349 (49 values), so each swing is
		// close to one in seven.
		int attackType = Random.Range(0,350);
		if(attackType <= 50)
		{
			animation.CrossFade("SwordSwingMidLeft");
		}
		else if (attackType > 50 && attackType <= 100)
		{
			animation.CrossFade("SwordSwingMidRight");
		}
		else if (attackType > 100 && attackType <= 150)
		{
			animation.CrossFade("SwordThrustHigh");
		}
		else if (attackType > 150 && attackType <= 200)
		{
			animation.CrossFade("SwordThrustMid");
		}
		else if (attackType > 200 && attackType <= 250)
		{
			animation.CrossFade("SwordHighSwordStraightDown");
		}
		else if (attackType > 250 && attackType <= 300)
		{
			animation.CrossFade("SwordSwingHightLeft");
		}
		else if (attackType > 300)
		{
			animation.CrossFade("SwordSwingHighRight");
		}
	}
	
	void processAttack()
	{
		// With no target, or a dead one, it looks for another enemy in range and skips this
		// frame's movement.
		if(target == null || enemyInfo.state == EnemyAI.EnemyState.death)
		{
		    checkEnemyInRangeNow();
		    return;
		}
		
		float dist = calculateDistance();
		
		Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y,target.position.z);
		thisTransform.LookAt(targetPosition);
		
		if(dist <= closestDistance)
		{
			AIAgent.Stop();
			float time = getTime();	
			// Example: with attackRate 1 and a swing at time 4, elapsedTime becomes 5, and until
			// then it holds SwordCombatReady.
			if(time > elapsedTime)
			{
				attack();
				elapsedTime = time + attackRate;	
			}
			else
			{
			    animation.CrossFade ("SwordCombatReady");
			}
		}
		else
		{
			// Out of reach, attack, parry and hit clips finish in place before it charges toward
			// the target again.
			if(imAttacking() || imDefending())
			{
				AIAgent.Stop();
			}else
			{
			    animation.CrossFade("Charge");
			    AIAgent.SetDestination(target.position);
			}
		}
	}
	
	public override bool imAttacking()
	{
		if( animation.IsPlaying("SwordSwingMidLeft") ||
		    animation.IsPlaying("SwordSwingMidRight") ||
		    animation.IsPlaying("SwordThrustHigh") ||
			animation.IsPlaying("SwordThrustMid")|| 				
			animation.IsPlaying("SwordHighSwordStraightDown") ||
			animation.IsPlaying("SwordSwingHightLeft") ||
			animation.IsPlaying("SwordSwingHighRight")
		)
		{	
			return true;
		}
		return false;
	}
	
	void processFollow()
	{	
		float dist = calculateDistance();
		
		Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y,target.position.z);
		thisTransform.LookAt(targetPosition);

		//look for enemy attacking player
		StartCoroutine("checkEnemyInRange");
		
		if(enemyInRange)
		{
			attackNearestEnemy();
		}
		else
		{
		    // Inside the follow branch, clip checks come before the distance check, so a swing or
		    // parry is never replaced by the ready pose or the run.
		    if(imAttacking() || imDefending())
		    {
		        AIAgent.Stop();
    		}else if(dist <= closestDistance)
    		{
    			AIAgent.Stop();
    			animation.CrossFade ("SwordCombatReady");
    		}
    		else
    		{
    			animation.CrossFade("GENRun");
    			AIAgent.SetDestination(target.position);
    		}			
		}
		
	}
	
	public override bool imDefending()
	{
		if(	animation.IsPlaying("SwordParryMidFront" ) ||
			animation.IsPlaying("GENHitFromFront")
		)
		{
			return true;
		}
		return false;
	}
	
	void OnHitReceived(Collider coli, float damage, int layer)
	{
	    // Random.Range(0,100) gives 0 to 99 and only 51 to 99 parry, so 49 of every 100 hits are
	    // blocked without damage.
	    int rndDefense = Random.Range(0,100);
		if(rndDefense > 50)
		{
    		animation.CrossFade("SwordParryMidFront"); 
    		playRandomSFXStopHit();   	
		}else
		{
		// received damage
    		life -= damage; 
    		// Clamping life to 0 and setting the death state makes OnTriggerEnter and Update
    		// ignore further input; Destroy removes the object six seconds later.
    		if(life <= 0)
    		{
    			life = 0;
    			state = availableStates.death;
    			AudioSource.PlayClipAtPoint(SFXDie, thisTransform.position, SFXVolume);
    			Object.Destroy(gameObject,6.0f);
    			onDie();
    		}
    		else
    		{
    			//play sound get hit
    			AudioSource.PlayClipAtPoint(SFXGetHit, thisTransform.position, SFXVolume);  
    			animation.CrossFade("GENHitFromFront");	 		
    		}	    
		}
	}
	
	void onDie()
	{
		AIAgent.Stop();
		AIAgent.enabled = false;
		animation.CrossFade ("SwordDying");
		enabled=false;			
	}
	
	void OnTriggerEnter(Collider coli)
	{
		if(state == availableStates.death) return;
		
		int layer = coli.gameObject.layer;
		
		if(layer == 23) //if it is hit from enemy (layer 23)
		{
			float time = getTime();
			// After an accepted hit, lastDamageTime moves canReceiveDamageAfter ahead, so with a
			// gap of 1, a hit at 5 blocks contacts until 6.
			if(time > lastDamageTime)
			{
				EnemyWeaponHitPlayer weaponHitScript = coli.gameObject.GetComponent<EnemyWeaponHitPlayer>();
				EnemyAI enemyAI = weaponHitScript.getEnemyScript();
								
				if(enemyAI != null)
				{
					if(!enemyAI.imDead() && enemyAI.imAttacking()) //check if the enemy is really attacking
					{ 
						// Each accepted hit deals a fixed 10 damage, whichever enemy landed it.
						float damage = 10;
						// process the received damage
						OnHitReceived(coli,damage,layer);
						// update the time to avoid extra damage
						lastDamageTime = getTime() + canReceiveDamageAfter;
					}
				}
			}		
		}		
	}
}
