using UnityEngine;
using System;
using System.Data;
using Mono.Data.Sqlite;

/// <summary>
/// Manages everything related to save data and when level loads, it initializes GameManager
/// </summary>
public class WhenLevelLoads : MonoBehaviour 
{
	/// <summary>
	/// Shared level index that OnLevelWasLoaded falls back to when Unity passes -1. despawnTornado
	/// reads it to turn its ground check on only in level 4.
	/// </summary>
	public static int levelLoaded;
	public AudioSource gcSound;
	private bool savedGame = false;
	private bool updateWhenLoading = false;
	/// <summary>
	/// Overwritten by column 1 of the save row. It is passed to PlayerMain.paramsLevel when loading
	/// finishes.
	/// </summary>
	public int sceneToLoad = 3;
	/// <summary>
	/// Size of instantPrefab, with one slot each for the player, camera, GUI and managers instances
	/// created in loadAssets.
	/// </summary>
	private int totalBasicPrefabs = 4;
	private bool loadFromMainMenu = true, destroyObjects = true;

	// Database
	public dbAccess db;
	public IDataReader dbReturn;

	// Assets
	public static WWW PlayerAsset = null;
	/// <summary>
	/// Static, so the bundles are shared by every instance. Level 2 cleanup sets all four back to
	/// null.
	/// </summary>
	public static WWW CameraAsset = null;
	public static WWW GUIAsset = null;
	public static WWW ManagersAsset = null;

	// Saved data
	public int checkpointToSave, sceneToSave = 0, checkpointToLoad, difficultyToLoad;
	public int experienceToLoad, skillPointsToLoad, magicPointsToLoad;
	public int strengthToLoad, defenseToLoad, dexterityToLoad, faithToLoad;
	public int piromancyToLoad, necromancyToLoad, holyToLoad, lightningToLoad;
	public int piromancyDamageToLoad, necromancyDamageToLoad, holyDamageToLoad, lightningDamageToLoad;
	public float holyprotectionToLoad, healthToLoad, manaToLoad, maxHealthToLoad, maxManaToLoad;
	public int playerLevelToLoad, continuesToLoad;
	public bool gameFinished = false;
	private GameObject[] instantPrefab;
	public bool dataLoaded = false;

	private PlayerMain playerScript;
	private MainMenu mainMenuScript;

	/// <summary>
	/// Gets the player asset.
	/// </summary>
	/// <returns>The player asset.</returns>
	public WWW getPlayerAsset()
	{
		return PlayerAsset;
	}

	/// <summary>
	/// Gets the camera asset.
	/// </summary>
	/// <returns>The camera asset.</returns>
	public WWW getCameraAsset()
	{
		return CameraAsset;
	}

	/// <summary>
	/// Gets the GUI asset.
	/// </summary>
	/// <returns>The GUI asset.</returns>
	public WWW getGUIAsset()
	{
		return GUIAsset;
	}

	/// <summary>
	/// Gets the managers asset.
	/// </summary>
	/// <returns>The managers asset.</returns>
	public WWW getManagersAsset()
	{
		return ManagersAsset;
	}

	/// <summary>
	/// Sets the player asset.
	/// </summary>
	/// <param name="_playerAsset">Player asset.</param>
	public void setPlayerAsset(WWW _playerAsset)
	{
		PlayerAsset = _playerAsset;
	}

	/// <summary>
	/// Sets the camera asset.
	/// </summary>
	/// <param name="_cameraAsset">Camera asset.</param>
	public void setCameraAsset(WWW _cameraAsset)
	{
		CameraAsset = _cameraAsset;
	}

	/// <summary>
	/// Sets the GUI asset.
	/// </summary>
	/// <param name="_GUIAsset">GUI asset.</param>
	public void setGUIAsset(WWW _GUIAsset)
	{
		GUIAsset = _GUIAsset;
	}

	/// <summary>
	/// Sets the managers asset.
	/// </summary>
	/// <param name="_ManagersAsset">Managers asset.</param>
	public void setManagersAsset(WWW _ManagersAsset)
	{
		ManagersAsset = _ManagersAsset;
	}

	/// <summary>
	/// Frees the basic assets.
	/// </summary>
	public void freeBasicAssets()
	{
		// Unload(false) frees each bundle but keeps objects already instantiated from it. All four
		// WWW fields must be non-null: level 2 cleanup calls this before it clears them, so the
		// next game can load the same bundles again.
		PlayerAsset.assetBundle.Unload( false );
		CameraAsset.assetBundle.Unload( false );
		GUIAsset.assetBundle.Unload( false );
		ManagersAsset.assetBundle.Unload( false );
	}


