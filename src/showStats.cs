/*
 * Drives the character stats screen. It shows the spendable physical and magic points, lets taps
 * on the plus buttons raise an attribute or a magic school, and opens a help or legend panel for
 * each stat button. Button input arrives through the input delegates registered in Start, which
 * route to select or determine methods. Those methods update GameManager's static counters and the
 * on-screen texts. showPanel and hidePanel open and close the panel, and toggle the cameras, the
 * pause state and GameManager.canOverlayWindow through half-second coroutines. Translation and
 * small-screen rescaling happen once, in applyDirtyHack.
 */
using UnityEngine;
using System.Collections;

public class showStats : MonoBehaviour {

	/// <summary>
	/// True from showPanel until hidePanel. closeHelpPanel only unpauses the game and re-allows
	/// overlay windows while this is false.
	/// </summary>
	private bool openedDialog = false;

	public UIProgressBar	experienceProgressbar;
	public UIPanelManager	mPanel;
	public UIPanelManager	blackBackgroundPanel;
	public UIPanelManager	helpPanel;
	public SpriteText		helpTitle;
	public SpriteText		helpDescription;
	public UIButton			helpIcon;
	public SpriteText		helpIconText;

	/// <summary>
	/// Indexed by stat button index. determineHelpButton reads them only for buttons 0 to 3, so
	/// each language array needs at least four entries.
	/// </summary>
	public string[] helpTitleEng;
	public string[] helpTitleSpa;
	public string[] helpTitleGer;

	public string[] helpDescriptionEng;
	public string[] helpDescriptionSpa;
	public string[] helpDescriptionGer;

	public AudioClip		SFXClick;
	public AudioClip 		SFXAttributeUp;

	public UIButton[] statButton;
	private int totalButtons;

	public Material normalButton;
	public Material normalButtonPressed;

	private GameObject			mainCameraObj;
	private Camera				mainCamera;
	private GameObject			UICamera;
    private Camera				overlayCamera;

	public EZScreenPlacement[] reposition;
	private int totalReposition;

	public SpriteText physicPoints;
	public SpriteText magicPoints;

	private UIButton clickedButton;
	private UIButton levelUpButton;

	/// <summary>
	/// Set by applyDirtyHack itself, so translation and rescaling run at most once, whether the
	/// startup coroutine or showPanel gets there first.
	/// </summary>
	private bool dirtyHack;

	public UIButton[] physicPointsButtons;
	private int totalPhysicPointsButtons;
	public SpriteText[] physicPointsValue;

	public UIButton[] magicPointsButtons;
	private int totalMagicPointsButtons;
	public SpriteText[] magicPointsValue;

	private PlayerMain playerScript;

	/// <summary>
	/// Reference layout size set in Start (1280x768). applyDirtyHack scales positions and sizes
	/// against it.
	/// </summary>
	private int originalWidth;
	private int originalHeight;
	private int screenWidth;
	private int screenHeight;
	
	public Transform[] toScale;
	
	public EZScreenPlacement[] justMove;
	private int totalJustMove;

	private int totalToScale;
	
	public UIButton[] 	buttonsTranslate;
	public string[]		buttonsTranslation;
	public string[]		buttonsTranslationGer;
	private int			totalButtonsTranslate;

	public SpriteText[]	spriteTranslate;
	public string[]		spriteTranslation;
	public string[]		spriteTranslationGer;
	private int			totalSpriteTranslate;

	private SpellManager	spellManagerScript;

	/// <summary>
	/// determineMagicButton reads English from slots 0, 2, 4 and 6, Spanish from 1, 3, 5 and 7, and
	/// German from 8 to 11, so twelve entries are needed.
	/// </summary>
	public Texture[]	legendTexture;
	public Material		legendMaterial;
	public UIButton		arrowIcon;
	
	/// <summary>
	/// Slot 0 is the upgrade dialog title. Slots 1 to 4 are the per-school descriptions, which
	/// showUpgradeMagicDialog follows with the school's damage value.
	/// </summary>
	public string[] textEng;
	public string[] textSpa;
	public string[] textGer;

