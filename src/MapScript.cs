/*
 * Places a map camera over the player's X and Z position while keeping the camera's own height. It
 * snaps there when enabled, or slides there over half a second through centerMap, and one-finger
 * drags pan it.
 */
using UnityEngine;
using System.Collections;

public class MapScript : MonoBehaviour {

	public Transform cameraMap;
	Transform player ;

	float camX, camY;
	
	Vector3 translate;

	Transform cameraMapTransform;

	void Awake () {
		// The player transform is read only once, so GameManager.playerTransform must already be
		// set when this Awake runs.
		player = GameManager.playerTransform;
		cameraMapTransform = cameraMap.GetComponent<Transform>();
	}

	public void centerMap(){
		translate = new Vector3 (player.position.x,cameraMapTransform.position.y, player.position.z);
		StartCoroutine("centerMapAnimation");
	}
	IEnumerator centerMapAnimation(){
		float elapsedTime = 0.0f;
		float time = 0.5f;
		Vector3 startPos = cameraMap.position;
		while(elapsedTime < time){
			// Lerp stops short of t=1; the camera is put on the target when the loop ends.
			cameraMap.position = Vector3.Lerp(startPos, translate, (elapsedTime / time));
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		cameraMap.position = translate;
	}
	public void centerMapNow(){
		translate = new Vector3 (player.position.x,cameraMapTransform.position.y, player.position.z);
		cameraMap.position = translate;
	}
	void OnEnable(){
		centerMapNow();
	}
	void Update () {
		if (Input.touchCount > 0){
			Touch touchZero = Input.touches[0];
			//jaga jagana biar ga ngegerakin kamera pas nekan menu
			//215 dan 1110
			
			if(touchZero.position.x < 215 || touchZero.position.x > 1110){
				return;
			}

			if(touchZero.phase == TouchPhase.Moved){
				// Translate works in the camera's local space, with the drag's X and Y becoming
				// local X and Y. The factor of -6 moves the view opposite to the finger.
				cameraMap.Translate((touchZero.deltaPosition*-6) * Time.deltaTime) ;
			}
		}
	}
}
