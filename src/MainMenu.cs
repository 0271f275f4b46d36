/*
 * Runs the main menu. At Start it translates the buttons, labels and credits for the GameManager
 * language, hides Continue when the WhenLevelLoads controller reports no saved game, reads
 * unlocked difficulties from SQLite, and brings in the "Main Menu" panel after 0.2 s. The
 * difficulty screen and the credits are reached by coroutines that rotate the camera 2 degrees per
 * frame toward the shared rotateTo angle. Starting a new game clears the saves table, inserts a
 * fresh row with the chosen difficulty and sets the controller's load flags. Both new and
 * continued games then load scene 2. Twenty touches on the credits screen play a one-time scripted
 * animation.
 */
using UnityEngine;
using System.Collections;
using Mono.Data.Sqlite;
using System.Data;

public class MainMenu : MonoBehaviour {

	// Camera Control
	public Camera mainCamera;
	/// <summary>
	/// The Transform of mainCamera, taken in Awake. The camera coroutines read and write its Euler
	/// angles.
	/// </summary>
	private Transform mainCameraObj;
	
	// Panel Control
	public UIPanelManager panelManager;
	
	// Difficulty text and select buttons, to color
	public UIButton difNormal;
	public UIButton difHard;
	public UIButton difHardcore;
	public UIButton difHeroic;
	
	public SpriteText difDescription;

	public SpriteText difNormalText;	
	public SpriteText difHardText;
	public SpriteText difHardcoreText;
	public SpriteText difHeroicText;
	
	// Continue button
	public UIButton bContinue;	

	// Reference the game's WhenLevelLoads.cs script to communicate before and after playing
	public GameObject gameControllerObj;
	
	// SFX
	public AudioSource clickSFX;
	public AudioSource errorSFX;
	
	// Translation
	public UIButton[] buttonEnglish;
	/// <summary>
	/// These are parallel to buttonEnglish. When Spanish or German is active, Start indexes them up
	/// to buttonEnglish.Length, so each must be at least that long.
	/// </summary>
	public string[] buttonSpanish;
	public string[] buttonGerman;
	private int totalButtons;
	
	public SpriteText[] labelEnglish;
	/// <summary>
	/// These are parallel to labelEnglish in the same way the button arrays are parallel to
	/// buttonEnglish.
	/// </summary>
	public string[] labelSpanish;
	public string[] labelGerman;
	private int totalLabels;

	// Private variables	
	private WhenLevelLoads gameController;
	/// <summary>
	/// The target angle in degrees shared by all three camera coroutines. Callers set it just
	/// before starting one.
	/// </summary>
	private float rotateTo = 0.0f;
	
	// Locked difficulties
	private bool diffHard = false;
	private bool diffHardcore = false;
	private bool diffHeroic = false;
	
	/// <summary>
	/// Runs from 1 for Normal to 4 for Heroic. The description arrays are indexed with
	/// currentDifficulty minus 1, and startNewGame writes the value into the new save row.
	/// </summary>
	private int currentDifficulty = 1;
		
	// Spanish
	public string[] difDescSpa;
	// English	
	public string[] difDescEng;	
	// German
	public string[] difDescGer;	
	
	// Color of selected difficult
	private Color selectedColor = new Color(225/255.0f,200/255.0f,70/255.0f,1.0f); // Light Yellow
	
	// Credits
	public SpriteText creditsText;
	// Spanish
	public string creditsSpa;	
	// English
	public string creditsEng;	
	// German
	public string creditsGer;	
	
	public CreditsRoll creditsScript;
	
	private bool imOnCredits = false;
	
	// Easter Egg, touch 20 times on credits
	public Transform easterEggTransform;
	public GameObject easterEggDagger;
	private string menuToBring;
	public GameObject easterSkeleton;
	public GameObject easterWizard;
	/// <summary>
	/// Counts touch-began events while on credits. It is reset on entering and on leaving credits,
	/// so the twenty touches must all happen in one visit.
	/// </summary>
	private int easterTouch;
	private bool easterEggDone = false;
	
