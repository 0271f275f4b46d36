/*
 * Puts a short text, or a score with a plus sign, on the sprite and slides in the score panel.
 * After two seconds it dismisses the panel, and half a second later it returns its own transform
 * to the Text pool.
 */
using UnityEngine;
using System.Collections;

public class Score : MonoBehaviour {

	public SpriteText  spriteObj;

	private UIPanelManager panelManager;
	private Transform thisTransform;

	void Awake () {
		thisTransform = transform;
		panelManager = GetComponent<UIPanelManager>();
	}

	public void showText(string text) {
		spriteObj.Text = text;
		panelManager.BringIn("Score Panel");
		StartCoroutine("timedDespawn");

	}

		public void showScore(int newValue) {
		// A value of 5 shows as "+5".
		spriteObj.Text = ("+" + newValue.ToString());
		panelManager.BringIn ("Score Panel");
		StartCoroutine ("timedDespawn");
	}

	IEnumerator timedDespawn () {
	  yield return new WaitForSeconds (2.0f);
		panelManager.Dismiss ();
		yield return new WaitForSeconds (0.5f);
		PoolManager.Pools["Text"].Despawn(thisTransform);
	}

}
