using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PoolManagerDemo;

/// <summary>
/// Controls each spell 
/// </summary>
public class despawnTornado : MonoBehaviour
{   
	public float duration = 10f;
	public Transform colliderTransform;
	private Transform thisTransform;

	/// <summary>
	/// Wall mask for raycast.
	/// </summary>
	private LayerMask wallMask = (1 << 8);

	/// <summary>
	/// Raycast's hit object.
	/// </summary>
	private RaycastHit raycastHit;

	/// <summary>
	/// This rigidbody.
	/// </summary>
	private Rigidbody rb;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		thisTransform = transform;
		// Update is off by default. OnSpawned turns it on only in level 4, so other levels never
		// run the ground check.
		enabled = false;
		rb = GetComponent<Rigidbody>();
	}

	/// <summary>
	/// Raises the spawned event.
	/// </summary>
	void OnSpawned()
	{
		StartCoroutine ("TimedDespawn");
		if( WhenLevelLoads.levelLoaded == 4 ) enabled = true;
	}

	/// <summary>
	/// Raises the despawned event.
	/// </summary>
	void OnDespawned()
	{
		// Resets the constraints for the next reuse and undoes FreezePosition, so a recycled
		// tornado can move in X and Z again.
		rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
		if( WhenLevelLoads.levelLoaded == 4 ) enabled = false;
	}

	/// <summary>
	/// Freezes the position.
	/// </summary>
	private void FreezePosition()
	{
		rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | 
						 RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionY;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update()
	{
		Vector3 transformDirection = thisTransform.TransformDirection( Vector3.down );
		// Casts straight down in local space for up to 100 units. Ground 3 or more units below
		// freezes all movement, and closer ground leaves it free.
		if( Physics.Raycast( thisTransform.position, transformDirection, 
		                     out raycastHit, 100, wallMask.value ) )
		{
			if( raycastHit.distance >= 3 )
			{
				FreezePosition();
			}
		}
	}
	
	/// <summary>
	/// Timed despawn.
	/// </summary>
	private IEnumerator TimedDespawn()
	{                
		yield return new WaitForSeconds( duration );

		// Put childs outside
		int totalChilds = colliderTransform.GetChildCount();
		if( totalChilds > 0 )
		{
			EnemyAI[] enemyObject = new EnemyAI[totalChilds];
			for( int i = 0; i < totalChilds; i++ )
			{
				// Child 0 is taken each time because unparenting moves the next child to index 0.
				// With 3 enemies, the despawn comes 1.5 s after duration.
				enemyObject[i] = colliderTransform.GetChild( 0 ).GetComponent<EnemyAI>();
				if( enemyObject[i] != null )
				{
					enemyObject[i].transform.parent = null;
					enemyObject[i].doAnimationIdle();
					enemyObject[i].activateNavigation( true );
				}
				yield return new WaitForSeconds(0.5f);
			}
		}

		// Despawn twister
		PoolManager.Pools[ "Spells" ].Despawn( thisTransform );
	}
}