	public SpriteText congratsText;
	
	void errorSelect(){
		errorSFX.Play();
	}
	
	void showHelp(){
		Application.OpenURL("http://www.game-help.example/help.php");
	}
	
	/// <summary>
	/// Repaints all four labels from scratch: Normal white, each other one white if unlocked or
	/// gray if locked. The selected one is then painted selectedColor. A value outside 1 to 4
	/// leaves only the base colors.
	/// </summary>
	void colorsDifficulty(int selected){
		
		difNormalText.SetColor(Color.white);
		
		if (diffHard){difHardText.SetColor(Color.white);}
		else {difHardText.SetColor(Color.gray);}
		
		if (diffHardcore){difHardcoreText.SetColor(Color.white);}
		else {difHardcoreText.SetColor(Color.gray);}
		
		if (diffHeroic){difHeroicText.SetColor(Color.white);}
		else {difHeroicText.SetColor(Color.gray);}
		
		switch (selected){
			case (1):{difNormalText.SetColor(selectedColor);}break;
			case (2):{difHardText.SetColor(selectedColor);}break;
			case (3):{difHardcoreText.SetColor(selectedColor);}break;
			case (4):{difHeroicText.SetColor(selectedColor);}break;
		}
	}

	/// <summary>
	/// Every difficulty handler follows the same steps: click sound, set currentDifficulty, clear
	/// the description, fill it from the current language's array, recolor. With a language outside
	/// the three, the description stays null.
	/// </summary>
	void difficultyNormal(){
		clickSFX.Play();
		currentDifficulty = 1;
		
		// Put description		
		difDescription.Text = null;
		
		if (GameManager.Lang == GameManager.Languages.spanish) {
			difDescription.Text = difDescSpa[0];
		} else if (GameManager.Lang == GameManager.Languages.english) {
			difDescription.Text = difDescEng[0];
		} else if (GameManager.Lang == GameManager.Languages.german) {
			difDescription.Text = difDescGer[0];
		}
		
		colorsDifficulty(currentDifficulty);
	}
	
	void difficultyHard(){
		clickSFX.Play();
		currentDifficulty = 2;
		
		// Put description		
		difDescription.Text = null;
		
		if (GameManager.Lang == GameManager.Languages.spanish) {
			difDescription.Text = difDescSpa[1];
		} else if (GameManager.Lang == GameManager.Languages.english) {
			difDescription.Text = difDescEng[1];
		} else if (GameManager.Lang == GameManager.Languages.german) {
			difDescription.Text = difDescGer[1];
		}
		
		colorsDifficulty(currentDifficulty);
	}
	
	void difficultyHardcore(){
		clickSFX.Play();
		currentDifficulty = 3;
		
		// Put description		
		difDescription.Text = null;
		
		if (GameManager.Lang == GameManager.Languages.spanish) {
			difDescription.Text = difDescSpa[2];
		} else if (GameManager.Lang == GameManager.Languages.english) {
			difDescription.Text = difDescEng[2];
		} else if (GameManager.Lang == GameManager.Languages.german) {
			difDescription.Text = difDescGer[2];
		}
		
		colorsDifficulty(currentDifficulty);
	}
	
	void difficultyHeroic(){
		clickSFX.Play();
		currentDifficulty = 4;
		
		// Put description		
		difDescription.Text = null;

		if (GameManager.Lang == GameManager.Languages.spanish) {
			difDescription.Text = difDescSpa[3];
		} else if (GameManager.Lang == GameManager.Languages.english) {
			difDescription.Text = difDescEng[3];
		} else if (GameManager.Lang == GameManager.Languages.german) {
			difDescription.Text = difDescGer[3];
		}
		
		colorsDifficulty(currentDifficulty);
	}
	
