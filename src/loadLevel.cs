/*
 * Runs a loading screen that shows a localized label and a random tip, saves or finishes the game
 * according to flags on the WhenLevelLoads controller, then loads the next scene asynchronously
 * while filling one progress bar. Start reads the target level from the controller. For levels
 * above 2, the loadAsset coroutine first pulls that level's asset bundle. When no player asset is
 * held yet, it also pulls the Player, Camera, GUI and Managers bundles into static WhenLevelLoads
 * fields, then calls continueLoading. continueLoading resets state for the main menu, hides a
 * surviving player's cameras, starts LoadLevelAsync and picks one of two progress coroutines.
 */
using UnityEngine;
using System;
using Mono.Data.Sqlite;
using System.Collections;

public class loadLevel: MonoBehaviour{
	public SpriteText tLoading;
	private GameObject gameControllerObj;
	private WhenLevelLoads gameController;
	private AsyncOperation asyncLoading;
	public UIProgressBar progressBar;
	public SpriteText tip;
	private AudioListener cameraAudioListener;
	/// <summary>
	/// Shared across instances, this holds the number of the last level whose bundle contents were
	/// loaded, so reloading the same level skips LoadAll.
	/// </summary>
	public static int thisLevelWasLoaded=0;
	private Camera cameraUI;
	/// <summary>
	/// Start picks one index for all three arrays from the English length, so the Spanish and
	/// German arrays need at least as many entries, and English needs at least one.
	/// </summary>
	public string [] tipEnglish, tipSpanish, tipGerman;
	public string loadingEng, loadingSpa, loadingGer;
	private int totalTips;
	private string assetToLoad;
	private int levelToLoad;
	private GameObject currentMusicManager;
	private bool gameAlreadySaved;

	/// <summary>
	/// Set only in loadAsset; when Start skips that coroutine it keeps its default false, which
	/// selects checkProgress.
	/// </summary>
	private bool haveToLoadPrefabs;
	
	/// <summary>
	/// The GameController-tagged object must exist and carry a WhenLevelLoads component, since
	/// every save and load step below goes through it. If the language matches none of the three,
	/// the label keeps its existing text.
	/// </summary>
	void Awake(){
		totalTips=tipEnglish.Length;
		if(GameManager.Lang==GameManager.Languages.spanish){
			tLoading.Text=loadingSpa;
		}else if(GameManager.Lang==GameManager.Languages.english){
			tLoading.Text=loadingEng;
		}else if(GameManager.Lang==GameManager.Languages.german){
			tLoading.Text=loadingGer;
		}
		gameControllerObj=GameObject.FindGameObjectWithTag("GameController");
		gameController=gameControllerObj.GetComponent<WhenLevelLoads>();
		cameraAudioListener=GetComponent<AudioListener>();
		Application.backgroundLoadingPriority=ThreadPriority.High;
	}
	
	/// <summary>
	/// Records the finished difficulty as a new row, then clears the saves table. Each step catches
	/// its own SqliteException, so a failed insert still lets the delete run, and the database is
	/// closed and the update flag cleared afterwards.
	/// </summary>
	private void gameCompleted(){
		dbAccess db = new dbAccess();
		db.openDatabase();
		try{
			string [] dataInsert=new string[1]{GameManager.getDifficultyInt().ToString()};
			db.insertRow(db.tableDiffName,db.tableDiffFields,dataInsert);
		}	
		catch(SqliteException exception){ 
			Debug.Log("Sqlite exception: " + exception); 
		}
		try{
			db.deleteAllRows(db.tableSavesName);
		}
		catch(SqliteException exception){ 
			Debug.Log("Sqlite error when delete: " + exception); 
		}
		db.closeDatabase();
		gameController.setUpdateWhenLoading(false);
		gameController.gameFinished=false;
	}
	
	/// <summary>
	/// Writes the controller's scene and checkpoint plus the player's stats into the saves table,
	/// then clears the update flag and sets gameAlreadySaved so continueLoading does not save a
	/// second time.
	/// </summary>
	private void saveGame(){
		dbAccess db = new dbAccess();
		db.openDatabase();
		try{
			db.updateSaves(gameController.getSceneToSave(), gameController.getCheckpointToSave(),
				GameManager.getDifficultyInt(),GameManager.experience, GameManager.physicPoints, GameManager.magicPoints,
				GameManager.playerStrength, GameManager.playerDefense, GameManager.playerDexterity, GameManager.playerFaith, 
				GameManager.piromancyLevel, GameManager.necromancyLevel, GameManager.holyLevel, GameManager.lightningLevel,
				GameManager.piromancyDamage, GameManager.necromancyDamage, GameManager.holyDamage, GameManager.lightningDamage,
				GameManager.holyProtection, GameManager.health, GameManager.mana, GameManager.maxHealth, GameManager.maxMana,GameManager.playerLevel,
			    GameManager.continues);
		}	
		catch(SqliteException exception){ 
			Debug.Log("Sqlite error: " + exception); 
		}
		db.closeDatabase();
		gameController.setUpdateWhenLoading(false);
		gameAlreadySaved=true;
	}
		
