/*
 * Runs a camera-path cutscene. startCutScene switches to this camera, turns off the player's main,
 * head and UI cameras and the player script, then plays the path. After the path time plus three
 * seconds, or after three touch starts when skipping is allowed, endCutScene restores control
 * unless returnControl is false. A dialog can start half a second later. changeFocus retargets the
 * path after changeTargetOn seconds.
 */
using UnityEngine;
using System.Collections;

public class CutScene : MonoBehaviour {

	public float 				changeTargetOn = 10f;
	public bool 				returnControl = true;
	public bool 				cannotSkip;
	
	public Transform			changeTarget;

	private int 				touches;

	private PlayerMain 			playerScript;
	
	private Camera 				thisCamera;
	private Camera				mainCamera;
	private Camera				headCamera;
	private Camera				UICamera;
	
	public DialogManager			dialogManagerScript;
	
	public CameraPathBezierAnimator	cameraPathScript;

	void Awake (){
		thisCamera = GetComponent<Camera>();
	}
	
	// Use this for initialization
	void Start () {
		
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		
		mainCamera = playerScript.getMainCameraObj();
		headCamera = playerScript.getHeadCameraObj();
		UICamera = playerScript.getUICameraObj();

		// Update only runs while a scene plays, because startScene enables it to count skip
		// touches.
		enabled = false;
		
	}
	
	void Update() {
	 	if(Input.touchCount > 0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began && !cannotSkip) {
				touches++;
				if(touches >= 3) {
					StopCoroutine("startScene");
					StopCoroutine("changeFocus");
					endCutScene();
				}
			}
		}
	}
	
	void enableCameras(bool valor) {
		
		mainCamera.enabled = valor;
		UICamera.enabled = valor;
		
	}
	
	IEnumerator startScene() {
		
		enabled = true;
		
		cameraPathScript.Play();
		
		if(changeTarget != null) {
			StartCoroutine("changeFocus");	
		}
		
		yield return new WaitForSeconds(cameraPathScript.pathTime);
		
		yield return new WaitForSeconds(3);
		
		endCutScene();
		
	}
	
	IEnumerator changeFocus() {
		
		yield return new WaitForSeconds(changeTargetOn);
		
		cameraPathScript.bezier.target = changeTarget;
		
	}
	
	public void startCutScene() {
		
		thisCamera.enabled = true;
		
		enableCameras(false);
		headCamera.enabled = false;
		playerScript.enabled = false;
		
		StartCoroutine("startScene");
			
	}
	
	public void endCutScene() {
		
		enabled = false;
		
		// With returnControl false, this camera stays active and the player script stays disabled.
		if(!returnControl) { return; }
		
		thisCamera.enabled = false;
		
		playerScript.fadeCameraScript.CameraFadeOutImmediate();
		
		enableCameras(true);
		
		if(dialogManagerScript != null) {
			
			// When a dialog is set, the player script stays disabled here, and the dialog starts
			// after a 0.5 s delay.
			playerScript.fadeCameraScript.CameraFadeIn();
			StartCoroutine("startDialog");
			
		} else {
			playerScript.enabled = true;
		}
		
	}
	
	IEnumerator startDialog() {
		
		yield return new WaitForSeconds(0.5f);
		
		dialogManagerScript.startDialog();
		
	}
	
}
