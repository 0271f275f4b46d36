/*
 * Shows the level name text and fades it on a timer. showText starts two coroutines together. One
 * waits a second, unhides the text and starts both a fade in and a fade out. The other hides the
 * text ten seconds after the call.
 */
using UnityEngine;
using System.Collections;

public class showLevelName : MonoBehaviour {

	SpriteText levelName;
	public GameObject gObject;
	
	void Awake() {
		levelName = GetComponent<SpriteText>();		
	}
	
	public void showText() {
		StartCoroutine("showAndFade");
		StartCoroutine("destroyThisDelay");
	}
	
	public void setText(string newText) {
		levelName.Text = newText;
	}
	
	IEnumerator showAndFade() {
		yield return new WaitForSeconds(1f);

		if(levelName.IsHidden()) {
			levelName.Hide(false);
		}
		
		FadeTextAlpha.Do(levelName , EZAnimation.ANIM_MODE.By , Color.clear, new Color(1, 1, 1, 1), EZAnimation.linear, 1.5f, 0f, null , null );
		FadeTextAlpha.Do(levelName , EZAnimation.ANIM_MODE.By , new Color(1, 1, 1, 1), Color.clear, EZAnimation.linear, 1.5f, 6f, null , null );
		
		levelName.Hide(false);
	}
	
	IEnumerator destroyThisDelay() {
		yield return new WaitForSeconds(10);
		levelName.Hide(true);
		
	}

} //end showLevelName