	/// <summary>
	/// Calls doTouch on whichever door scripts GameManager holds and clears each reference, so a
	/// registered door is touched once. It then hides the player's use button.
	/// </summary>
	private void touchUseButton() {
		if (GameManager.scriptOpenDoor != null) {
			GameManager.scriptOpenDoor.doTouch();
			GameManager.scriptOpenDoor = null;
		}
		if (GameManager.scriptOpenSingleDoor != null) {
			GameManager.scriptOpenSingleDoor.doTouch();
			GameManager.scriptOpenSingleDoor = null;
		}
		playerScript.showUseButton(false);
	}

	/// <summary>
	/// The loops in this class use these cached counts rather than reading Length again.
	/// </summary>
	private void Awake() {
		totalButtons = statButton.Length;
		totalReposition = reposition.Length;
		totalPhysicPointsButtons = physicPointsButtons.Length;
		totalMagicPointsButtons = magicPointsButtons.Length;
		totalButtonsTranslate = buttonsTranslate.Length;
		totalSpriteTranslate = spriteTranslate.Length;
	}

	private void Start() {
		// Scene objects are found by exact name, so a renamed object leaves a null here and a null
		// reference later.
		mainCameraObj = GameObject.Find("Main Camera");
		UICamera = GameObject.Find("UI Camera");
		overlayCamera = GameObject.Find("Overlay Camera").GetComponent<Camera>();
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		spellManagerScript = GameObject.Find("Spell Manager").GetComponent<SpellManager>();

		// The first four stat buttons open text help and the rest open the magic legend, so
		// statButton must hold at least four buttons.
		for (int i = 0; i < 4; i++) {
			statButton[i].AddInputDelegate(parseInput);
		}
		for (int i = 4; i < totalButtons; i++) {
			statButton[i].AddInputDelegate(parseInputMagic);
		}

		// buttons on stat increase
		for (int i = 0; i < totalPhysicPointsButtons; i++) {
			physicPointsButtons[i].AddInputDelegate(parseInputPhysicsButtons);
		}
		// buttons on magic increase
		for (int i = 0; i < totalMagicPointsButtons; i++) {
			magicPointsButtons[i].AddInputDelegate(parseInputMagicButtons);
		}

		// Screen size is sampled only once here, so a later resolution change does not affect the
		// rescale.
		originalWidth = 1280;
		originalHeight = 768;
		screenWidth = Screen.width;
		screenHeight = Screen.height;

		totalJustMove = justMove.Length;
		totalToScale = toScale.Length;
		StartCoroutine(anotherHack());
	}
	
	/// <summary>
	/// Two seconds after Start, fills in the counters and plus buttons, and applies the one-time
	/// translation and rescale unless showPanel already did.
	/// </summary>
	private IEnumerator anotherHack() {
		yield return new WaitForSeconds(2.0f);
		loadSkillPoints();
		// check for dirty hack
		if (!dirtyHack) {
			applyDirtyHack();
		}
	}

	/// <summary>
	/// The flag goes straight to Hide, so true hides every physical plus button and false shows
	/// them all.
	/// </summary>
	private void showPhysicPointsButtons(bool showOrNot) {
		for (int i = 0; i < totalPhysicPointsButtons; i++) {
			physicPointsButtons[i].Hide(showOrNot);
		}
	}

	/// <summary>
	/// Same hide/show convention. When showing, any school already at level 5 or more is hidden
	/// again, so 5 is the highest level these buttons reach. For example, with points left and
	/// piromancyLevel 5, buttons 1 to 3 show and button 0 stays hidden.
	/// </summary>
	private void showMagicPointsButtons(bool showOrNot) {
		for (int i = 0; i < totalMagicPointsButtons; i++) {
			magicPointsButtons[i].Hide(showOrNot);
		}
		
		// check for maxed levels
		if (!showOrNot) {
			if (GameManager.piromancyLevel >= 5) {
				magicPointsButtons[0].Hide(true);
			}
			if (GameManager.necromancyLevel >= 5) {
				magicPointsButtons[1].Hide(true);
			}
			if (GameManager.holyLevel >= 5) {
				magicPointsButtons[2].Hide(true);
			}
			if (GameManager.lightningLevel >= 5) {
				magicPointsButtons[3].Hide(true);
			}
		}
	}