	/// <summary>
	/// Loads the data from database.
	/// </summary>
	private void loadDataFromDatabase()
	{
		// Fills the *ToLoad fields from the saves table. If the select throws, it creates the
		// table with one default row and leaves savedGame false.
		int rowsFounded;
		// Load Player's data based on the file
		db = new dbAccess();
		db.openDatabase();
		
		try {
			dbReturn = db.selectAllFrom( db.tableSavesName );

			rowsFounded = 0;
			while( dbReturn.Read() )
			{
				// Column indexes follow dbAccess.tableSavesFields order. Index 0 (id) and 4 (date)
				// are not read. An (int) cast unboxes, so it throws unless the stored value comes
				// back as Int32.
				sceneToLoad			= (int) dbReturn.GetValue(1);
				checkpointToLoad	= (int) dbReturn.GetValue(2);
				difficultyToLoad 	= (int) dbReturn.GetValue(3);
				// Don't load date
				experienceToLoad	= (int) dbReturn.GetValue(5);
				skillPointsToLoad	= (int) dbReturn.GetValue(6);
				magicPointsToLoad	= (int) dbReturn.GetValue(7);
				strengthToLoad		= (int) dbReturn.GetValue(8);
				defenseToLoad		= (int) dbReturn.GetValue(9);
				dexterityToLoad		= (int) dbReturn.GetValue(10);
				faithToLoad			= (int) dbReturn.GetValue(11);
				piromancyToLoad		= (int) dbReturn.GetValue(12);
				necromancyToLoad	= (int) dbReturn.GetValue(13);
				holyToLoad			= (int) dbReturn.GetValue(14);
				lightningToLoad		= (int) dbReturn.GetValue(15);
				piromancyDamageToLoad		= (int) dbReturn.GetValue(16);
				necromancyDamageToLoad		= (int) dbReturn.GetValue(17);
				holyDamageToLoad			= (int) dbReturn.GetValue(18);
				lightningDamageToLoad		= (int) dbReturn.GetValue(19);
				holyprotectionToLoad		= dbReturn.GetFloat(20);
				healthToLoad				= dbReturn.GetFloat(21);
				manaToLoad					= dbReturn.GetFloat(22);
				maxHealthToLoad 			= dbReturn.GetFloat(23);
				maxManaToLoad				= dbReturn.GetFloat(24);
				playerLevelToLoad			= (int) dbReturn.GetValue(25);
				continuesToLoad				= (int) dbReturn.GetValue(26);

				rowsFounded++;
			}
			// An empty table leaves every *ToLoad field at its previous value and marks that there
			// is no save.
			if( rowsFounded > 0 )
				savedGame = true;
			else
				savedGame = false;
		}
		catch(SqliteException) // Create table
		{
			// Reached when the select fails, which this code takes to mean the table does not
			// exist yet.
			db.createTable( db.tableSavesName, db.tableSavesFields, db.tableSavesTypes );
			// Defaults in tableSavesFields order, 27 values for 27 fields. "null" lets SQLite
			// assign the INTEGER PRIMARY KEY. getDateTime already adds its own quotes.
			string[] insertSaveValues = new string[]{ "null", "3", "0", "1", db.getDateTime(), "0", "0", "0",
													  "15", "6", "10", "5", "0", "0", "0", "0",
													  "0", "0", "0", "0", "0", "100", "100", "100", "100", "1", "5" };
			db.insertRow( db.tableSavesName, db.tableSavesFields, insertSaveValues );
			savedGame = false;
		}
		// Closes the reader behind dbReturn as well, so dbReturn cannot be read after this method.
		db.closeDatabase();
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Keeps this object, and the save data it holds, alive across scene loads so
		// OnLevelWasLoaded runs for every level.
		DontDestroyOnLoad( this );
		// Allocated before any load so level 2 cleanup can walk all slots. Null slots are skipped
		// there.
		instantPrefab = new GameObject[totalBasicPrefabs];
		for( int i = 0; i < totalBasicPrefabs; i++ ) instantPrefab[i] = null;
		loadDataFromDatabase();
	}

	public void loadAssets()
	{
		// The player is instantiated and registered with GameManager before the other three
		// bundles. continueLoadingData then relies on GameManager.playerTransform. Every asset
		// must be set before this call.
		instantPrefab[0] = (GameObject) Instantiate( PlayerAsset.assetBundle.mainAsset as GameObject );
		GameManager.findPlayerObject();
		instantPrefab[1] = (GameObject) Instantiate( CameraAsset.assetBundle.mainAsset as GameObject );
		instantPrefab[2] = (GameObject) Instantiate( GUIAsset.assetBundle.mainAsset as GameObject );
		instantPrefab[3] = (GameObject) Instantiate( ManagersAsset.assetBundle.mainAsset as GameObject );
		continueLoadingData();
	}

