using UnityEngine;

/// <summary>
/// Controls the forcefield's triggers.
/// </summary>
public class activateForceField : MonoBehaviour 
{
	public AudioClip SFXSound;

	public AS_moveTextures moveTexturesScript;
	public FieldForce fieldForceScript;
	private bool activated = false;

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="coli">Coli.</param>
	void OnTriggerEnter( Collider coli )
	{
		// Does nothing once the field is destroyed. The sound and message repeat on every entry,
		// and the message is hidden on exit.
		if( coli.gameObject.layer == 10 && !fieldForceScript.isDestroyed ) // Player
		{
			if( !activated )
			{
				activated = true;
				moveTexturesScript.enabled = true;
				fieldForceScript.startSpawning();
			}
			if( SFXSound != null )
			{
				// Plays at the player's position at 0.4 volume.
				AudioSource.PlayClipAtPoint( SFXSound, GameManager.playerTransform.position, 0.4f );
			}
			fieldForceScript.showMessage();
		}
	}

	/// <summary>
	/// Raises the trigger exit event.
	/// </summary>
	/// <param name="coli">Coli.</param>
	void OnTriggerExit( Collider coli )
	{
		if( coli.gameObject.layer == 10 && !fieldForceScript.isDestroyed ) // Player
		{
			fieldForceScript.hideMessage();
		}
	}
}
