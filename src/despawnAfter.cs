using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PoolManagerDemo;

/// <summary>
/// Despawns some pool's prefabs.
/// </summary>
public class despawnAfter : MonoBehaviour
{   
	/// <summary>
	/// Seconds to despawn.
	/// </summary>
	public float seconds = 0.5f;

	/// <summary>
	/// The name of the pool.
	/// </summary>
	public string poolName = "Explosions";

	/// <summary>
	/// This transform.
	/// </summary>
	private Transform thisTransform;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		thisTransform = transform;
	}

	/// <summary>
	/// Raises the spawned event.
	/// </summary>
	void OnSpawned()
	{
		// OnSpawned runs on every reuse from the pool, so each spawn gets its own full countdown
		// of seconds.
		StartCoroutine ("TimedDespawn");  
	}
	
	/// <summary>
	/// Timed despawn.
	/// </summary>
	private IEnumerator TimedDespawn()
	{                
		yield return new WaitForSeconds( seconds );
		// poolName must name an existing pool, and the object must have been spawned from it.
		PoolManager.Pools[ poolName ].Despawn( thisTransform );
	}
}
