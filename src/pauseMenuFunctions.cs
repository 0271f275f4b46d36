/*
 * Handles the in-game pause, options and help panels: opening and closing them, toggling blood and
 * on-screen controls, setting rotation speed from a slider, and saving options.
 * GameManager.canOverlayWindow acts as a lock: showPauseMenu opens only while it is true and then
 * clears it, and the close, quit, reset and help-key handlers set it back. Start must run first to
 * attach the slider delegates and find the player script, death panel, intro script and help panel
 * manager by name.
 */
using UnityEngine;

public class pauseMenuFunctions : MonoBehaviour {
	
	public UIPanelManager myPanel;
	public GameObject panelToActivate;
	public AudioClip SFXClick;
	public AudioClip SFXSelect;
	public UISlider rotationSense;
	public UIButton checkBloodButton;
	public Texture2D checkTexture;
	public Texture2D uncheckTexture;
	private PlayerMain playerScript;
	private UIPanelManager deathPanelManager;
	public bool menuOpened;
	private UIPanelManager keysPanelManager;
	private IntroScript introScript;
	public UIButton checkControls;
	

	void openHelpTouch () {
		playClickSFX();
		myPanel.Dismiss();
		keysPanelManager.BringIn("Help Panel Keys");
	}
	
	void helpKeyTouch(){
		keysPanelManager.Dismiss();
		introScript.activateRest();
		GameManager.canOverlayWindow=true;
		menuOpened=false;
	}
	
	void parseRotationSlider( IUIObject obj ) {
		// Only while the menu is open
		if( obj != null && menuOpened ) {
			// Update the rotation speed
			float sensivity=rotationSense.Value*100+80;
			GameManager.rotateSpeed=sensivity;
		}
	}
	
	void switchControls(){
		playSFXSelect();
		if(GameManager.hideControls==true){
			checkControls.SetTexture(uncheckTexture);
			GameManager.hideControls=false;
		}
		else{
			checkControls.SetTexture(checkTexture);
			GameManager.hideControls=true;
		}
		// Passes the new flag to the player script so it takes effect at once.
		playerScript.hideControls(GameManager.hideControls);
	}
	
	void switchBlood(){
		playSFXSelect();
		if(GameManager.blood==true){
			checkBloodButton.SetTexture(uncheckTexture);
			GameManager.blood=false;
		}
		else{
			checkBloodButton.SetTexture(checkTexture);
			GameManager.blood=true;
		}
	}

	/// <summary>
	/// Plays the select sound on a tap, press or release of the slider, and on no other input
	/// event.
	/// </summary>
	void parseSlider ( ref POINTER_INFO ptr ){
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP || ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ||
			ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF)		
			playSFXSelect();
	}	
	
	private void Start () {
	//touch input
		rotationSense.AddInputDelegate( parseSlider );
		rotationSense.AddValueChangedDelegate(parseRotationSlider);
	//starting
		panelToActivate.active=true;
		playerScript=GameManager.playerTransform.GetComponent<PlayerMain>();
		deathPanelManager=GameObject.Find("Fade Camera Panel Manager").GetComponent<UIPanelManager>();
		introScript=GameObject.Find ("Intro Script").GetComponent<IntroScript>();
		keysPanelManager=GameObject.Find("Help Panel Keys Manager").GetComponent<UIPanelManager>();
	}

	/// <summary>
	/// Stores the current scene and checkpoint for saving and sets level 1 as the destination,
	/// which loadLevel treats as the main menu, then loads build index 2.
	/// </summary>
	void quitMainMenu () {
		GameManager.canOverlayWindow=true;
		playClickSFX();
		myPanel.Dismiss();	
		playerScript.gameController.setSceneToSave(WhenLevelLoads.levelLoaded);
		playerScript.gameController.setUpdateWhenLoading(true);
		playerScript.gameController.setCheckpointToSave(GameManager.checkpointToLoad);
		playerScript.gameController.setLevelToLoad(1);
		playerScript.gameController.setSavedGame(false);
		playerScript.gameController.setLoadFromMainMenu(false);
		playerScript.gameController.setDestroyObjects(true);
		Application.LoadLevel(2);
		}

	/// <summary>
	/// Dismisses the death panel and returns control to the player at the last checkpoint.
	/// </summary>
	void resetLevel(){
		GameManager.canOverlayWindow=true;
		playClickSFX();
		deathPanelManager.Dismiss();		
		playerScript.enabled=true;
		playerScript.Reset();
		playerScript.moveToLastCheckpoint();
		

		
	}	
	
	/// <summary>
	/// Persists the blood, sensitivity and hidden-controls settings; Flush writes them out before
	/// the panel closes.
	/// </summary>
	public void back () {
		PreviewLabs.PlayerPrefs.SetBool("BLOOD",GameManager.blood);
		PreviewLabs.PlayerPrefs.SetFloat("SENSIVITY",GameManager.rotateSpeed);
		PreviewLabs.PlayerPrefs.SetBool("HIDECONTROLS",GameManager.hideControls);

		PreviewLabs.PlayerPrefs.Flush();

		GameManager.canOverlayWindow=true;
		playClickSFX();
		myPanel.Dismiss();
		menuOpened=false;
	}
	
	/// <summary>
	/// Both sounds play at the player's position, so GameManager.playerTransform must be set.
	/// </summary>
	private void playClickSFX() {
		AudioSource.PlayClipAtPoint(SFXClick, GameManager.playerTransform.position, 0.1f);
	}
	
	private void playSFXSelect() {
		AudioSource.PlayClipAtPoint(SFXSelect, GameManager.playerTransform.position,0.4f);
	}	

	public void showPauseMenu () {
		if(GameManager.canOverlayWindow){
			menuOpened=true;
			GameManager.canOverlayWindow=false;
			playClickSFX();
			myPanel.BringIn("PauseInGame");
		}
	}	
	
	/// <summary>
	/// Sets the checkboxes and slider from the current settings before the options panel shows; a
	/// rotateSpeed of 130 puts the slider at 0.5.
	/// </summary>
	void showOptions () {
		if(GameManager.blood){
			checkBloodButton.SetTexture(checkTexture);
		}else{
			checkBloodButton.SetTexture(uncheckTexture);
		}
		if(GameManager.hideControls){
			checkControls.SetTexture(checkTexture);
		}else{
			checkControls.SetTexture(uncheckTexture);
		}
		rotationSense.Value=(GameManager.rotateSpeed-80)/100;
		playClickSFX();
		myPanel.Dismiss();
		myPanel.BringIn("OptionsPanel");
	}

}
