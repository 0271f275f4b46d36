/*
 * Shows a localized title and description for a spell icon pressed in the book panel, and opens
 * and closes that panel. Every child of spellIcons, plus any button passed to addNewDelegate,
 * routes presses to parseSelect. parseSelect reads the icon's texture name and passes it to
 * showTextFor only when it differs from the previous one. showTextFor turns the name into an index
 * that fillSpellDescription reads from the title and description arrays of the current language.
 * bringBook takes the shared GameManager.canOverlayWindow flag and closeBook releases it.
 */
using UnityEngine;

public class showBook : MonoBehaviour {
	
	public AudioClip SFXClick;
	public AudioClip SFXSelect;
	public Transform spellIcons;
	public UIPanelManager mPanel; //BOOK
	public UIPanelManager spellDescriptionPanel; //Spell Description
	public SpriteText spellDescriptionTitle;
	public SpriteText spellDescriptionBody;
	public string[] spellTitleEng;
	public string[] spellDescEng;
	public string[] spellTitleSpa;
	public string[] spellDescSpa;
	public string[] spellTitleGer;
	public string[] spellDescGer;
	
	PlayerMain playerScript;
	string lastTexture;

	
	void Awake() {
		
			// Enumerating a Transform visits its direct children, and each one needs a UIButton.
			foreach (Transform t in spellIcons)
			{
				UIButton b = t.GetComponent<UIButton>();
				b.AddInputDelegate(parseSelect);
			}	
	}
	
	void Start() {
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}
	
	public void addNewDelegate(UIButton thisButton) {
		if (thisButton != null) {
			thisButton.AddInputDelegate(parseSelect);
		}
	}
	
	void parseSelect(ref POINTER_INFO ptr) {
		// Only presses count, and only on icons whose renderer is shown, so hidden icons ignore
		// touches.
		if ( (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS) && (ptr.targetObj.gameObject.renderer.enabled) )
		{
			
			AudioSource.PlayClipAtPoint(SFXSelect, GameManager.playerTransform.position, 0.4f);
			string texture = ptr.targetObj.gameObject.renderer.material.mainTexture.name;
			// Tapping the same icon again plays the sound but leaves the text as it is.
			if (lastTexture == null || lastTexture != texture) {
				showTextFor(texture);
				lastTexture = texture;
			}
		}
	}
	
	void showTextFor(string spell) {
		
		//fireball deselected / holystrike deselected / lightning deselected 
		//heal deselected / shield deselected
		//tornado / magma / teleport / icestorm / zombiearms / arcanemissile
		//lightningball / shield2 / rotatingaxes / healhigh / storm
		
		
		spellDescriptionPanel.Dismiss();
		// Known texture names map to indices 0 to 15, for example "magma" to 6. Any other name,
		// and the null that bringBook passes, reaches default and index 16, so each language array
		// needs at least 17 entries.
		switch(spell)
		{
		case "fireball deselected":
				fillSpellDescription(0);
			break;
		case "holystrike deselected":
				fillSpellDescription(1);
			break;
		case "lightning deselected":
				fillSpellDescription(2);
			break;
		case "heal deselected":
				fillSpellDescription(3);
			break;
		case "shield deselected":
				fillSpellDescription(4);
			break;
		case "tornado":
				fillSpellDescription(5);
			break;
		case "magma":
				fillSpellDescription(6);
			break;
		case "teleport":
				fillSpellDescription(7);
			break;
		case "icestorm":
				fillSpellDescription(8);
			break;
		case "arcanemissile":
				fillSpellDescription(9);
			break;
		case "lightningball":
				fillSpellDescription(10);
			break;
		case "zombiearms":
				fillSpellDescription(11);
			break;
		case "shield2":
				fillSpellDescription(12);
			break;
		case "rotatingaxes":
				fillSpellDescription(13);
			break;
		case "healhigh":
				fillSpellDescription(14);
			break;
		case "storm":
				fillSpellDescription(15);
			break;
		default:
				fillSpellDescription(16);
			break;
		}
		
		spellDescriptionPanel.BringIn("Dialog description");
	}
	
	void fillSpellDescription(int idx) {
		// Cleared first, so both fields stay empty when the language is none of the three.
		spellDescriptionTitle.Text = null;
		spellDescriptionBody.Text = null;
		
		if (GameManager.Lang == GameManager.Languages.spanish) {
			spellDescriptionTitle.Text = spellTitleSpa[idx];
			spellDescriptionBody.Text = spellDescSpa[idx];
		}
		else if (GameManager.Lang == GameManager.Languages.english) {
			spellDescriptionTitle.Text = spellTitleEng[idx];
			spellDescriptionBody.Text = spellDescEng[idx];
		}
		
		else if (GameManager.Lang == GameManager.Languages.german) {
			spellDescriptionTitle.Text = spellTitleGer[idx];
			spellDescriptionBody.Text = spellDescGer[idx];			
		}
		
	}
	
	
	void bringBook() {
		if (GameManager.canOverlayWindow) {
			GameManager.canOverlayWindow = false;
			AudioSource.PlayClipAtPoint(SFXClick, GameManager.playerTransform.position, 0.1f);
			mPanel.BringIn("Book");
			playerScript.hideVerticalJoystick();
					
			if (spellDescriptionTitle.renderer.enabled == false)  {
				spellDescriptionTitle.renderer.enabled = true;			
				spellDescriptionBody.renderer.enabled = true;			
			}
			// Forgetting the last texture makes the first tap after reopening always refresh the
			// text.
			lastTexture = null;
			showTextFor(null);
			GameManager.pauseGame(false);	
			
		}
	}
	
	
	void playClickSFX() {
		if (SFXClick != null) {
			AudioSource.PlayClipAtPoint(SFXClick, GameManager.playerTransform.position, 0.1f);	
		}
	}
	
	void closeBook() {
		GameManager.canOverlayWindow = true;
		playClickSFX();		
		GameManager.unPauseGame(true);
		mPanel.Dismiss();
	}
} //end showBook
