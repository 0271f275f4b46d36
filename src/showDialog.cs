/*
 * When a collider on layer 10 enters this trigger, fades the player's camera in and, half a second
 * later, starts the dialog on dialogManagerScript.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class showDialog : MonoBehaviour {
	
	 PlayerMain playerScript;
	
	public DialogManager dialogManagerScript;
	
	void Start() {
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}
	
	IEnumerator startDialog() {
		yield return new WaitForSeconds(0.5f);
		dialogManagerScript.startDialog();
	}
	
	void OnTriggerEnter(Collider coli) {
		if (coli.gameObject.layer == 10) {
			playerScript.fadeCameraScript.CameraFadeIn();
			StartCoroutine("startDialog");
		}
	}
}