	/// <summary>
	/// Builds the level-up message from the current language: slot 0 as the title, and the school's
	/// description followed by its new damage, e.g. textEng[1] plus 6. The spell icon and its text
	/// are shown only if the spell manager returns an icon for this school and level. Otherwise
	/// both are hidden. A language outside the three cases keeps the previous texts.
	/// </summary>
	public void showUpgradeMagicDialog(GameManager.magicSchool mSchool, int level) {
		switch (GameManager.Lang) {
		case GameManager.Languages.spanish: 	helpTitle.Text = textSpa[0]; 	break;
		case GameManager.Languages.english: 	helpTitle.Text = textEng[0]; 	break;
		case GameManager.Languages.german: 		helpTitle.Text = textGer[0]; 	break;
		}
		switch (mSchool) {
		case GameManager.magicSchool.Piromancy:
			switch (GameManager.Lang) {
			case GameManager.Languages.spanish: 	helpDescription.Text = textSpa[1] + GameManager.piromancyDamage; 	break;
			case GameManager.Languages.english: 	helpDescription.Text = textEng[1] + GameManager.piromancyDamage; 	break;
			case GameManager.Languages.german: 		helpDescription.Text = textGer[1] + GameManager.piromancyDamage; 	break;
			}
			break;
		case GameManager.magicSchool.Necromancy:
			switch (GameManager.Lang) {
			case GameManager.Languages.spanish: 	helpDescription.Text = textSpa[2] + GameManager.necromancyDamage; 	break;
			case GameManager.Languages.english: 	helpDescription.Text = textEng[2] + GameManager.necromancyDamage; 	break;
			case GameManager.Languages.german: 		helpDescription.Text = textGer[2] + GameManager.necromancyDamage; 	break;
			}
			break;
		case GameManager.magicSchool.Holy:
			switch (GameManager.Lang) {
			case GameManager.Languages.spanish: 	helpDescription.Text = textSpa[3] + GameManager.holyDamage; 	break;
			case GameManager.Languages.english: 	helpDescription.Text = textEng[3] + GameManager.holyDamage; 	break;
			case GameManager.Languages.german: 		helpDescription.Text = textGer[3] + GameManager.holyDamage; 	break;
			}
			break;
		case GameManager.magicSchool.Lightning:
			switch (GameManager.Lang) {
			case GameManager.Languages.spanish: 	helpDescription.Text = textSpa[4] + GameManager.lightningDamage; 	break;
			case GameManager.Languages.english: 	helpDescription.Text = textEng[4] + GameManager.lightningDamage; 	break;
			case GameManager.Languages.german: 		helpDescription.Text = textGer[4] + GameManager.lightningDamage; 	break;
			}
			break;
		}

		// show new spell icon
		Material spellIcon = spellManagerScript.getIconForLevel(mSchool, level);
		if (spellIcon != null) {
			helpIcon.SetMaterial(spellIcon);
			helpIcon.Hide(false);
			
			helpIconText.Text = spellManagerScript.getTextForLevel(mSchool, level);
			helpIconText.Hide(false);
		}
		else {
			helpIcon.Hide(true);
			helpIconText.Hide(true);
		}
		
		// show help panel
		blackBackgroundPanel.BringIn("Black background");
		helpPanel.BringIn("Help Panel");		
	}
	