	/// <summary>
	/// Starting stats for a new run: strength, dexterity and faith 10, defense 5, 100 health and
	/// mana, level 1, five continues, checkpoint 0 and no stored checkpoints.
	/// </summary>
	public void putDefaultValues(){
		GameManager.experience = 0;
		GameManager.physicPoints = 0;
		GameManager.magicPoints = 0;
		GameManager.playerStrength = 10;
		GameManager.playerDefense = 5;
		GameManager.playerDexterity = 10;
		GameManager.playerFaith = 10;
		GameManager.piromancyLevel = 0;
		GameManager.necromancyLevel = 0;
		GameManager.holyLevel = 0;
		GameManager.lightningLevel = 0;
		GameManager.piromancyDamage=0;
		GameManager.necromancyDamage=0;
		GameManager.holyDamage=0;
		GameManager.lightningDamage=0;
		GameManager.holyProtection=0;
		
		GameManager.health=100;
		GameManager.mana=100;
		GameManager.maxHealth=100;
		GameManager.maxMana=100;
		GameManager.playerLevel=1;
		GameManager.checkpointToLoad=0;
		GameManager.lastCheckpoint=null;
		GameManager.lastCameraCheckpoint=null;
		GameManager.continues=5;
	}
	
	/// <summary>
	/// Progress layout: this bundle fills 0 to 0.25, each of the four prefab bundles adds 0.125 up
	/// to 0.75, and the scene load fills the rest.
	/// </summary>
	IEnumerator loadAsset(){
		// Waits until Unity's cache is ready, which LoadFromCacheOrDownload relies on.
		while(!Caching.ready){
			yield return null;
		}
		// The editor reads the bundle with a plain WWW; builds go through the cache keyed on
		// PreLoad.gameVersion, so a cached bundle is reused until that version changes.
		if(Application.isEditor){
			using (var assetLevel = new WWW(assetToLoad)){
				while(!assetLevel.isDone){
					progressBar.Value=(assetLevel.progress)*0.25f;
					yield return null;
				}
				// A download error is only logged and loading still goes on to the scene; LoadAll
				// runs only when this level differs from the last one loaded.
				if(assetLevel.error!=null){
					Debug.Log(assetLevel.error);
				}else if(thisLevelWasLoaded!=levelToLoad){
					assetLevel.assetBundle.LoadAll();
					thisLevelWasLoaded=levelToLoad;
				}
				assetLevel.Dispose();
			}
		}else{
			using (var assetLevel = WWW.LoadFromCacheOrDownload(assetToLoad, PreLoad.gameVersion)){
				while(!assetLevel.isDone){
					progressBar.Value=(assetLevel.progress)*0.25f;
					yield return null;
				}
				if(assetLevel.error!=null){
					Debug.Log(assetLevel.error);
				}else if(thisLevelWasLoaded!=levelToLoad){
					assetLevel.assetBundle.LoadAll();
					thisLevelWasLoaded=levelToLoad; 
				}
				assetLevel.Dispose();
			}
		}
		progressBar.Value=0.25f;
		//load prefabs, and then continueLoading
		if(gameController.getPlayerAsset()==null && levelToLoad!=1){
			haveToLoadPrefabs=true;
		}else{
			haveToLoadPrefabs=false;
		}
		if(haveToLoadPrefabs){
			string path="";
			if(!Application.isEditor){
				path="file://"+Application.persistentDataPath+"/";
				// Each bundle is kept in a static WhenLevelLoads field; an error is logged and the
				// next bundle still starts.
				WhenLevelLoads.PlayerAsset=WWW.LoadFromCacheOrDownload(path+"Player.obb",PreLoad.gameVersion);
				while(!WhenLevelLoads.PlayerAsset.isDone){
					// Example: halfway through the Player bundle the bar shows 0.25 + 0.5 × 0.125
					// = 0.3125.
					progressBar.Value=0.25f+(WhenLevelLoads.PlayerAsset.progress)*0.125f;
					yield return null;
				}
				if(WhenLevelLoads.PlayerAsset.error!=null){
					Debug.Log(WhenLevelLoads.PlayerAsset.error);
				}	
				progressBar.Value=0.375f;
				WhenLevelLoads.CameraAsset=WWW.LoadFromCacheOrDownload(path+"Camera.obb",PreLoad.gameVersion);
				while(!WhenLevelLoads.CameraAsset.isDone){
					progressBar.Value=0.375f+(WhenLevelLoads.CameraAsset.progress)*0.125f;
					yield return null;
				}
				if(WhenLevelLoads.CameraAsset.error!=null){
					Debug.Log(WhenLevelLoads.CameraAsset.error);
				}
				progressBar.Value=0.5f;
				WhenLevelLoads.GUIAsset=WWW.LoadFromCacheOrDownload(path+"GUI.obb",PreLoad.gameVersion);
				while(!WhenLevelLoads.GUIAsset.isDone){
					progressBar.Value=0.5f+(WhenLevelLoads.GUIAsset.progress)*0.125f;
					yield return null;
				}
				if(WhenLevelLoads.GUIAsset.error!=null){
					Debug.Log(WhenLevelLoads.GUIAsset.error);
				}
				progressBar.Value=0.625f;
				WhenLevelLoads.ManagersAsset=WWW.LoadFromCacheOrDownload(path+"Managers.obb",PreLoad.gameVersion);
				while(!WhenLevelLoads.ManagersAsset.isDone){
					progressBar.Value=0.625f+(WhenLevelLoads.ManagersAsset.progress)*0.125f;
					yield return null;
				}
				if(WhenLevelLoads.ManagersAsset.error!=null){
					Debug.Log(WhenLevelLoads.ManagersAsset.error);
				}
				progressBar.Value=0.75f;
			}else{
				path="file://";
				WhenLevelLoads.PlayerAsset=new WWW(path+"Player.obb");
				while(!WhenLevelLoads.PlayerAsset.isDone){
					progressBar.Value=0.25f+(WhenLevelLoads.PlayerAsset.progress)*0.125f;
					yield return null;
				}
				if(WhenLevelLoads.PlayerAsset.error!=null){
					Debug.Log(WhenLevelLoads.PlayerAsset.error);
				}	
				progressBar.Value=0.375f;
				WhenLevelLoads.CameraAsset=new WWW(path+"Camera.obb");
				while(!WhenLevelLoads.CameraAsset.isDone){
					progressBar.Value=0.375f+(WhenLevelLoads.CameraAsset.progress)*0.125f;
					yield return null;
				}
				if(WhenLevelLoads.CameraAsset.error!=null){
					Debug.Log(WhenLevelLoads.CameraAsset.error);
				}
				progressBar.Value=0.5f;
				WhenLevelLoads.GUIAsset=new WWW(path+"GUI.obb");
				while(!WhenLevelLoads.GUIAsset.isDone){
					progressBar.Value=0.5f+(WhenLevelLoads.GUIAsset.progress)*0.125f;
					yield return null;
				}
				if(WhenLevelLoads.GUIAsset.error!=null){
					Debug.Log(WhenLevelLoads.GUIAsset.error);
				}
				progressBar.Value=0.625f;
				WhenLevelLoads.ManagersAsset=new WWW(path+"Managers.obb");
				while(!WhenLevelLoads.ManagersAsset.isDone){
					progressBar.Value=0.625f+(WhenLevelLoads.ManagersAsset.progress)*0.125f;
					yield return null;
				}
				if(WhenLevelLoads.ManagersAsset.error!=null){
					Debug.Log(WhenLevelLoads.ManagersAsset.error);
				}
				progressBar.Value=0.75f;
			}			
		}
		// Keeps a handle on the current music manager so OnDestroy can remove it when this loader
		// goes away.
		currentMusicManager=GameObject.Find("MusicManager");
		// Runs a full collection after the downloads and before the scene load begins.
		GC.Collect();
		continueLoading();
	}
	
