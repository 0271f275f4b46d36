/*
 * Button handlers for a store panel. Opening needs the shared canOverlayWindow flag to be free and
 * then claims it, closing releases it, and each handler plays a quiet click.
 */
using UnityEngine;

public class Store : MonoBehaviour {
	public AudioClip SFXClick;

	public UIPanelManager myPanel;

	void playClickSFX () {
		AudioSource.PlayClipAtPoint(SFXClick, GameManager.playerTransform.position, 0.1f);
	}

	void showStore () {
		if (GameManager.canOverlayWindow) {
			GameManager.canOverlayWindow = false;
			playClickSFX();
			myPanel.BringIn("Panel Store");
		}
	}

	void closeStore () {
		playClickSFX();
		myPanel.Dismiss();
		GameManager.canOverlayWindow = true;
	}

	void showNewItems () {
		playClickSFX();
	}

}
