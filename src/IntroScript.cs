/*
 * Plays the story intro on the first level by freezing the player and main camera and showing one
 * text per entry in the current language. Each text advances after delayToNextPanel seconds or on
 * every second tap. After the last one it restores control, changes music, dismisses the intro and
 * brings in the help-keys panel. A saved game past the opening skips straight to play, and
 * activateRest, effective once after the intro has played, shows the door hint, level name and
 * first dialog.
 */
using UnityEngine;
using System.Collections;

public class IntroScript : MonoBehaviour {
	
	public UIPanelManager panelManager;
	public SpriteText spriteText;
	public UIButton background;
	public  GameObject objectIntro;
	public MusicController musicControllerScript;
	public  Camera overlayCamera;
	public  Camera mainCamera;
	public GameObject UICamera;
	public  PlayerMain playerScript;
	
	private int totalText;
	private int currentPosition ;
	public float delayToNextPanel = 30;
	private int touches = 1;
	
	
	public string[] spanishText;
	public string[] englishText;
	public string[] germanText;
	
	private bool imOnFirstLevel =true;
	
	private Color transparentColor = new Color(1,1,1,0);
	private Color fullColor = new Color(1,1,1,1);
	
	private bool startingGame;
	private GameObject gameControllerObj;
	private WhenLevelLoads gameController;
	
	private BreakDoor breakDoorScript;
	
	private bool restActivated = true;
	
	private TalkingScript talkingScript;
	private LevelNameText levelNameTextScript;
	
	private UIPanelManager panelManagerHelpKeys;
	
	void Awake() {
		
		// totalText is the last valid index, taken from spanishText, so the English and German
		// arrays need at least as many entries.
		totalText = spanishText.Length;
		totalText--;
		gameControllerObj = GameObject.FindGameObjectWithTag("GameController");
		if(gameControllerObj != null){
			gameController = gameControllerObj.GetComponent<WhenLevelLoads>();
		}
		
		
	}
	
	void Start() {
	
		musicControllerScript = GameObject.Find("Music Manager").GetComponent<MusicController>();
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		// The cameras come with the Camera prefab, which this GUI prefab cannot reference.
		mainCamera = playerScript.getMainCameraObj();
		overlayCamera = GameObject.Find("Overlay Camera").GetComponent<Camera>();
		UICamera = GameObject.Find("UI Camera");
		
		talkingScript = GameObject.Find("Talking Script").GetComponent<TalkingScript>();
		levelNameTextScript = GameObject.Find("Level Name Text").GetComponent<LevelNameText>();
	
		panelManagerHelpKeys = GameObject.Find("Help Panel Keys Manager").GetComponent<UIPanelManager>();
		
		// The saved-game flag is cleared here so it affects only this first start.
		if(gameController !=null && gameController.getSavedGame()){
			gameController.setSavedGame(false);
			// if player got to the tower, he/she has seen the intro
			if( GameManager.checkpointToLoad >0 || gameController.getLevelToLoad() >3 ){
				startGameNow();
			}else{
				showIntro();
			}
		}else{
			// imOnFirstLevel defaults to true and is cleared by OnLevelWasLoaded for any level
			// other than 3.
			if(imOnFirstLevel){
				showIntro();
			}
		}
		
	}
	
	public void showIntro(){
		GameManager.canOverlayWindow = false;
		musicControllerScript.playMusic(10);
		GameObject doorBroken = GameObject.Find("Door Broken");
		
		if(doorBroken != null){
			breakDoorScript = doorBroken.GetComponent<BreakDoor>();
		}
		
		playerScript.enabled = false;
		mainCamera.enabled = false;
		panelManager.BringInImmediate("Panel Intro");
		
		// Coroutines are started by name so nextPanel can cancel the pending timer with
		// StopCoroutine.
		StartCoroutine("delayDeactivateUICamera");
		StartCoroutine("delayNextPanel");
		showText();
	}

	IEnumerator dissmisOverlayCamera(){
		yield return new WaitForSeconds(.5f);
		overlayCamera.enabled = false;
	}
	
	void showText(){
		if(spriteText != null){
			// Fades alpha from 0 to 1 over half a second; a language outside the three leaves the
			// previous text in place.
			FadeTextAlpha.Do(spriteText,EZAnimation.ANIM_MODE.FromTo,transparentColor,fullColor,EZAnimation.sinusInOut,.5f,0,null,null);
			if(GameManager.Lang == GameManager.Languages.spanish){
				spriteText.Text = spanishText[currentPosition];	
			}else if(GameManager.Lang == GameManager.Languages.english){
				spriteText.Text = englishText[currentPosition];	
			}else if(GameManager.Lang == GameManager.Languages.german){
				spriteText.Text = germanText[currentPosition];	
				
			}
		}
	}
	
	
	