	/// <summary>
	/// DestroyImmediate removes the music object within this call rather than at the end of the
	/// frame.
	/// </summary>
	void OnDestroy(){
		if(currentMusicManager!=null){
			DestroyImmediate(currentMusicManager);
			currentMusicManager=null;
		}
	}
	
	void Start(){
		gameAlreadySaved=false;
		// Integer Random.Range excludes the upper bound, so randomTip runs from 0 to totalTips -
		// 1.
		int randomTip=UnityEngine.Random.Range(0,totalTips);
		if(GameManager.Lang==GameManager.Languages.spanish){
			tip.Text=tipSpanish[randomTip];
		}else if(GameManager.Lang==GameManager.Languages.english){
			tip.Text=tipEnglish[randomTip];
		}else if(GameManager.Lang==GameManager.Languages.german){
			tip.Text=tipGerman[randomTip];
		}
		progressBar.Value=0;
		// gameAlreadySaved was just cleared, so the save check runs here; continueLoading checks
		// again and skips once saveGame has set the flag.
		if(!gameAlreadySaved)
			shouldSaveGame();
		levelToLoad=gameController.getLevelToLoad();
		// Levels 1 and 2 load directly; higher numbers first fetch a bundle named after the level,
		// so level 4 reads level4.obb.
		if(levelToLoad>2){
			if(Application.isEditor)
				assetToLoad="file://level"+levelToLoad+".obb";
			else
				assetToLoad="file://"+Application.persistentDataPath+"/level"+levelToLoad+".obb";
			StartCoroutine("loadAsset");
		}else{
			continueLoading();
		}
	}
	