	private void assignDifficulty( int value)
	{
		switch( difficultyToLoad )
		{
			// Difficulty to continues: 1 gives 5, 2 gives 3, 3 gives 1, 4 gives 0. Any other value
			// leaves GameManager unchanged.
			case 1:
				GameManager.difficulty = GameManager.gameDifficulty.normal;
				GameManager.continues = 5;
				break;
			case 2:
				GameManager.difficulty = GameManager.gameDifficulty.hard;
				GameManager.continues = 3;
				break;
			case 3:
				GameManager.difficulty = GameManager.gameDifficulty.hardcore;
				GameManager.continues = 1;
				break;
			case 4:
				GameManager.difficulty = GameManager.gameDifficulty.heroic;
				GameManager.continues = 0;
				break;
		}
	}

	private void continueLoadingData()
	{
		// Preferences are applied whether or not a save exists.
		loadGamePreferences();
		if( savedGame ) // Assign values on save file
		{
			assignDifficulty( difficultyToLoad );
			GameManager.checkpointToLoad	= checkpointToLoad;
			GameManager.experience			= experienceToLoad;
			GameManager.physicPoints		= skillPointsToLoad;
			GameManager.magicPoints			= magicPointsToLoad;
			GameManager.playerStrength		= strengthToLoad;
			GameManager.playerDefense		= defenseToLoad;
			GameManager.playerDexterity		= dexterityToLoad;
			GameManager.playerFaith			= faithToLoad;
			GameManager.piromancyLevel		= piromancyToLoad;
			GameManager.necromancyLevel		= necromancyToLoad;
			GameManager.holyLevel			= holyToLoad;
			GameManager.lightningLevel		= lightningToLoad;
			GameManager.piromancyDamage		= piromancyDamageToLoad;
			GameManager.necromancyDamage	= necromancyDamageToLoad;
			GameManager.holyDamage			= holyDamageToLoad;
			GameManager.lightningDamage		= lightningDamageToLoad;
			GameManager.holyProtection		= holyprotectionToLoad;
			GameManager.health				= healthToLoad;
			GameManager.mana				= manaToLoad;
			GameManager.maxHealth			= maxHealthToLoad;
			GameManager.maxMana				= maxManaToLoad;
			GameManager.playerLevel			= playerLevelToLoad;

			// No difficulty gives more than 5 continues, so a larger stored value is replaced from
			// difficulty. For example, 7 with difficulty 2 becomes 3. Values 0 to 5 are kept, so
			// the default row keeps 5.
			if( continuesToLoad > 5 ) // Default difficulty
			{
				assignDifficulty( difficultyToLoad );
			}
			else
			{ // Difficulty from the save
				GameManager.continues = continuesToLoad;
			}
		}

		// PlayerMain is cached across levels. alreadyReassigned keeps reAssignGameObjects to one
		// run per player.
		if( playerScript == null )
		{
			playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
			if( !playerScript.alreadyReassigned ) playerScript.reAssignGameObjects();
		}
		playerScript.paramsLevel( sceneToLoad );
		// Once true, later loads of levels above 2 skip loadAssets.
		dataLoaded = true;
	}

	/// <summary>
	/// Called when option Level Loaded.
	/// </summary>
	/// <param name="level">Level.</param>
	void OnLevelWasLoaded( int level )
	{
		if( level == -1 ) level = levelLoaded;

		// Preventing out of range values when loading files by hand
		if( difficultyToLoad < 1 || difficultyToLoad > 4 ) 
		{
			difficultyToLoad = 1;
			assignDifficulty( difficultyToLoad );
		}

		// Put correct difficulty when user loads the game from terrain
		if( level == 3 && !savedGame )
		{
			assignDifficulty( difficultyToLoad );
		}

		// Level 1 is the menu scene, which must contain an object named "Controller" with
		// MainMenu. Awake has read the saves: a second read would take a first run's default
		// row for a save.
		if( level == 1 )
		{
			if( mainMenuScript == null )
				mainMenuScript = GameObject.Find( "Controller" ).GetComponent<MainMenu>();
			mainMenuScript.unlockDifficulty();
			loadFromMainMenu = true;
		}

		// Finish previous level and destroy prefabs
		if( level == 2 )
		{
			// When destroyObjects is false, the instances and bundle references survive into the
			// next level.
			if( destroyObjects )
			{
				for( int i = 0; i < totalBasicPrefabs; i++ )
				{
					if( instantPrefab[i] != null )
					{
						// DestroyImmediate removes the instances within this call, before
						// UnloadUnusedAssets and the forced collection below.
						DestroyImmediate( instantPrefab[i] );
						Resources.UnloadAsset( instantPrefab[i] );
						instantPrefab[i] = null;
					}
				}
				Resources.UnloadUnusedAssets();
				freeBasicAssets();
				// The bundles must be set again before the next loadAssets call.
				PlayerAsset = null;
				CameraAsset = null;
				GUIAsset = null;
				ManagersAsset = null;
				System.GC.Collect();
			}
			// Coming from the main menu, gcSound keeps playing through level 2.
			if( !loadFromMainMenu ) gcSound.Stop();
		}

		if( level > 2 )
		{
			gcSound.Stop();

			// Shaders are warmed before the level's prefabs are instantiated.
			Shader.WarmupAllShaders();

			if( !dataLoaded ) loadAssets();
		}
	}

