/*
 * Drives a boss enemy built on EnemyAI. startBattle switches on boss mode, music, the health bar,
 * the meshes and the NavMeshAgent. From then on, Update runs each frame as a chase-and-attack
 * loop. Within closestDistance it stops, faces the player and starts a random attack when getTime
 * has passed elapsedTime and no hit, recover or taunt clip is playing. Farther away it runs to the
 * target unless one of those clips or an attack clip is playing. While the player is dead it idles
 * and restores full health, and OnDie clears boss mode and disables the agent.
 */
using UnityEngine;
using System.Collections;

public class BarbarianAI : EnemyAI
{
	public Transform slashTransform;
	public AudioClip SFXRecover;
	public AudioClip[] SFXAttack;
	private float delaySlash = 0.50f;
	private int myLastAttack;
	private MusicController musicScript;
	
	/// <summary>
	/// The agent is enabled last; Update returns early while it is disabled, so the enemy stays
	/// still until this call.
	/// </summary>
	public override void startBattle()
	{
		startAllDynamicMana();
		GameManager.bossFight = true;
		musicScript = GameObject.Find("Music Manager").GetComponent<MusicController>();
		musicScript.playMusic(5);
		reAssignComponents();
		healthProgressBar.Hide(false);
		showAllMeshRenderers(true);
		battleStarted = true;
		gameObject.layer = 14;
		enabled = true;
		AIAgent.enabled = true;
	}
	
	void Awake()
	{ 
		// Caches the transform and agent that Update and startBattle rely on.
		thisTransform = transform;
		AIAgent = GetComponent<NavMeshAgent>();
	}
	
	void attack()
	{
		changeToState(EnemyState.attacking);
		// Int Random.Range excludes the max, so attackNumber is 1 to 5, naming clips attack01 to attack05,
		// the ones imAttacking checks.
		int attackNumber = Random.Range(1,6);
		animation.CrossFade("attack0"+attackNumber);
	}
	
	IEnumerator anotherSlash()
	{
		yield return new WaitForSeconds(delaySlash);
		PoolManager.Pools["Slashes"].Spawn(gameManagerScript.getSlashObject(0),slashTransform.position,slashTransform.rotation);
	}
	
	/// <summary>
	/// Waits delaySlash (0.5 s) and then plays the sound for myLastAttack if one is set, before
	/// spawning a slash from the pooled "Slashes" set at slashTransform.
	/// </summary>
	IEnumerator delayShowSlash()
	{
		yield return new WaitForSeconds(delaySlash);
		if(SFXAttack[myLastAttack]!= null) { AudioSource.PlayClipAtPoint(SFXAttack[myLastAttack],thisTransform.position,SFXVolume);}
		PoolManager.Pools["Slashes"].Spawn(gameManagerScript.getSlashObject(0),slashTransform.position,slashTransform.rotation);
	}
	
	void Update()
	{
		if(state == EnemyState.death) { 
			thisTransform.LookAt(playerRotation);
			return;
		}
		
		if(!AIAgent.enabled)return;
		
		if(playerScript.imDead)
		{  
			AIAgent.Stop();		
			animation.CrossFade("idle");	
			//calculate player direction
			Vector3 targetPos = new Vector3(target.position.x, thisTransform.position.y,target.position.z);
			thisTransform.LookAt(targetPos);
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

			// Example: with attackRate 2, an attack at time 10 moves elapsedTime to 12, so later
			// frames up to 12 fall to attack_idle; the clip checks keep a hit, recover or taunt
			// from being replaced by a swing.
			if(time > elapsedTime && !animation.IsPlaying("hit") && !animation.IsPlaying("recover") && !animation.IsPlaying("taunt") ){
				attack();
				elapsedTime = time + attackRate;	
			}else{
				changeToState(EnemyState.idleFight);
				animation.CrossFade ("attack_idle");
			}
		}
		else	
		{
			
			// Holding the agent while these clips play lets each one finish in place instead of
			// sliding along the nav path.
			if(animation.IsPlaying("hit") || animation.IsPlaying("recover") || animation.IsPlaying("taunt") || imAttacking())
			{
				AIAgent.Stop();
			}
			else
			{
				animation.CrossFade("run");
				AIAgent.SetDestination(target.position);	
			}
		}
	}
	
	public override bool imAttacking()
	{
		if( animation.IsPlaying("attack01") ||
			animation.IsPlaying("attack02") ||	
			animation.IsPlaying("attack03") ||	
			animation.IsPlaying("attack04") ||
			animation.IsPlaying("attack05") 
		)
		{	
			return true;
		}
		return false;
	}
	
	protected override void OnDie()
	{
		//called when is killed
		stopAllDynamicMana();	//stop all dynamic mana from energy asked to GameManager
		GameManager.bossFight = false;
		if(AIAgent.enabled)
		{
			// Stopping and disabling the agent keeps the body from moving, and makes Update's
			// agent check return early, while the death clip plays.
			AIAgent.Stop();
			AIAgent.enabled = false;
		}
		animation.CrossFade("death");
	}
}
