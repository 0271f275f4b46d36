/*
 * Holds game-wide state in static fields that any script reads and writes directly: player stats,
 * spell-school levels, difficulty, language, checkpoints and pause status. The scene instance
 * caches its own transform, the player and spell manager found by tag, and the two on-screen
 * joysticks found by name, and keeps prefab arrays from which callers pick effects. Pausing sets
 * Unity's global time scale, so every time-scaled update and wait stops until unpausing.
 */
using UnityEngine;
using System;



public class GameManager : MonoBehaviour
{
	
	public enum magicSchool
	{
		Piromancy, 
		Necromancy, 
		Holy, 
		Lightning
	}
	
	public static OpenDoors scriptOpenDoor;
	public static OpenSingleDoor scriptOpenSingleDoor;
	
	public static bool bossFight;
	
	public static Transform thisTransform;
	public static Transform playerTransform;
	public static Transform spellManagerTransform;
	public static bool gamePaused;
	
	public static GameObject[] joysticks;
	
	public Transform[] slashes;
	
	public ParticleEmitter[] prefabHit;
	
	public Transform prefabScore;
	public Transform prefabMana;
	
	
	public Transform prefabExplosionDie;
	public Transform prefabShockWave;
	public Transform prefabIceStorm;
	public Transform prefabFireStorm;
	public Transform arcaneMissile;
	public Transform lightningBall;
	public Transform sacredGround;
	public Transform deathExplosion;
	public Transform[] prefabRedBlood;
	
	public Transform prefabGreenBlood;
	
	
	
	public Transform pentagramRitual;
	public Transform manaRitual;
	public Transform arcaneRitual;
	public Transform zombieArms;
	public Transform shieldGreen;
	public Transform rotatingAxes;
	
	/// <summary>
	/// Static fields keep their values across scene loads, so these defaults apply only once per
	/// run unless other code resets them.
	/// </summary>
	public static int continues = 5;
	public static float rotateSpeed = 100;
	
	public static bool showSpellsBar = true;
	
	public static bool canOverlayWindow = true;
	
	public Transform[] hitEffects;
	
	private int totalHitEffects;
	private int totalRedBlood;
	
	public static bool blood = true;
	
	public static int maxLevel = 20;
	
	public static int piromancyLevel;
	public static int necromancyLevel;
	public static int holyLevel;
	public static int lightningLevel;
	
	public static int piromancyDamage;
	public static int necromancyDamage;
	public static int holyDamage;
	public static int lightningDamage;

	
	public static int playerStrength = 10;
	public static int playerDefense = 5;
	public static int playerDexterity = 10;
	public static int playerFaith = 10;
	
	public static float health = 100f;
	public static float mana = 100f;
	public static float maxHealth = 100f;
	public static float maxMana = 100f;
	
	
	public static int playerLevel = 1;
	public static int experience;
	
	public static float holyProtection;
	
	
	public static int checkpointToLoad;
	
	/// <summary>
	/// Defaults to normal, the first enum member; getDifficultyInt maps it to 1 through 4.
	/// </summary>
	public static gameDifficulty difficulty;
	
	public static bool hideControls;
	
	public static Transform lastCheckpoint;
	public static Transform lastCameraCheckpoint;
	
	public static int physicPoints;
	public static int magicPoints;
	
	public enum gameDifficulty
	{
		normal, 
		hard, 
		hardcore, 
		heroic
	}
	
	public enum Languages
	{
		english,
		spanish,
		german
	}
	
	public static Languages Lang;
	
