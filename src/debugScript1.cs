using UnityEngine;

/// <summary>
/// Debug script1.
/// </summary>
public class debugScript1 : MonoBehaviour 
{
	public EnemyAI enemyObject;

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="coli">Coli.</param>
	public void OnTriggerEnter( Collider coli )
	{
		// On player (layer 10) contact it starts the enemy's battle once. Destroying the trigger
		// prevents a repeat.
		if( coli.gameObject.layer == 10 )
		{
			enemyObject.startBattle();
			Destroy( this.gameObject );
		}
	}
}