	/// <summary>
	/// Each row's first column unlocks one level: 1 unlocks Hard, 2 unlocks Hardcore, 3 unlocks
	/// Heroic. Other values are ignored.
	/// </summary>
	public void unlockDifficulty(){
	
		dbAccess db = new dbAccess ();
		db.openDatabase();
		try{
			IDataReader reader = db.selectAllFrom(db.tableDiffName);			
			while (reader.Read()) {
				// The cast unboxes, so the column has to come back as a 32-bit int.
				int value = (int)reader.GetValue(0);
				
				switch (value){
					case (1):{
						diffHard = true;
					}break;
					case (2):{
						diffHardcore = true;
					}break;
					case (3):{
						diffHeroic = true;
					}break;
				}
			}	
		}catch (SqliteException){	
			// On a SqliteException the difficulty table is created, and only what was read before
			// the error stays unlocked.
			db.createTable(db.tableDiffName,db.tableDiffFields,db.tableDiffTypes);
		}
		db.closeDatabase();
		
		if (diffHard){
			difHardText.SetColor(Color.white);
			// Locked buttons keep the methodToInvoke they already have. Only an unlocked
			// difficulty is wired to its handler here.
			difHard.methodToInvoke = "difficultyHard";
		}
		if (diffHardcore){
			difHardcoreText.SetColor(Color.white);
			difHardcore.methodToInvoke = "difficultyHardcore";
		}
		if (diffHeroic){
			difHeroicText.SetColor(Color.white);
			difHeroic.methodToInvoke = "difficultyHeroic";
		}
	
	}
	
	/// <summary>
	/// Awake runs before Start, so the cached lengths and the controller are ready when Start
	/// translates and queries the controller.
	/// </summary>
	void Awake(){
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.targetFrameRate = 60;
		gameController = gameControllerObj.GetComponent<WhenLevelLoads>();
		mainCameraObj = mainCamera.GetComponent<Transform>();
		totalButtons = buttonEnglish.Length;
		totalLabels = labelEnglish.Length;
		
		// EasterEgg :)
		easterWizard.animation["kiss"].layer = 1; // Anim will play above the rest
	}

	// Coroutines	

	IEnumerator startEaster(){
	
		// The whole sequence takes 11.5 s. At 0.5 s the scene moves in, at 4.5 s the kiss plays,
		// at 7.5 s the dagger hides and the dance starts, and at 11.5 s the wizard goes away and
		// the congratulations show.
		yield return new WaitForSeconds(0.5f);
		
		easterEggTransform.localPosition = new Vector3(0,-2,-21);
		
		yield return new WaitForSeconds(4.0f);
		
		easterWizard.animation.CrossFade("kiss");
		
		yield return new WaitForSeconds(3.0f);
		
		easterWizard.animation.CrossFade("idle1");
		easterEggDagger.renderer.enabled = false;

		easterSkeleton.animation.CrossFade("dance");
		
		yield return new WaitForSeconds(4.0f);
		
		easterWizard.SetActiveRecursively(false);
		
		congratsText.Hide(false);
	}
	
	IEnumerator loadLevelDelay(){
		
		gameController.setLoadFromMainMenu(true);
		gameController.setDestroyObjects(false);
		
		// The half-second wait lets the "Fade" panel that loadLevel brought in show before the
		// scene changes.
		yield return new WaitForSeconds (0.5f);	
		
		Application.LoadLevel(2);	
	}
	
	/// <summary>
	/// Counts yaw up from its current value. From 0 to 90 it sets 0, 2, up to 90, which is 46
	/// frames or about 0.77 s at the 60 fps target, before bringing in menuToBring. If the yaw
	/// already exceeds rotateTo, nothing moves and no panel is brought in.
	/// </summary>
	IEnumerator rotateCamera(){
		float cameraY = mainCameraObj.rotation.eulerAngles.y;
		
		if(cameraY <= rotateTo){ // Counter-Clockwise
			while(cameraY <= rotateTo){
				mainCameraObj.eulerAngles = new Vector3(0, cameraY, 0);
				cameraY = cameraY + 2.0f;
				yield return null; //return to here
			}
		
		panelManager.BringIn(menuToBring);
		}	
	}
	
