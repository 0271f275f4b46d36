/*
 * Shows the current level's title, in the active language and framed by dashes, on a UI panel one
 * second after being triggered, and hides it five seconds later. Levels above 3 trigger it from
 * Start; on level 3 IntroScript calls startToShowLevelText when the intro ends.
 */
using UnityEngine;
using System.Collections;

public class LevelNameText : MonoBehaviour {
	
	public string[] levelText;
	private UIPanelManager panelManager;
	private SpriteText textSprite;
	
	private PlayerMain playerScript;
	
	private bool textShowed;
	
	// Use this for initialization
	void Start () {
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		panelManager = GameObject.Find("Level Text Panel").GetComponent<UIPanelManager>();
		if(panelManager!=null){
			textSprite = GameObject.Find("Level Text").GetComponent<SpriteText>();
			textSprite.renderCamera = playerScript.getUICameraObj();

			string textToShow = null;
			// levelText is indexed 0 for English, 1 for Spanish, 2 for German.
			if(GameManager.Lang == GameManager.Languages.english){
				textToShow = "- " + levelText[0] + " -";
			}else if(GameManager.Lang == GameManager.Languages.spanish){
				textToShow = "- " + levelText[1] + " -";
			}else  if(GameManager.Lang == GameManager.Languages.german){
				textToShow = "- " + levelText[2] + " -";	
			}
			textSprite.Text = textToShow;
		}
		if(WhenLevelLoads.levelLoaded > 3){
			startToShowLevelText();
			
		}
	}
	
	public void startToShowLevelText(){
		// textShowed limits the display to the first call.
		if(panelManager != null && !textShowed){
			textShowed = true;
			StartCoroutine("showTextDelay");
		}
	}
	
	IEnumerator showTextDelay(){
		yield return new WaitForSeconds(1);
		showText();
		yield return new WaitForSeconds(5);
		hideText();
	}
	
	void showText(){
		panelManager.BringIn("Panel Level Text");
	}
	
	void hideText(){
		panelManager.Dismiss();
	}
	
}