	/// <summary>
	/// Acts only when the controller asks for an update. A finished game is recorded and its saves
	/// cleared, and a living player is saved. A dead player with continues left is refilled to full
	/// health and mana before saving, while one with no continues is not saved.
	/// </summary>
	private void shouldSaveGame(){
		if(gameController.haveToUpdateWhenLoad()){
			if(gameController.gameFinished){
				gameCompleted();
			}else if(GameManager.health>0){
				saveGame();
			}else if(GameManager.health<=0 && GameManager.continues>0){
				GameManager.health=GameManager.maxHealth;
				GameManager.mana=GameManager.maxMana;
				saveGame();
			}
		}
	}
	
	/// <summary>
	/// Called from Start for levels up to 2 or at the end of loadAsset, so levelToLoad and
	/// haveToLoadPrefabs are already set.
	/// </summary>
	void continueLoading(){
		if(!gameAlreadySaved)
			shouldSaveGame();
		// Going to the main menu drops the music manager, resets stats to their defaults and
		// destroys the game controller's object.
		if(levelToLoad==1){
			currentMusicManager=GameObject.Find("MusicManager");
			if(currentMusicManager!=null){
				Destroy(currentMusicManager);
			}
			putDefaultValues();
			Destroy (gameController.gameObject);
		}
		//if you have a player
		if(GameManager.playerTransform!=null){
			// With a player carried over from the last level, this object's listener is turned off
			// and the player's cameras disabled; with none, this listener is the one kept on.
			cameraAudioListener.enabled=false;
			//disable main camera when loading
			Camera mainCamera=GameObject.Find("Main Camera").GetComponent<Camera>();
			mainCamera.enabled=false;
			CameraCollisions cameraCollisions=GameObject.Find ("Main Camera").GetComponent<CameraCollisions>();
			cameraCollisions.enabled=false;
			
			GameObject cameraUIObject=GameObject.Find("UI Camera");
			if(cameraUIObject!=null){
				cameraUI=cameraUIObject.GetComponent<Camera>();
				cameraUI.enabled=false;
			}
		}else{
			cameraAudioListener.enabled=true;
		}
		// Set before loading so the portal and pause menu can read which level is current.
		WhenLevelLoads.levelLoaded=levelToLoad;
		string levelString=getLevelString(levelToLoad);
		asyncLoading = Application.LoadLevelAsync(levelString);
		// After prefab bundles the bar continues from 0.75, otherwise from 0.25.
		if(haveToLoadPrefabs){
			StartCoroutine("checkProgressWithPrefabs");
		}else{
			StartCoroutine("checkProgress");
		}
	}
	
	/// <summary>
	/// Maps a level number to a scene name; 2 and any unlisted number fall back to mainmenu.
	/// </summary>
	private string getLevelString(int value){
		string result="mainmenu";
		switch(value){
		case 1:
			result="mainmenu";
			break;
		case 3:
			result="dungeon";
			break;
		case 4:
			result="GothicCastle";
			break;
		case 5:
			result="Samples";
			break;
		case 6:
			result="new dungeon";
			break;
		case 7:
			result="UndergroundPassage";
			break;
		case 8:
			result="MoltenChasm";
			break;
		}
		return result;
	}
	
	/// <summary>
	/// Maps scene progress onto 0.25 to 1; for example, progress 0.5 shows 0.625.
	/// </summary>
	IEnumerator checkProgress(){
		while(!asyncLoading.isDone){
			progressBar.Value=0.25f+(asyncLoading.progress)*0.75f;
			yield return null;
		}
	}
	/// <summary>
	/// Maps scene progress onto the last quarter; progress 0.5 shows 0.875.
	/// </summary>
	IEnumerator checkProgressWithPrefabs(){
		while(!asyncLoading.isDone){
			progressBar.Value=0.75f+(asyncLoading.progress)*0.25f;
			yield return null;
		}
	}
}
