/*
 * Drives UIPanelManager panels for screen fades and the death menu. CameraFadeIn brings in "Panel
 * Fade", and the fade-out methods dismiss the current panel. Start points both death-menu buttons
 * at the pauseMenuFunctions component on "PauseFunctions". DeathPanelFadeIn spends a continue,
 * labels the buttons in the current language and shows "Panel Death".
 */
using UnityEngine;

public class FadeScript : MonoBehaviour {

	public UIPanelManager panelManager;
	private GameObject gameControllerObj;
	private WhenLevelLoads gameController;
	public UIButton continueButton;
	public UIButton exitButton;

	public void CameraFadeIn () {
		panelManager.BringIn("Panel Fade");
	}

	public void CameraFadeOut () {
		panelManager.Dismiss();
	}

	public void CameraFadeOutImmediate () {
		panelManager.DismissImmediate ();
	}

	void OnLevelWasLoaded (int level) { // se llama cuando un nivel acaba de ser cargado
		if (panelManager != null) {
			// Dismisses without a transition so a newly loaded level starts unfaded.
			panelManager.DismissImmediate ();
		}
	}

	void Start () {
		if (panelManager != null) {
			panelManager.Dismiss();
		}
		continueButton.scriptWithMethodToInvoke = GameObject.Find ("PauseFunctions").GetComponent<pauseMenuFunctions>();
		exitButton.scriptWithMethodToInvoke = GameObject.Find ("PauseFunctions").GetComponent<pauseMenuFunctions>();
	}

	public void DeathPanelFadeIn () {
		// The continue is spent before the check. With 2 left the button reads 1 remaining, with 1
		// it reads "last try", and with 0 the count clamps to 0 and the continue button hides.
		GameManager.continues--;
		// continues
		if (GameManager.continues < 0) {
			GameManager.continues = 0;
			continueButton.Hide (true);
		} else {
			string continueMenuButtonText = null;
			switch (GameManager.continues) {

				// Spanish uses the singular "restante" for one continue and the plural "restantes"
				// in the default case.
				case 1:
					if (GameManager.Lang == GameManager.Languages.spanish) {
						continueMenuButtonText = "Continuar  (" + GameManager.continues + " restante)";
					} else if (GameManager.Lang == GameManager.Languages.english) {
						continueMenuButtonText = "Continue  (" + GameManager.continues + " remaining)";
					} else if (GameManager.Lang == GameManager.Languages.german) {
						continueMenuButtonText = "Fortsetzen  (" + GameManager.continues + " übrig)";
					}
					break;

				case 0:
					if (GameManager.Lang == GameManager.Languages.spanish) {
						continueMenuButtonText = "Continuar  (ultimo intento)";
					} else if (GameManager.Lang == GameManager.Languages.english) {
						continueMenuButtonText = "Continue  (last try)";
					} else if (GameManager.Lang == GameManager.Languages.german) {
						continueMenuButtonText = "Fortsetzen  (letzter versuch)";
					}
					break;

				default:
					if (GameManager.Lang == GameManager.Languages.spanish) {
						continueMenuButtonText = "Continuar  (" + GameManager.continues + " restantes)";
					} else if (GameManager.Lang == GameManager.Languages.english) {
						continueMenuButtonText = "Continue  (" + GameManager.continues + " remaining)";
					} else if (GameManager.Lang == GameManager.Languages.german) {
						continueMenuButtonText = "Fortsetzen  (" + GameManager.continues + " übrig)";
					}
					break;
			}
			// If Lang matches none of the three languages, the button text becomes null.
			continueButton.Text = continueMenuButtonText;
			continueButton.Hide (false);
		}
		if (GameManager.Lang == GameManager.Languages.spanish) {
			exitButton.Text = "Salir";
		} else if (GameManager.Lang == GameManager.Languages.english) {
			exitButton.Text = "Exit";
		} else if (GameManager.Lang == GameManager.Languages.german) {
			exitButton.Text = "Verlassen";
		}
		panelManager.BringIn("Panel Death");
	}
}