	/// <summary>
	/// Lowercases Unity's system language name and matches it. Basque and Catalan fall back to
	/// Spanish and any other language to English, so a French system returns english.
	/// </summary>
	public static Languages checkLanguage(){
		string currentLang = Application.systemLanguage.ToString().ToLower();
		Languages actualLanguage = Languages.english;
		switch(currentLang){
			case "english":
				actualLanguage = Languages.english;
				break;
			case "spanish":
				actualLanguage = Languages.spanish;
				break;
			case "german":
				actualLanguage = Languages.german;
				break;
			case "basque":
				actualLanguage = Languages.spanish;
				break;
			case "catalan":
				actualLanguage = Languages.spanish;
				break;	
			default:
				actualLanguage = Languages.english;
				break;
		}
		
		return actualLanguage;
	}
	
	
	
	
	/// <summary>
	/// Awake runs before any Start, so other scripts' Start methods find playerTransform already
	/// set; the cached lengths are the ranges for the random pickers.
	/// </summary>
	void Awake ()
	{
		thisTransform = transform;
		findPlayerObject ();
		findBasicObjects();

		totalRedBlood = prefabRedBlood.Length;
		totalHitEffects = hitEffects.Length;
	}
	
	public Transform randomRedBlood ()
	{
		// Unity's integer Random.Range excludes its upper bound, so with three prefabs the index
		// is 0, 1 or 2; the array needs at least one entry.
		return	prefabRedBlood [UnityEngine.Random.Range (0, totalRedBlood)];
	}
	
	public Transform getSlashObject (int idx)
	{
		return	slashes [idx];
	}
	
	public Transform getRandomHit ()
	{
		return	hitEffects [UnityEngine.Random.Range (0, totalHitEffects)];
	}
	
	public static int getDifficultyInt ()
	{
		// Starts at 1 so an unmatched value counts as normal; hard gives 2, hardcore 3, heroic 4.
		int value = 1;
		switch (difficulty) {
		case GameManager.gameDifficulty.normal:
			value = 1;
			break;
		case GameManager.gameDifficulty.hard:
			value = 2;
			break;
		case GameManager.gameDifficulty.hardcore:
			value = 3;
			break;
		case GameManager.gameDifficulty.heroic:
			value = 4;
			break;
		}
		return value;
		
	}
	
	
	
	public static void findPlayerObject ()
	{
		// Unity's overloaded equality treats a destroyed object as null, so after a scene change
		// the cached transform is looked up again by the Player tag; with no tagged object the
		// GetComponent call throws.
		if (playerTransform == null) {
			playerTransform = GameObject.FindGameObjectWithTag ("Player").GetComponent<Transform> ();	
		}
	}
	
	public static void findBasicObjects(){
		if (spellManagerTransform == null) {
			spellManagerTransform = GameObject.FindGameObjectWithTag ("SpellManager").GetComponent<Transform> ();	
		}

		// Built only when the array itself is null, so entries destroyed with an old scene stay
		// until pauseGame or unPauseGame rebuilds them.
		if(joysticks == null){
			joysticks = new GameObject[2];
			joysticks[0] = GameObject.Find("Left Joystick");
			joysticks[1] = GameObject.Find("Right Joystick");
		}
		
	}
	
	public static void pauseGame (bool enableJoysticks)
	{
		
		// recovery joysticks gameobject
		if (joysticks == null || joysticks [0] == null || joysticks [1] == null) {
			joysticks = new GameObject[2];
			joysticks [0] = GameObject.Find ("Left Joystick");
			joysticks [1] = GameObject.Find ("Right Joystick");
		}
		
		//disable joysticks
		joysticks [0].SetActiveRecursively (enableJoysticks);
		joysticks [1].SetActiveRecursively (enableJoysticks);
		
		// A time scale of 0 freezes Time.deltaTime and WaitForSeconds, so time-based movement and
		// coroutine delays halt until unPauseGame restores 1.
		Time.timeScale = 0;
		gamePaused = true;
		System.GC.Collect();
	}
	
	public static void unPauseGame (bool enableJoysticks)
	{
		
		// recovery joysticks gameobject
		if (joysticks == null || joysticks [0] == null || joysticks [1] == null) {
			joysticks = new GameObject[2];
			joysticks [0] = GameObject.Find ("Left Joystick");
			joysticks [1] = GameObject.Find ("Right Joystick");
		}
		
		joysticks [0].SetActiveRecursively (enableJoysticks);
		joysticks [1].SetActiveRecursively (enableJoysticks);
		
		Time.timeScale = 1;
		gamePaused = false;
	}
}
