/*
 * Shows a dialogue line in the current language on a talking panel. While the panel is up, both
 * joysticks and the UI camera are off and the overlay camera is on. canOverlayWindow stays false
 * until the panel closes. Closing takes two closePanel calls: the second restores the controls and
 * UI camera, dismisses the panel and turns the overlay camera off half a second later.
 */
using UnityEngine;
using System.Collections;

public class TalkingScript : MonoBehaviour {
	public UIPanelManager panelManager;
	public SpriteText text;

	public GUITexture leftJoystick;
	public GUITexture rightJoystick;

	private Camera overlayCamera;
	private Camera UICamera;

	public string[] conversationSpa;
	public string[] conversationEng;
	public string[] conversationGer;

	/// <summary>
	/// Counts closePanel calls. It resets to 0 on every second call, and showPanel does not reset
	/// it.
	/// </summary>
	private int numTouches;

	
	
	void Start() {
		overlayCamera = GameObject.Find ("Overlay Camera").GetComponent<Camera>();
		UICamera = GameObject.Find ("UI Camera").GetComponent<Camera>();

	}

	public void showPanel(int conversationIndex) {

		if (GameManager.Lang == GameManager.Languages.spanish) {
			text.Text = conversationSpa[conversationIndex];
		} else if (GameManager.Lang == GameManager.Languages.english) {
			text.Text = conversationEng[conversationIndex];
		} else if(GameManager.Lang == GameManager.Languages.german) {
			text.Text = conversationGer[conversationIndex];
		}

		GameManager.canOverlayWindow = false;

		leftJoystick.enabled = false;
		rightJoystick.enabled = false;
		UICamera.enabled = false;
		// A close within the last half second must not take the camera from this panel.
		StopCoroutine("dismissCamera");
		overlayCamera.enabled = true;

	    panelManager.BringIn("Panel Talking");

	}

	public void closePanel() {
		numTouches ++;
		if (numTouches > 1) {
			numTouches = 0;
			GameManager.canOverlayWindow = true;

			leftJoystick.enabled = true;
			rightJoystick.enabled = true;
			UICamera.enabled = true;

			StartCoroutine("dismissCamera");
			panelManager.Dismiss();
		}
	}

	/// <summary>
	/// Runs half a second after a close, unless showPanel stops it first.
	/// </summary>
	IEnumerator dismissCamera () {
		yield return new WaitForSeconds (0.5f);
		overlayCamera.enabled = false;
	}
}
