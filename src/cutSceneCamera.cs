/// <summary>
/// Each frame, after all Update calls, turns this object to face target, using its transform cached
/// in Awake.
/// </summary>
public class cutSceneCamera : UnityEngine.MonoBehaviour {
	public UnityEngine.Transform target;
	UnityEngine.Transform thisTransform;
	void Awake() {
		thisTransform = transform;
	}
	void LateUpdate() {
		thisTransform.LookAt(target);
	}
}
