using UnityEngine;

/// <summary>
/// Script for spawning the dark mage boss on the first level.
/// </summary>
public class activateDarkmage : MonoBehaviour 
{
	private MusicController musicScript;
	private DarkMageAI darkMageScript;
	private PlayerMain playerScript;
	public CutScene cutSceneScript;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// The boss AI sits on the parent, and this trigger is its child object.
		darkMageScript = transform.parent.GetComponent<DarkMageAI>();
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () 
	{
		musicScript = GameObject.Find( "Music Manager" ).GetComponent<MusicController>();
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}

	/// <summary>
	/// Prepares the player.
	/// </summary>
	private void preparePlayer()
	{
		// Player control is turned off for the cutscene, and the player is forced into combat
		// idle. Stop clears the current animation before the crossfade.
		playerScript.enabled = false;
		playerScript.animation.Stop();
		playerScript.animation.CrossFade( "combatMode1" );
		playerScript.setCombatMode( true );
		playerScript.setState( PlayerMain.state.idle );
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="coli">Coli.</param>
	void OnTriggerEnter( Collider coli )
	{
		// Layer 10 is the player layer.
		if( coli.gameObject.layer == 10 ) // Player
		{
			GameManager.bossFight = true;
			musicScript.playMusic( 8 );
			preparePlayer();
			cutSceneScript.startCutScene();
		}
	}

	/// <summary>
	/// Starts the battle.
	/// </summary>
	public void startBattle()
	{
		darkMageScript.enabled = true;
		darkMageScript.startBattle();
		// Removing the trigger object once the boss is enabled keeps it from starting the fight
		// again.
		Destroy( this.gameObject );
	}
}
