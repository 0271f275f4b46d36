/*
 * Runs a cutscene dialog in which entry i of dialogCharacters pairs with line i of the text array
 * for GameManager.Lang. startDialog swaps the player's cameras for the dialog camera and disables
 * the player script. startFade then hides the previous speaker, shows the current one and starts
 * typeText to reveal the line. Taps in Update or the autoNextDialog timer call nextDialog, and
 * after the last entry endDialog hands control back to the player. Coroutines are started by
 * string name so that StopCoroutine(string) can stop them.
 */
using UnityEngine;
using System.Collections;

public class DialogManager : MonoBehaviour {

	public int timeout = 45;
	public float typingSpeed = 0.050f;
	public int dialogNumber = 1;
	private Transform cameraDialogPosition;
	private Camera cameraDialog;
	private Camera mainCamera;
	private Camera headCamera;
	private Camera UICamera;
	private PlayerMain playerScript;
	public UIPanelManager dialogPanelManager;
	public SpriteText dialogSpriteText;
	private EZScreenPlacement dialogSpriteTextScreen;
	private string currentText;
	private int totalDialogs;
	public GameObject[] dialogCharacters;
	public string[] dialogTextEng;
	public string[] dialogTextSpa;
	public string[] dialogTextGer;
	private int currentDialog;
	private int touches;
	private bool isTyping;
	public bool repositionOnStart;
	public triggerActivateDarkKnight triggerDarkKnight;
	public activateDarkmage triggerActivateDarkMage;
	public GameObject[] portalNextLevel;
	private int totalPortalNextLevel;

	void Awake () {

		totalPortalNextLevel = portalNextLevel.Length;
		// The character count sets the number of dialog steps, so every language array needs at
		// least this many entries.
		totalDialogs = dialogCharacters.Length;
		cameraDialog = GameObject.Find ("Camera dialog").GetComponent<Camera>();
		// A dialogNumber of 2, for example, looks up the object named "Camera dialog position 2".
		string cameraDialogFullPath = "Camera dialog position " + dialogNumber;
		cameraDialogPosition = GameObject.Find (cameraDialogFullPath).GetComponent<Transform>();
	}

	public void repositionCamera () {
		cameraDialog.transform.position = cameraDialogPosition.position;
		dialogSpriteText.renderCamera = cameraDialog;
		dialogSpriteTextScreen = dialogSpriteText.GetComponent<EZScreenPlacement>();
		dialogSpriteTextScreen.renderCamera = cameraDialog;
		dialogSpriteTextScreen.PositionOnScreen ();
	}

	// Use this for initialization
	void Start () {
	
		if (repositionOnStart) repositionCamera ();
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		mainCamera = playerScript.getMainCameraObj ();
		headCamera = playerScript.getHeadCameraObj();
		UICamera = playerScript.getUICameraObj();
		// The component stays disabled so that Update ignores touches until startDialog enables
		// it.
		this.enabled = false;

	}

	IEnumerator autoNextDialog () {
		// nextDialog stops and restarts this coroutine, so each line gets its own full timeout.
		yield return new WaitForSeconds (timeout);
		nextDialog ();
	}

	void Update () {

		// touches counts tap starts. A tap while text is typing completes the text. Once touches
		// reaches 2 and typing is done, the dialog advances and touches resets to 0.
		if (Input.touchCount > 0) {
			if (Input.GetTouch(0).phase == TouchPhase.Began) {
				touches ++;
				if (touches == 1) { // first tap
					if (isTyping) {
						completeText ();
					}
				} else if (touches >= 2) { // ff
					if (!isTyping) {
						// Stops a fade still pending from the previous step before nextDialog may
						// start another.
						StopCoroutine ("startFade");
						touches = 0;
						nextDialog ();
					} else {
						completeText ();
					}
				}
			}
		}

	}

	/// <summary>
	/// If Lang matches none of the three languages, currentText keeps its previous value.
	/// </summary>
	private void assignCurrentText () {
		if (GameManager.Lang == GameManager.Languages.spanish) {
			currentText = dialogTextSpa[currentDialog];
		} else if (GameManager.Lang == GameManager.Languages.english) {
			currentText = dialogTextEng[currentDialog];
		} else if (GameManager.Lang == GameManager.Languages.german) {
			currentText = dialogTextGer[currentDialog];
		}
	}

