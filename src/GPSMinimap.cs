using UnityEngine;
using System.Collections;

/// <summary>
/// Minimap pointer: turns toward the target on the horizontal plane and hides when close.
/// </summary>
public class GPSMinimap : MonoBehaviour {

	public float closestDistanceToHide = 750f;
	public Transform target;
	Transform thisTransform;
	MeshRenderer thisMeshRenderer;
	Vector3 newPos;

	void Awake () {
		thisTransform = transform;
		thisMeshRenderer = GetComponentInChildren<MeshRenderer>();
	}

	public void setTarget (Transform targetPos) {
		if (!thisMeshRenderer.enabled) thisMeshRenderer.enabled = true;
		// Keeps its own height so LookAt stays level.
		newPos = new Vector3 (targetPos.position.x, thisTransform.position.y, targetPos.position.z);
		target = targetPos;
	}

	public void disableTarget () {
		if (thisMeshRenderer.enabled) thisMeshRenderer.enabled = false;
		target = null;
		// setTarget does not re-enable this component; the caller must.
		this.enabled = false;
	}
	
	IEnumerator checkDistance () {
		float distanceToTarget = (newPos - thisTransform.position).sqrMagnitude;
		// Squared distance: 750 is about 27.4 units.
		if (distanceToTarget < closestDistanceToHide) { // si estoy en punto de mira, desactivo
			thisMeshRenderer.enabled = false;
		} else { // si no estoy cerca, lo activo
			thisMeshRenderer.enabled = true;
			thisTransform.LookAt (newPos);
		}
		yield return new WaitForSeconds (2f);
	}

	void LateUpdate () {
		if (target != null) {
			// newPos refreshes when x or z differs from it.
			if (target.position.x != newPos.x || target.position.z != newPos.z) { // solo ejecuta cuando el objetivo cambia
				setTarget (target); // reinicia
			}
		} else {
			return;
		}
		// Started every frame. The check runs before the 2 s wait, so it happens each frame.
		StartCoroutine ("checkDistance");
	}
}
