/*
 * Camera rig that eases toward wantedPosition each late frame and looks at an offset point on its
 * parent. Enabling it plays the attached sound. Disabling it snaps it back to the pivot's
 * position, so the next use starts from there.
 */
using UnityEngine;

public class CameraAncientPower : MonoBehaviour {
	
	public Transform pivotInitialPosition;
	
	public Transform wantedPosition;

	private Transform thisTransform;
	
	public float duration = 1.0f;
	public float speed = 6.0f;
	
	private Transform player;
	public Vector3 targetLookAtOffset = new Vector3(0, 1f, 0);
	
	private AudioSource SFXAncientPower;
	
	void Awake () {
		thisTransform = transform;
		// The parent is taken to be the player and serves as the look-at target.
		player = thisTransform.parent;
		SFXAncientPower = GetComponent<AudioSource>();
	}
	
	// LateUpdate is called once per frame
	void LateUpdate () {
		
		thisTransform.position = Vector3.Lerp (thisTransform.position, wantedPosition.position, Time.deltaTime * speed);
		
		Vector3 lookAtPoint = player.TransformPoint(targetLookAtOffset);
		thisTransform.rotation = Quaternion.LookRotation (lookAtPoint - thisTransform.position, player.up);
		
	}
	
	void OnEnable () {
		SFXAncientPower.Play();	
	}
	
	void OnDisable () {
		thisTransform.position = pivotInitialPosition.position;
	}
	
}