	IEnumerator typeText () {
		
		// Each character waits typingSpeed, and punctuation adds pauses. A '.' waits 1s unless the
		// next character is also '.' or it is the last character, so "Hi... ok" pauses once, after
		// the third dot. A '?' adds 0.5s unless '!' follows or it ends the text. Every ',' and '!'
		// adds 0.5s.
		int len = currentText.Length;
		dialogSpriteText.Text = string.Empty;
		isTyping = true;
		
		for (int i = 0; i < len; i++) {
			string nextChar = currentText.Substring (i, 1);
			dialogSpriteText.Text += nextChar;
			if (nextChar == ".") {
				int nextPoint = i + 1;
				if (nextPoint < len) {
					string isPoint = currentText.Substring (nextPoint, 1);
					if (isPoint != ".") yield return new WaitForSeconds (1f);
				}
			} else if (nextChar == ",") {
				yield return new WaitForSeconds (.5f);
			} else if (nextChar == "?") {
				int nextSign = i + 1;
				if (nextSign < len) {
					string isSign = currentText.Substring (nextSign, 1);
					if (isSign != "!") {
						yield return new WaitForSeconds (.5f);
					}
				}
			} else if (nextChar == "!") {
				yield return new WaitForSeconds (.5f);
			}
			yield return new WaitForSeconds (typingSpeed);
		}
		isTyping = false;
	}

	public void completeText () {
		// Stopping typeText first keeps it from appending more characters after the full text is
		// set.
		StopCoroutine ("typeText");
		isTyping = false;
		dialogSpriteText.Text = currentText;
	}

	IEnumerator startFade () {

		dialogPanelManager.Dismiss();
		yield return new WaitForSeconds(0.5f);
		assignCurrentText (); // coge el siguiente texto del array
		StartCoroutine ("typeText"); // empieza la animacion

		// The previous speaker is found at currentDialog - 1, which relies on entries being
		// visited one at a time in order.
		if (currentDialog > 0) { // si había personaje anterior
			int previousCharacter = currentDialog - 1;
			dialogCharacters[previousCharacter].animation.Stop ();
			dialogCharacters[previousCharacter].SetActiveRecursively (false); // desactiva
		}
		assignCurrentAnimation ();
		dialogPanelManager.BringIn("Panel Text Dialog");
	}

	public void startDialog () {

		// When repositionOnStart is set, Start has already positioned the camera.
		if (!repositionOnStart) repositionCamera ();
		dialogSpriteText.Text = string.Empty;
		cameraDialog.enabled = true;
		dialogPanelManager.BringIn("Panel Text Dialog");
		mainCamera.enabled = false;
		headCamera.enabled = false;
		UICamera.enabled = false;
		playerScript.enabled = false;
		currentDialog = 0;
		// Entry 0's text and character are set at once. startFade sets them again after its
		// half-second wait, and hides no one because currentDialog is 0.
		assignCurrentText ();
		assignCurrentAnimation ();
		StartCoroutine ("startFade");
		touches = 0;
		enabled = true;
		StartCoroutine ("autoNextDialog");
	}

	private void assignCurrentAnimation () {
		dialogCharacters[currentDialog].animation.Play ();
		dialogCharacters[currentDialog].SetActiveRecursively (true);
	}

	public void nextDialog () {

		// si el texto ya estaba imprimiendo, forzamos a que imprima todo el texto
		if (isTyping) {
			completeText ();
		}

		// With three characters, for example, entries 0 and 1 advance and entry 2 ends the dialog.
		if (currentDialog < (totalDialogs - 1)) {
			currentDialog ++;
			// Stopping and then restarting the timer resets the timeout for the new entry.
			StopCoroutine ("autoNextDialog");
			StartCoroutine ("startFade");
			StartCoroutine ("autoNextDialog");
		} else { // si no quedan diálogos, termina
			endDialog ();
		}
	}

	public void endDialog () {
		StopCoroutine ("autoNextDialog");
		// Activates every portal listed for the next level before handing control back.
		if (totalPortalNextLevel > 0) {
			for (int i = 0; i < totalPortalNextLevel; i++) {
				portalNextLevel[i].active = true;
			}
		}
		dialogPanelManager.Dismiss();
		playerScript.enabled = true;
		mainCamera.enabled = true;
		cameraDialog.enabled = false;
		UICamera.enabled = true;
		this.enabled = false;
		// Dismisses the fade panel on the player's FadeScript.
		playerScript.fadeCameraScript.CameraFadeOut ();
		if (triggerDarkKnight != null) triggerDarkKnight.prepareForBattle ();
		if (triggerActivateDarkMage != null) triggerActivateDarkMage.startBattle ();
	}
}
