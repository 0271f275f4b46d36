/*
 * Drives a boss enemy built on EnemyAI that chases and attacks the player, with footstep sounds
 * and a cut scene on death. While running it starts a repeating playFootStep call once, tracked by
 * playingFootSteps. Whenever it stops, attacks, is hit, loses its agent or dies, it clears the
 * flag and calls CancelInvoke. During an attack it faces lookAttack, the target position saved
 * when the swing began, instead of tracking the player. OnDie ends boss mode, fades the camera
 * and, half a second later, starts the cut scene and activates the allies.
 */
using UnityEngine;
using System.Collections;

public class DarkKnightAI : EnemyAI
{
	private Vector3 lookAttack;
	public CutScene cutSceneScript;
	public activateAllies activateAlliesScript;
	
	void attack()
	{
		changeToState(EnemyState.attacking);
		// Random.Range(1,3) yields 1 or 2; a clip already playing is not restarted, and lookAttack
		// is only refreshed when a new clip starts.
		int attackNumber = Random.Range(1,3); //two attacks for this enemy 
		if(!animation.IsPlaying("attack"+attackNumber))
		{
		    lookAttack = new Vector3(target.position.x, thisTransform.position.y,target.position.z);
			animation.CrossFade("attack"+attackNumber);
		}
		playRandomSFXSwing();
	}
	
	void Update()
	{
		if(state == EnemyState.death) { 
			thisTransform.LookAt(playerRotation);
			return;
		}
		
		if(!AIAgent.enabled || AIAgent == null)
		{
		    playingFootSteps = false;
		    CancelInvoke();
		    return;
		}
		
		if(playerScript.imDead)
		{  
			AIAgent.Stop();
			playingFootSteps = false;
			CancelInvoke();
			animation.CrossFade("emotion"+Random.Range(1,3));	
			//calculate player direction
			Vector3 targetPos = new Vector3(target.position.x, thisTransform.position.y,target.position.z);
			thisTransform.LookAt(targetPos);
			animation.CrossFade("idle1");
			restoreFullHealth();	
			return;
		}
		
		float dist = calculateDistance();
		
		// Locking the facing to lookAttack during a swing keeps it aimed where the attack started.
		if(!imAttacking())
		{
		    Vector3 targetPosition = new Vector3(target.position.x, thisTransform.position.y,target.position.z);
		    thisTransform.LookAt(targetPosition);
		}else
		{
		    thisTransform.LookAt(lookAttack);
		}
		
		if(dist <= closestDistance)
		{
		    playingFootSteps = false;
		    CancelInvoke();
			AIAgent.Stop();
			float time = getTime();	
			if(time > elapsedTime)
			{
				attack();
				elapsedTime = time + attackRate;
			}else{
				changeToState(EnemyState.idleFight);
				animation.CrossFade ("idle1");
			}
		}
		else
		{
			
			if(animation.IsPlaying("hit1") || animation.IsPlaying("hit2") || animation.IsPlaying("hit3") || imAttacking())
			{
			    playingFootSteps = false;
			    CancelInvoke();
				AIAgent.Stop();
			}
			else	
			{
				animation.CrossFade("run");
				AIAgent.SetDestination(target.position);
                // The flag starts InvokeRepeating only once per run: playFootStep fires at once
                // and then every second until CancelInvoke.
                if(!playingFootSteps)
		        {
    		        playingFootSteps = true;
    	            InvokeRepeating("playFootStep",0,1);
    	        }
			    
			}
		}
	}
	
	public override bool imAttacking()
	{
		bool returned = false;
		for(int i = 1; i <= 3; i++)
		{
			if(animation.IsPlaying("attack"+i))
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
		playingFootSteps = false;
	    CancelInvoke();
		if(AIAgent.enabled)
		{
			AIAgent.Stop();
			AIAgent.enabled = false;
		}
		animation.CrossFade("death"+Random.Range(1,3));	
		playerScript.fadeCameraScript.CameraFadeIn();
        // The coroutine waits half a second after the fade starts before running the cut scene and
        // activating the allies.
        StartCoroutine("startCutScene");
	}
	
	IEnumerator startCutScene()
	{
		yield return new WaitForSeconds(0.5f);
		cutSceneScript.startCutScene();
		activateAlliesScript.activate();
	}
}
