/*
 * Places this object at the player transform and aims it at a point offset from the player when
 * updatePosition and updateRotation are called.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour {

	Transform thisTransform;
	Transform target;
	public Vector3 targetLookAtOffset = new Vector3(0,1,0);

	void Awake () {
		thisTransform = GetComponent<Transform>();
	}
	
	void Start () {
		target = GameManager.playerTransform;
	}
	
	public void updatePosition () {
		thisTransform.position = target.position;
	}

	public void updateRotation () {
		// The offset is in the target's local space, so (0,1,0) looks one unit along the target's
		// up axis.
		Vector3 worldTargetLookAt = target.TransformPoint (targetLookAtOffset);
		thisTransform.rotation = Quaternion.LookRotation(worldTargetLookAt - thisTransform.position, target.up);
	}
}