	// On Credits Camera Rotations
	IEnumerator rotateCameraVertical(){
		// Works like rotateCamera but on pitch, and brings in no panel.
		float cameraX = mainCameraObj.rotation.eulerAngles.x;
		
		if(cameraX <= rotateTo){ // Counter-Clockwise
			while(cameraX <= rotateTo){
				mainCameraObj.eulerAngles = new Vector3(cameraX, 0, 0);
				cameraX = cameraX + 2.0f;
				yield return null; //return to here
			}
		}		
	}
	
	/// <summary>
	/// Steps pitch down by 2 per frame while it is still at or above rotateTo. From 90 to 0 that
	/// sets 90, 88, down to 0, then resets the credits roll.
	/// </summary>
	IEnumerator restoreCamera(){
		float cameraX = mainCameraObj.rotation.eulerAngles.x;
		
		if(cameraX >= rotateTo){ // Clockwise
			while(cameraX >= rotateTo){
				mainCameraObj.eulerAngles = new Vector3(cameraX, 0, 0);
				cameraX = cameraX - 2.0f;
				yield return null; //return to here
			}
			creditsScript.reset();
		}	
	}
	
	// Functions

	// Start
	void Start () {
		// Set Credits Text
		creditsText.Text = string.Empty;
		
		// Translate
		if (GameManager.Lang == GameManager.Languages.spanish) {
			// Credits
			creditsText.Text = creditsSpa;
			
			// Buttons
			if (totalButtons > 0) {
				// Each text is emptied before it is set. The English branch below leaves buttons
				// and labels with the text they already have.
				for (int i=0;i<totalButtons;i++) {
					buttonEnglish[i].Text = string.Empty;
					buttonEnglish[i].Text = buttonSpanish[i];
				}		
			}
			
			// Labels
			if (totalLabels > 0) {
				for (int i=0;i<totalLabels;i++) {
					labelEnglish[i].Text = string.Empty;
					labelEnglish[i].Text = labelSpanish[i];
				}		
			}
		} else if (GameManager.Lang == GameManager.Languages.english) {
			// Credits
			creditsText.Text = creditsEng;
		} else if (GameManager.Lang == GameManager.Languages.german) {
			// Credits
			creditsText.Text = creditsGer;
			
			// Buttons
			if (totalButtons > 0) {
				for (int i=0;i<totalButtons;i++) {
					buttonEnglish[i].Text = string.Empty;
					buttonEnglish[i].Text = buttonGerman[i];
				}		
			}
			
			// Labels
			if (totalLabels > 0) {
				for (int i=0;i<totalLabels;i++) {
					labelEnglish[i].Text = string.Empty;
					labelEnglish[i].Text = labelGerman[i];
				}		
			}
		}
		
		// Check if saved game exists
		if (!gameController.getSavedGame()) {
			// Checks the same controller flag that continueGame later sets to true.
			bContinue.Hide(true);
		}
		
		// Begin screen fade
		Invoke("Begin",0.2f);
		
		// Runs right away. Begin follows 0.2 s later through the Invoke above.
		unlockDifficulty();
	}
	
	// Begin
	public void Begin(){
		panelManager.BringIn("Main Menu");
	}
	
	// Load Level after a fade
	public void loadLevel(){		
		panelManager.BringIn("Fade"); // Fade screen between levels
		// The flags for difficulty and saved game must already be set on the controller, as
		// startNewGame does before calling this.
		StartCoroutine(loadLevelDelay()); // No need to adjust the difficulty/saved game with this method
	}
	
	// Load Level in this difficulty
	public void loadLevelNow(){
		// Same flags and scene as loadLevelDelay, but with no fade and no wait.
		gameController.setLoadFromMainMenu(true);
		gameController.setDestroyObjects(false);
		
		Application.LoadLevel(2);	
	}
	