	/// <summary>
	/// Spends one magic point on school idx (0 piromancy, 1 necromancy, 2 holy, 3 lightning). For
	/// example, holy level 2 with damage 4 and protection 1 becomes level 3, damage 6 and
	/// protection 1.5. It then unlocks that level's spell and opens the upgrade dialog.
	/// </summary>
	private void selectMagicButton(int idx) {
		// reduce available points by 1
		GameManager.magicPoints--;
		
		switch (idx) {
		case 0: {
			GameManager.piromancyLevel++;
			GameManager.piromancyDamage += 2; // 2 points more than the prev level
			magicPointsValue[0].Text = GameManager.piromancyLevel.ToString();
			spellManagerScript.unlockSpellForLevel(GameManager.magicSchool.Piromancy, GameManager.piromancyLevel);
			showUpgradeMagicDialog(GameManager.magicSchool.Piromancy, GameManager.piromancyLevel);
		}
			break;
		case 1: {
			GameManager.necromancyLevel++;
			GameManager.necromancyDamage += 2; // 2 points more than the prev level
			magicPointsValue[1].Text = GameManager.necromancyLevel.ToString();
			spellManagerScript.unlockSpellForLevel(GameManager.magicSchool.Necromancy, GameManager.necromancyLevel);
			showUpgradeMagicDialog(GameManager.magicSchool.Necromancy, GameManager.necromancyLevel);
		}
			break;
		case 2: {
			GameManager.holyLevel++;
			GameManager.holyDamage += 2; // 2 points more than the prev level
			GameManager.holyProtection += 0.5f; // half point more than the prev level
			magicPointsValue[2].Text = GameManager.holyLevel.ToString();
			spellManagerScript.unlockSpellForLevel(GameManager.magicSchool.Holy, GameManager.holyLevel);
			showUpgradeMagicDialog(GameManager.magicSchool.Holy, GameManager.holyLevel);
		}
			break;
		case 3: {
			GameManager.lightningLevel++;
			GameManager.lightningDamage += 2; // 2 points more than the prev level
			magicPointsValue[3].Text = GameManager.lightningLevel.ToString();
			spellManagerScript.unlockSpellForLevel(GameManager.magicSchool.Lightning, GameManager.lightningLevel);
			showUpgradeMagicDialog(GameManager.magicSchool.Lightning, GameManager.lightningLevel);
		}
			break;
		}
		
		// update available points
		magicPoints.Text = GameManager.magicPoints.ToString();
		// Runs last, so a school that just reached level 5, or a pool that just hit 0, hides its
		// buttons.
		checkMagicPoints();
	}

	/// <summary>
	/// Spends one physical point on strength, defense, dexterity or faith (idx 0 to 3). Only
	/// defense also makes the player script recompute its defense reduction.
	/// </summary>
	private void selectPhysicButton(int idx) {
		// reduce available points by 1
		GameManager.physicPoints--;

		switch (idx) {
		case 0: GameManager.playerStrength++; physicPointsValue[0].Text = GameManager.playerStrength.ToString(); break;
		case 1: GameManager.playerDefense++; playerScript.calculatePlayerDefenseReduction(); physicPointsValue[1].Text = GameManager.playerDefense.ToString(); break;
		case 2: GameManager.playerDexterity++; physicPointsValue[2].Text = GameManager.playerDexterity.ToString(); break;
		case 3: GameManager.playerFaith++; physicPointsValue[3].Text = GameManager.playerFaith.ToString(); break;
		}
		
		// update available points
		physicPoints.Text = GameManager.physicPoints.ToString();
		checkPhysicPoints();
	}