	IEnumerator delayDeactivateUICamera(){
		yield return new WaitForSeconds(.5f);
		UICamera.active = false;
		BoxCollider backgroundCollider = background.GetComponent<BoxCollider>();
		Destroy(backgroundCollider);
	}
	
	IEnumerator delayNextPanel(){
		yield return new WaitForSeconds(delayToNextPanel);
		nextPanel();
	}
	
	
	/// <summary>
	/// startingGame makes repeated calls, from the timer and from taps, run the handover only once.
	/// </summary>
	void startGame(){
		if(!startingGame){
			startingGame = true;
			playerScript.enabled = true;
			mainCamera.enabled = true;
			UICamera.active = true;
			
			// if player is in the tower, do this line
			if(WhenLevelLoads.levelLoaded == 3){
				musicControllerScript.playMusic(7);	
			}else{
				musicControllerScript.playMusic(9);
			}
			StartCoroutine("delayStartGame");
		}
	}
	
	private void startGameNow(){
		objectIntro.active = false;
		Destroy(objectIntro);
		overlayCamera.enabled = false;
		GameManager.canOverlayWindow = true;
		
		playerScript.enabled = true;
		mainCamera.enabled = true;
		UICamera.active = true;
		musicControllerScript.playBackgroundMusic();
		
		if(levelNameTextScript != null){
			levelNameTextScript.startToShowLevelText();
		}
		
		enabled=false;
	}
	
	IEnumerator delayStartGame(){
		yield return new WaitForSeconds(.5f);
		panelManager.Dismiss();
		StartCoroutine("dissmisOverlayCamera");
		GameManager.canOverlayWindow = true;
		
		// Clearing restActivated, which starts true, is what lets activateRest run its single
		// time.
		restActivated = false;
		
		StartCoroutine("delayShowKeys");
		
		// Disabling the component stops Update but not running coroutines, so the overlay-camera
		// and help-keys coroutines still finish.
		enabled=false;
	}

	
	IEnumerator delayShowKeys (){
		yield return new WaitForSeconds(.5f);
		panelManagerHelpKeys.BringIn("Help Panel Keys");
	}
	
	public void activateRest(){
		if(!restActivated){
			restActivated = true;
			if(breakDoorScript != null && GameManager.difficulty == GameManager.gameDifficulty.normal){
				breakDoorScript.showDoorHint();
			}
		
			if(levelNameTextScript != null){
				levelNameTextScript.startToShowLevelText();
			}
			StartCoroutine("showTalkingDialog");
		}
	}
	
	IEnumerator showTalkingDialog(){
		yield return new WaitForSeconds(1);
		talkingScript.showPanel(0);
		
	}
	
	void nextPanel(){
		StopCoroutine("delayNextPanel");
		// Both branches start the game on the last entry; otherwise the timer restarts and the tap
		// count resets. With three texts totalText is 2, so positions 0 and 1 advance and position
		// 2 starts the game.
		if(touches ==2 && currentPosition == totalText){
			startGame();
		}else{
			if(currentPosition == totalText){
				startGame();
			}else{
				StartCoroutine("delayNextPanel");
				touches = 1;
				currentPosition++;
				showText();
			}
		}
		
		
	}
	
	void Update () {
		if(Input.touchCount >0){
			TouchPhase currentTouch = Input.GetTouch(0).phase;
			if(currentTouch == TouchPhase.Began){
				closeIntro();
			}
		}
	}
	
	void closeIntro(){
		// touches starts at 1, so the first tap only raises it to 2 and the second advances the
		// panel.
		if(touches == 2 ){
			nextPanel();
		}else{
			touches++;
		}
		
	}
	
	void OnLevelWasLoaded (int level) {
		// A level of -1 is replaced with WhenLevelLoads.levelLoaded; only level 3 keeps the intro,
		// other levels hide its panel and disable this component.
		if(level == -1){
			level = WhenLevelLoads.levelLoaded;
		}
		if(level == 3){
			imOnFirstLevel = true;
		}else{
			imOnFirstLevel = false;
			panelManager.DismissImmediate();
			enabled = false;
		}
	}
	
	
}