	// Select Difficulty
	public void chooseDifficulty(){
		// menuToBring has to be set before the coroutine, which reads it only after the rotation
		// finishes.
		rotateTo = 90.0f;
		menuToBring = "Difficulty";
		StartCoroutine("rotateCamera");
		
	}

	// Credits
	public void showCredits(){
		rotateTo = 90.0f;
		StartCoroutine("rotateCameraVertical");
		// Touch counting starts from zero on each visit to credits.
		creditsScript.activate();
		easterTouch = 0;
		imOnCredits = true;
	}
	
	// From Credits or Help
	public void backFromCredits(){
		easterTouch = 0;
		imOnCredits = false;
		rotateTo = 0.0f;
		// Sets rotateTo to 0 so restoreCamera tilts back down to level.
		StartCoroutine("restoreCamera");
		creditsScript.deactivate();
	}
	
	// New Game
	public void startNewGame(){
		dbAccess db = new dbAccess ();
		db.openDatabase();
		try{
			// Removes every existing save first, so the table holds only the row inserted below.
			db.deleteAllRows(db.tableSavesName);

			// ID,Faction,MapCode,Difficulty,Date
			// EXP,EXP_MAX,LVL,MANA,MANA_MAX,HEALTH_MAX,PHYS_ATK,MAG_ATK,ARMOR
			// Light,LightRNG,Fire,FireRNG,Water,WaterRNG,Dark,DarkRNG
			// LAST_HEALTH,LAST_MANA,VALUE1, VALUE2, VALUE3
			string[] values = {"null","3",
				"0",
				this.currentDifficulty.ToString(),db.getDateTime(),
				"0","0","0",
				"15", "6", "10",
				"5", "0", "0", "0",
				"0", "0", "0", "0",
				"0", "0",
				"100", "100", "100", "100","1","5"}; 
			
			db.insertRow(db.tableSavesName,db.tableSavesFields,values);
		}catch (SqliteException e){	
			// A database error is only logged. The controller setup and level load still run.
			Debug.Log(e.ToString());
		}
		db.closeDatabase();
		
		gameController.setUpdateWhenLoading(false);
		gameController.setSavedGame(false);
		// The level is handed to the controller rather than loaded directly, and loadLevel itself
		// always loads scene 2.
		gameController.setLevelToLoad(3); 
		gameController.setDifficultyToLoad(currentDifficulty);	

		this.loadLevel(); // All set, load the game. :)
	}

	// Continue game from last spot
	public void continueGame(){
		gameController.setUpdateWhenLoading(false);
		gameController.setSavedGame(true);
		gameController.setLoadFromMainMenu(true);

		// Skips the fade and the database, relying on the save row that already exists.
		loadLevelNow();
	}

	// Quit
	public void quitGame(){
		Application.Quit();
	}
	
	// EasterEgg
	void playEasterEgg(){	
		easterWizard.animation.CrossFade("combatMode1");
		easterSkeleton.animation.CrossFade("waitingforbattle");
		
		easterWizard.SetActiveRecursively(true);
		easterSkeleton.SetActiveRecursively(true);
		// Started by name. Nothing stops it by name, so it always runs to the end.
		StartCoroutine("startEaster");
	}
	
	void Update(){
		if (Input.GetKeyDown(KeyCode.Escape)){
			// Escape works as back while on credits and as quit everywhere else.
			if (imOnCredits) {
				backFromCredits();
			} else {
				quitGame();	
			}
		}
		
		if (imOnCredits && !easterEggDone){
			if (Input.touchCount > 0) {
				if (Input.GetTouch(0).phase == TouchPhase.Began) {
					easterTouch ++;
					// easterEggDone locks this in, so the sequence plays once per menu session.
					if (easterTouch >= 20) {
						easterEggDone = true;
						playEasterEgg();
					}
				}
			}
		}
	}
}