	/// <summary>
	/// Loads the game preferences.
	/// </summary>
	public void loadGamePreferences()
	{
		// A missing BLOOD or SENSIVITY key is written with GameManager's current value. A missing
		// HIDECONTROLS key only sets false and writes nothing. Key spellings must match wherever
		// else they are used.
		if( PreviewLabs.PlayerPrefs.HasKey( "BLOOD" ) )
		{
			GameManager.blood = PreviewLabs.PlayerPrefs.GetBool( "BLOOD" );
		}
		else
		{
			PreviewLabs.PlayerPrefs.SetBool( "BLOOD", GameManager.blood );
		}

		if( PreviewLabs.PlayerPrefs.HasKey( "SENSIVITY" ) )
		{
			GameManager.rotateSpeed = PreviewLabs.PlayerPrefs.GetFloat( "SENSIVITY" );
		}
		else
		{
			PreviewLabs.PlayerPrefs.SetFloat( "SENSIVITY", GameManager.rotateSpeed );
		}

		if( PreviewLabs.PlayerPrefs.HasKey( "HIDECONTROLS" ) )
		{
			GameManager.hideControls = PreviewLabs.PlayerPrefs.GetBool( "HIDECONTROLS" );
		}
		else
		{
			GameManager.hideControls = false;
		}
	}

	/// <summary>
	/// Called when option Application Quit.
	/// </summary>
	public void OnApplicationQuit() {
		// Writes the PreviewLabs prefs to storage when the application quits.
		PreviewLabs.PlayerPrefs.Flush();
	}

	/// <summary>
	/// Gets the level to load.
	/// </summary>
	/// <returns>The level to load.</returns>
	public int getLevelToLoad()
	{
		return sceneToLoad;
	}

	/// <summary>
	/// Gets the saved game.
	/// </summary>
	/// <returns><c>true</c>, if saved game was gotten, <c>false</c> otherwise.</returns>
	public bool getSavedGame()
	{
		return savedGame;
	}

	/// <summary>
	/// Sets the destroy objects.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void setDestroyObjects( bool value)
	{
		destroyObjects = value;
	}

	/// <summary>
	/// Sets the saved game.
	/// </summary>
	/// <param name="isSavedGame">If set to <c>true</c> is saved game.</param>
	public void setSavedGame(bool isSavedGame)
	{
		savedGame = isSavedGame;
	}

	/// <summary>
	/// Sets the level to load.
	/// </summary>
	/// <param name="newLevel">New level.</param>
	public void setLevelToLoad( int newLevel )
	{
		sceneToLoad = newLevel;
	}

	/// <summary>
	/// Sets the load from main menu.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	public void setLoadFromMainMenu( bool active )
	{
		loadFromMainMenu = active;
	}

	/// <summary>
	/// Sets the difficulty to load.
	/// </summary>
	/// <param name="value">Value.</param>
	public void setDifficultyToLoad( int value)
	{
		difficultyToLoad = value;
	}

	/// <summary>
	/// Sets the update when loading.
	/// </summary>
	/// <param name="value">If set to <c>true</c> value.</param>
	public void setUpdateWhenLoading( bool value)
	{
		updateWhenLoading = value;
	}

	/// <summary>
	/// Haves to update when load.
	/// </summary>
	/// <returns><c>true</c>, if to update when load was haved, <c>false</c> otherwise.</returns>
	public bool haveToUpdateWhenLoad()
	{
		return updateWhenLoading;
	}

	/// <summary>
	/// Sets the scene to save.
	/// </summary>
	/// <param name="value">Value.</param>
	public void setSceneToSave( int value)
	{
		sceneToSave = value;
	}

	/// <summary>
	/// Gets the scene to save.
	/// </summary>
	/// <returns>The scene to save.</returns>
	public int getSceneToSave()
	{
		return sceneToSave;
	}

	/// <summary>
	/// Sets the checkpoint to save.
	/// </summary>
	/// <param name="value">Value.</param>
	public void setCheckpointToSave( int value)
	{
		checkpointToSave = value;
	}

	/// <summary>
	/// Gets the checkpoint to save.
	/// </summary>
	/// <returns>The checkpoint to save.</returns>
	public int getCheckpointToSave()
	{
		return checkpointToSave;
	}
}
