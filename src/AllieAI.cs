using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the allied knights (CrusaderAI): actions, enemy search, cooldowns, life and sounds.
/// The subclass drives the actions in its own Start, Update and OnTriggerEnter.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class AllieAI : MonoBehaviour
{
	public enum availableStates { alive, death };
	public enum availableActions { idle, attack, follow };

	[HideInInspector] public availableStates state;
	[HideInInspector] public availableActions action;

	public bool followPlayerAtStart = true;

	public float life = 100.0f;
	public float weaponDamage = 10.0f;
	// Distances are squared, like EnemyAI's: 5 is about 2.2 units, 200 about 14.
	public float closestDistance = 5.0f;
	public float enemySearchDistance = 200.0f;
	public float checkEnemyRate = 0.5f;
	public float attackRate = 2.0f;
	public float canReceiveDamageAfter = 0.5f;

	public AudioClip[] swingSFX;
	public AudioClip[] SFXStopHit;
	public AudioClip SFXGetHit;
	public AudioClip SFXDie;
	public float SFXVolume = 0.4f;

	protected int totalSwingSFX;
	protected int totalStopHitSFX;

	protected Transform target;
	protected EnemyAI enemyInfo;
	protected bool enemyInRange = false;
	private float nextEnemyCheck;

	protected float elapsedTime;
	protected float lastDamageTime;

	protected Transform thisTransform;
	protected NavMeshAgent AIAgent;
	protected PlayerMain playerScript;

	void Awake()
	{
		thisTransform = transform;
		AIAgent = GetComponent<NavMeshAgent>();
		totalSwingSFX = swingSFX.Length;
		totalStopHitSFX = SFXStopHit.Length;
		if(followPlayerAtStart)
		{
			action = availableActions.follow;
		}
		else
		{
			action = availableActions.idle;
		}
	}

	public virtual bool imAttacking()
	{
		return false;
	}

	public virtual bool imDefending()
	{
		return false;
	}

	public float getWeaponDamage()
	{
		return weaponDamage;
	}

	protected float getTime()
	{
		return Time.time;
	}

	protected float calculateDistance()
	{
		return (target.position - thisTransform.position).sqrMagnitude;
	}

	/// <summary>
	/// Started by name every follow frame. Only one search runs per checkEnemyRate seconds; the
	/// other runs end at once, before their first frame.
	/// </summary>
	protected IEnumerator checkEnemyInRange()
	{
		if(getTime() < nextEnemyCheck) yield break;
		nextEnemyCheck = getTime() + checkEnemyRate;
		enemyInRange = (findNearestEnemy() != null);
	}

	/// <summary>
	/// The target is gone or dead: attack the next enemy in range, or go back to the player.
	/// </summary>
	protected void checkEnemyInRangeNow()
	{
		attackNearestEnemy();
		if(!enemyInRange)
		{
			enemyInfo = null;
			target = GameManager.playerTransform;
			action = availableActions.follow;
		}
	}

	protected void attackNearestEnemy()
	{
		EnemyAI enemy = findNearestEnemy();
		enemyInRange = (enemy != null);
		if(enemyInRange)
		{
			enemyInfo = enemy;
			target = enemy.transform;
			action = availableActions.attack;
		}
	}

	/// <summary>
	/// Live enemies are those in battle (layer 14) and not dead; the nearest within
	/// enemySearchDistance, or null.
	/// </summary>
	private EnemyAI findNearestEnemy()
	{
		EnemyAI nearest = null;
		float nearestDistance = enemySearchDistance;
		EnemyAI[] enemies = (EnemyAI[])Object.FindObjectsOfType(typeof(EnemyAI));
		foreach(EnemyAI enemy in enemies)
		{
			if(enemy.gameObject.layer == 14 && !enemy.imDead())
			{
				float distance = (enemy.transform.position - thisTransform.position).sqrMagnitude;
				if(distance <= nearestDistance)
				{
					nearest = enemy;
					nearestDistance = distance;
				}
			}
		}
		return nearest;
	}

	protected void playRandomSFXStopHit()
	{
		if(totalStopHitSFX > 0)
		{
			AudioSource.PlayClipAtPoint(SFXStopHit[Random.Range(0,totalStopHitSFX)], thisTransform.position, SFXVolume);
		}
	}
}
