using UnityEngine;

/// <summary>
/// Controls the trigger for flamethrowers.
/// </summary>
[RequireComponent( typeof(BoxCollider) )]
public class activateFlamethrower : MonoBehaviour 
{
	public ParticleEmitter[] fireEmitter;
	private int totalEmitters;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Cached once. Emitters added to the array after Awake are ignored.
		totalEmitters = fireEmitter.Length;
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="coli">Coli.</param>
	void OnTriggerEnter( Collider coli )
	{
		// Fire runs only while the player (layer 10) is inside the box collider that
		// RequireComponent guarantees. Leaving turns every emitter off.
		if( coli.gameObject.layer == 10 ) // Player
		{
			activateEmitters();
		}
	}

	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name="coli">Coli.</param>
	void OnTriggerExit( Collider coli )
	{
		if( coli.gameObject.layer == 10 ) // Player
		{
			deactivateEmitters();
		}
	}

	/// <summary>
	/// Activates the emitters.
	/// </summary>
	private void activateEmitters()
	{
		for( int i = 0; i < totalEmitters; i++ )
		{
			fireEmitter[i].emit = true;
		}
	}

	/// <summary>
	/// Deactivates the emitters.
	/// </summary>
	private void deactivateEmitters()
	{
		for( int i = 0; i < totalEmitters; i++ )
		{
			fireEmitter[i].emit = false;
		}
	}
}