	/// <summary>
	/// levelUpButton is overwritten on every pointer event. Only a TAP on a physical plus button
	/// spends a point, and that button's index selects the attribute.
	/// </summary>
	private void parseInputPhysicsButtons(ref POINTER_INFO ptr) {
		levelUpButton = (UIButton)ptr.targetObj;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if (levelUpButton != null) {
				for (int i = 0; i < totalPhysicPointsButtons; i++) {
					if (levelUpButton == physicPointsButtons[i]) {
						playAttributeUpSound();
						selectPhysicButton(i);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// A TAP on magic plus button i raises magic school i.
	/// </summary>
	private void parseInputMagicButtons(ref POINTER_INFO ptr) {
		levelUpButton = (UIButton)ptr.targetObj;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if (levelUpButton != null) {
				for (int i = 0; i < totalMagicPointsButtons; i++) {
					if (levelUpButton == magicPointsButtons[i]) {
						playAttributeUpSound();
						selectMagicButton(i);
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs after the help panel is dismissed, so the icon and its text disappear half a second
	/// later rather than at once.
	/// </summary>
	private IEnumerator disableNewSpellIconAndText() {
		yield return new WaitForSeconds(0.5f);
		// hide new ability icon and text
		helpIcon.Hide(true);
		helpIconText.Hide(true);
	}

	/// <summary>
	/// Dismisses the help panel and its black background. The game is unpaused only when the stats
	/// panel is not open.
	/// </summary>
	private void closeHelpPanel() {
		helpPanel.Dismiss();
		if (!helpIcon.IsHidden()) {
			StartCoroutine(disableNewSpellIconAndText());
		}
		blackBackgroundPanel.Dismiss();
		
		if (!openedDialog) {
			GameManager.canOverlayWindow = true;
			GameManager.unPauseGame(true);
		}
	}

	/// <summary>
	/// Clears any spell icon left by a level-up dialog, then loads help title and text idx for the
	/// current language.
	/// </summary>
	private void determineHelpButton(int idx) {
		// check for spell icons
		if (!helpIcon.IsHidden()) {
			helpIcon.Hide(true);
			helpIconText.Hide(true);
		}
		switch (GameManager.Lang) {
		case GameManager.Languages.spanish: {
			helpTitle.Text = helpTitleSpa[idx];
			helpDescription.Text = helpDescriptionSpa[idx];
		}
			break;
		case GameManager.Languages.english: {
			helpTitle.Text = helpTitleEng[idx];
			helpDescription.Text = helpDescriptionEng[idx];
		}
			break;
		case GameManager.Languages.german: {
			helpTitle.Text = helpTitleGer[idx];
			helpDescription.Text = helpDescriptionGer[idx];
		}
			break;
		}
	}

	/// <summary>
	/// Handles stat buttons 4 to 7 by writing a texture into the shared legendMaterial. Any other
	/// index, or another language, leaves the previous texture.
	/// </summary>
	private void determineMagicButton(int idx) {
		switch (GameManager.Lang) {
		case GameManager.Languages.spanish:{
			switch (idx) {
			case 4: legendMaterial.mainTexture = legendTexture[1]; break;
			case 5: legendMaterial.mainTexture = legendTexture[3]; break;
			case 6: legendMaterial.mainTexture = legendTexture[5]; break;
			case 7: legendMaterial.mainTexture = legendTexture[7]; break;
	        }
		}
			break;
		case GameManager.Languages.english:{
			switch (idx) {
			case 4: legendMaterial.mainTexture = legendTexture[0]; break;
			case 5: legendMaterial.mainTexture = legendTexture[2]; break;
			case 6: legendMaterial.mainTexture = legendTexture[4]; break;
			case 7: legendMaterial.mainTexture = legendTexture[6]; break;
	        }
		}
			break;
		case GameManager.Languages.german:{
			switch (idx) {
			case 4: legendMaterial.mainTexture = legendTexture[8]; break;
			case 5: legendMaterial.mainTexture = legendTexture[9]; break;
			case 6: legendMaterial.mainTexture = legendTexture[10]; break;
			case 7: legendMaterial.mainTexture = legendTexture[11]; break;
	        }
		}
			break;
		}
	}

	/// <summary>
	/// On a TAP on a stat button, sets the pressed material, loads the help text and brings in the
	/// panel. Every other event restores the normal material and overwrites the by-reference event
	/// with NO_CHANGE. The loop scans all stat buttons, but this delegate is registered only on the
	/// first four.
	/// </summary>
	private void parseInput(ref POINTER_INFO ptr) {
		clickedButton = (UIButton)ptr.targetObj;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if (clickedButton != null) {
				for (int i = 0; i < totalButtons; i++) {
					if (clickedButton == statButton[i]) {
						playClickSound();
						statButton[i].SetMaterial(normalButtonPressed);
						determineHelpButton(i);
						// show help panel
						blackBackgroundPanel.BringIn("Black background");
						helpPanel.BringIn("Help Panel");
						break;
					}
				}
			}
		}
		else {
			if (clickedButton != null) {
				for (int i = 0; i < totalButtons; i++) {
					if (clickedButton == statButton[i]) {
						statButton[i].SetMaterial(normalButton);
						break;
					}
				}
			}
			ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
		}
	}

	/// <summary>
	/// Handles stat buttons 4 and up. It fills the legend texture instead and brings the help panel
	/// in with the "Magic Legend" transition.
	/// </summary>
	private void parseInputMagic(ref POINTER_INFO ptr) {
		clickedButton = (UIButton)ptr.targetObj;
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
			if (clickedButton != null) {
				for (int i = 0; i < totalButtons; i++) {
					if (clickedButton == statButton[i]) {
						playClickSound();
						statButton[i].SetMaterial(normalButtonPressed);
						determineMagicButton(i);
						// show help panel
						blackBackgroundPanel.BringIn("Black background");
						helpPanel.BringIn("Magic Legend");
						break;
					}
				}
			}
		}
		else {
			if (clickedButton != null) {
				for (int i = 0; i < totalButtons; i++) {
					if (clickedButton == statButton[i]) {
						statButton[i].SetMaterial(normalButton);
						break;
					}
				}
			}
			ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
		}
	}

	/// <summary>
	/// Both sounds play at the player's position: level-ups at volume 0.4, clicks at 0.1.
	/// </summary>
	private void playAttributeUpSound() {
		AudioSource.PlayClipAtPoint(SFXAttributeUp, GameManager.playerTransform.position, 0.4f);
	}

	private void playClickSound() {
		AudioSource.PlayClipAtPoint(SFXClick, GameManager.playerTransform.position, 0.1f);
	}

	/// <summary>
	/// Half a second after the stats panel opens, deactivates the UI and main camera objects and
	/// calls GameManager.pauseGame(false).
	/// </summary>
	private IEnumerator disableUICamera() {
		yield return new WaitForSeconds(0.5f);
		UICamera.active = false;
		mainCameraObj.active = false;
		GameManager.pauseGame(false);
	}

	/// <summary>
	/// Turns the overlay camera off half a second after the stats panel closes. showPanel stops
	/// this if the panel reopens within that time.
	/// </summary>
	private IEnumerator disableOverlayCamera() {
		yield return new WaitForSeconds(0.5f);
		overlayCamera.enabled = false;
	}
	
	/// <summary>
	/// Copies every counter from GameManager into the texts, then rechecks both point pools to show
	/// or hide the plus buttons.
	/// </summary>
	private void loadSkillPoints() {
		// update available points
		physicPoints.Text = GameManager.physicPoints.ToString();
		magicPoints.Text = GameManager.magicPoints.ToString();

		// updates physic attributes values
		physicPointsValue[0].Text = GameManager.playerStrength.ToString();
		physicPointsValue[1].Text = GameManager.playerDefense.ToString();
		physicPointsValue[2].Text = GameManager.playerDexterity.ToString();
		physicPointsValue[3].Text = GameManager.playerFaith.ToString();
		
		// updates magic attributes values
		magicPointsValue[0].Text = GameManager.piromancyLevel.ToString();
		magicPointsValue[1].Text = GameManager.necromancyLevel.ToString();
		magicPointsValue[2].Text = GameManager.holyLevel.ToString();
		magicPointsValue[3].Text = GameManager.lightningLevel.ToString();
		
		checkPhysicPoints();
		checkMagicPoints();
	}

	/// <summary>
	/// A pool at zero or below is reset to 0 and its buttons are hidden. Any positive count shows
	/// them.
	/// </summary>
	private void checkPhysicPoints() {
		if (GameManager.physicPoints > 0) {
			showPhysicPointsButtons(false);
		}
		else {
			GameManager.physicPoints = 0;
			showPhysicPointsButtons(true);
		}
	}
	private void checkMagicPoints() {
		if (GameManager.magicPoints > 0) {
			showMagicPointsButtons(false);
		}
		else {
			GameManager.magicPoints = 0;
			showMagicPointsButtons(true);
		}
	}

	/// <summary>
	/// Marks itself done first. For Spanish or German it replaces button and sprite texts from the
	/// matching arrays, which must be at least as long as buttonsTranslate and spriteTranslate.
	/// English keeps the texts as authored. Placements are then recomputed. Positions and scales
	/// shrink only when the screen is smaller than 1280x768 in both width and height.
	/// </summary>
	private void applyDirtyHack() {
		dirtyHack = true;
		if (GameManager.Lang == GameManager.Languages.spanish) {
			for (int i = 0; i < totalButtonsTranslate; i++) {
				buttonsTranslate[i].Text = buttonsTranslation[i];
			}
			for (int i = 0; i < totalSpriteTranslate; i++) {
				spriteTranslate[i].Text = spriteTranslation[i];
			}
		}
		if (GameManager.Lang == GameManager.Languages.german) {
			for (int i = 0; i < totalButtonsTranslate; i++) {
				buttonsTranslate[i].Text = buttonsTranslationGer[i];
			}
			for (int i = 0; i < totalSpriteTranslate; i++) {
				spriteTranslate[i].Text = spriteTranslationGer[i];
			}
		}
		for (int i = 0; i < totalReposition; i++) {
			reposition[i].PositionOnScreenRecursively();
		}
		
		if (screenWidth < originalWidth && screenHeight < originalHeight) {
			for (int i = 0; i < totalJustMove; i++) {
				// Example: on a 960x576 screen, a screenPos of (200, 100) becomes (150, 75) before
				// repositioning.
				justMove[i].screenPos.x = justMove[i].screenPos.x * screenWidth/originalWidth;
				justMove[i].screenPos.y = justMove[i].screenPos.y * screenHeight/originalHeight;
				justMove[i].PositionOnScreen();
			}			
			for (int i = 0; i < totalToScale; i++) {
	            // Scale shrinks by the same ratios, e.g. a localScale.x of 1 becomes 0.75 at 960
	            // wide. z is kept.
	            float tx = (screenWidth * toScale[i].localScale.x)/originalWidth;
	            float ty = (screenHeight * toScale[i].localScale.y)/originalHeight;
	            Vector3 scale = new Vector3(tx, ty, toScale[i].localScale.z);
	            
	            toScale[i].localScale = scale;
			}
		}
	}
	
	/// <summary>
	/// Shows progress within the current level. With the current level at 100, the next at 300 and
	/// experience at 150, the bar is 50/200 = 0.25. The float cast keeps the division from
	/// truncating to 0.
	/// </summary>
	private void updateExperienceBar() {
		experienceProgressbar.Value = (float)(GameManager.experience - playerScript.getPlayerExperienceCurrentLevel())/(playerScript.getPlayerExperienceNextLevel() - playerScript.getPlayerExperienceCurrentLevel());
	}

	private void showPanel() {
		// showPanel itself clears this flag, so a second open is ignored until hidePanel or
		// closeHelpPanel sets it again.
		if (!GameManager.canOverlayWindow) return;
		
		arrowIcon.Hide(true);
		// StopCoroutine by name only stops coroutines started by name, which is how hidePanel
		// starts disableOverlayCamera.
		StopCoroutine("disableOverlayCamera");
		StartCoroutine("disableUICamera");
		
		openedDialog = true;
		GameManager.canOverlayWindow = false;
		overlayCamera.enabled = true;
		playerScript.hideVerticalJoystick();
		playClickSound();
		mPanel.BringIn("Stats");

		loadSkillPoints();

		// check for dirty hack
		if (!dirtyHack) {
			applyDirtyHack();
		}
		
		updateExperienceBar();
	}

	/// <summary>
	/// Restores the cameras and unpauses at once, and lets the overlay camera turn off half a
	/// second later.
	/// </summary>
	private void hidePanel() {
		openedDialog = false;
		// A panel shut within its first half second must not pause the game or turn the cameras off.
		StopCoroutine("disableUICamera");
		GameManager.unPauseGame(true);
		mainCameraObj.active = true;
		UICamera.active = true;
		StartCoroutine("disableOverlayCamera");
		GameManager.canOverlayWindow = true;
		playClickSound();
		mPanel.Dismiss();
	}
}
