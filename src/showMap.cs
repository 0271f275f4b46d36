/*
 * Runs the full-screen map. bringMap claims the shared canOverlayWindow flag, swaps the UI camera
 * for the overlay camera and starts effectMapIn. effectMapIn resets the zoom, disables the player
 * script, places the face icon, turns on the map camera and MapScript, and after half a second
 * turns off the main and minimap cameras. closeMap undoes this and releases the flag. The zoom
 * buttons move the orthographic size by valueZoom between maxZoomIn and maxZoomOut, animated by
 * coroutines that step zoomSpeed per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class showMap : MonoBehaviour {

	Camera HUDMinimapCamera;
	GameObject UICamera;
	Camera overlayCamera;
	
	public Transform cameraMap;
	public Transform iconPlayerFace;
	public AudioClip SFXClick;
	public AudioClip SFXError;
	public UIPanelManager mPanel;
	
	int totalObjectsToHide;
	Camera cameraMapObj;
	MapScript mpScript;
	PlayerMain playerScript;
	Transform cameraMapTransform;
	Camera mainCamera;
	
	/// <summary>
	/// Read from the map camera in Awake, then set to 130 on every level load; effectMapIn opens
	/// the map at this size and resetEffect steers back to it.
	/// </summary>
	float defaultOrthographicSize;
	float newZoom;
	public float valueZoom = 20;
	public float maxZoomIn = 30;
	public float maxZoomOut = 400;
	/// <summary>
	/// Applied per frame, so zoom speed depends on frame rate. From size 130, zoomIn targets 110
	/// and zoomInEffect stops after 14 frames at 109.
	/// </summary>
	float zoomSpeed = 1.5f;

	void Awake() {
		cameraMapObj = cameraMap.GetComponent<Camera>();
		mpScript = GetComponent<MapScript>();
		cameraMapTransform = cameraMapObj.GetComponent<Transform>();
		defaultOrthographicSize = cameraMapObj.orthographicSize;
	}
	
	void OnLevelWasLoaded(int level) {
		defaultOrthographicSize = 130f;
	}
	
	void Reset() {
		// A zoom still running would step against the reset, so neither would end.
		StopCoroutine("zoomInEffect");
		StopCoroutine("zoomOutEffect");
		StartCoroutine("resetEffect");
		centerMap();
	}
	

	IEnumerator resetEffect() {
		while(cameraMapObj.orthographicSize != defaultOrthographicSize) {
			if (cameraMapObj.orthographicSize < defaultOrthographicSize) {
				cameraMapObj.orthographicSize += zoomSpeed;
			}
			else {
				cameraMapObj.orthographicSize -= zoomSpeed;
			}
			yield return null;
		}
	}

	
	IEnumerator zoomInEffect() {
		while(cameraMapObj.orthographicSize > newZoom ) {
			cameraMapObj.orthographicSize -= zoomSpeed;
			yield return null;
		}
		
	}
	
	IEnumerator zoomOutEffect() {
		 while(cameraMapObj.orthographicSize < newZoom ) {
			cameraMapObj.orthographicSize += zoomSpeed;
			yield return null;
		}
	}
	
	void zoomIn() {
		float zoom = cameraMapObj.orthographicSize - valueZoom;
		// At size 45 the target would be 25, below maxZoomIn 30, so only the error sound plays.
		if (zoom >= maxZoomIn) {
			playClickSFX();
			newZoom = zoom;
			// Stopping the reset keeps it from stepping the size against this zoom.
			StopCoroutine("resetEffect");
			StartCoroutine("zoomInEffect");	
		}
		else {
			playErrorSFX();
		}
	}
	
	void zoomOut() {
		float zoom = cameraMapObj.orthographicSize + valueZoom;
		if (zoom <= maxZoomOut) { 
			playClickSFX();
			newZoom = zoom;
			StopCoroutine("resetEffect");
			StartCoroutine("zoomOutEffect");
		}
		else {
			playErrorSFX();	
		}
	}
	
	void playErrorSFX() {
		AudioSource.PlayClipAtPoint(SFXError, GameManager.playerTransform.position, 0.25f);		
	}
	
	void playClickSFX() {
		AudioSource.PlayClipAtPoint(SFXClick, GameManager.playerTransform.position, 0.1f);					
	}
	
	void centerMap() {
		playClickSFX();
		mpScript.centerMap();
	}
	
	void Start() {
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		// Looked up by name, so objects with these names must exist when Start runs.
		UICamera = GameObject.Find("UI Camera");
		overlayCamera = GameObject.Find("Overlay Camera").GetComponent<Camera>();
		mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		HUDMinimapCamera = GameObject.Find("new Minimap Camera").GetComponent<Camera>();
	}
	
	IEnumerator effectMapIn() {
		
		cameraMapObj.orthographicSize = defaultOrthographicSize;
		playerScript.enabled = false;
		
		//setting head position
		Vector3 newPos = new Vector3(GameManager.playerTransform.position.x, cameraMapTransform.position.y - 3, GameManager.playerTransform.position.z);
		// The icon sits at the player's x and z, three units below the map camera.
		iconPlayerFace.position = newPos;
		
		//resetting rotation for head icon
		iconPlayerFace.eulerAngles = new Vector3(0,0,0);
		
		
		cameraMapObj.camera.enabled = true;
		mpScript.enabled = true;
		mPanel.BringIn("Legend");
		
		yield return new WaitForSeconds(0.5f);

		mainCamera.enabled = false;
		HUDMinimapCamera.enabled = false;
		
	}
	
	//called from MapIcon
	public void bringMap() {
		if (GameManager.canOverlayWindow) {
			UICamera.active = false;	
			// Cancels a pending disable from a recent closeMap, which would otherwise switch the
			// overlay camera off after the map reopened.
			StopCoroutine("disableOverlayCamera");
			overlayCamera.enabled = true;
			playerScript.hideVerticalJoystick();
			GameManager.canOverlayWindow = false;

			AudioSource.PlayClipAtPoint(SFXClick, GameManager.playerTransform.position,0.1f);
			StartCoroutine("effectMapIn");
				
		}
	}
	
	IEnumerator disableUICamera() {
		yield return new WaitForSeconds(0.5f);
		UICamera.active = false;
	}
	
	IEnumerator disableOverlayCamera() {
		yield return new WaitForSeconds(0.5f);
		overlayCamera.enabled = false;	
	}
	
	
	//called from UI
	public void closeMap() {
		
		// A map shut within its first half second must not turn the cameras off afterwards.
		StopCoroutine("effectMapIn");
		HUDMinimapCamera.enabled = true;
		mainCamera.enabled = true;
		
		UICamera.active = true;
		StartCoroutine("disableOverlayCamera");
		GameManager.canOverlayWindow = true;
		playClickSFX();
		
		// A dead player's script stays disabled.
		if (!playerScript.imDead) {
			playerScript.enabled = true;
		}
		
		mPanel.Dismiss();
		
		
		cameraMapObj.camera.enabled = false;
		mpScript.enabled = false;
	}	
	
} //end showMap
