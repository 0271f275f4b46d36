// Stand-in for the Camera Path Bezier plug-in: flies its object along bezier control points over pathTime seconds.
// Host side: CameraPathBezier.points holds the control points (none: the object stays put for pathTime).
using System.Collections;
using UnityEngine;

public class CameraPathBezier : MonoBehaviour {
	public Transform target;
	public Transform[] points;
}

public class CameraPathBezierAnimator : MonoBehaviour {
	public CameraPathBezier bezier;
	public float pathTime;

	public void Play() { StartCoroutine(Fly()); }

	IEnumerator Fly() {
		for (float t = 0f; t < pathTime; t += Time.deltaTime) {
			Place(t / pathTime);
			yield return null;
		}
		Place(1f);
	}

	// At fraction f of the curve, looking at the target if there is one.
	void Place(float f) {
		if (bezier == null) return;
		Transform[] points = bezier.points;
		if (points != null && points.Length > 0) {
			Vector3[] p = new Vector3[points.Length];
			for (int i = 0; i < p.Length; i++) p[i] = points[i].position;
			for (int n = p.Length - 1; n > 0; n--)
				for (int i = 0; i < n; i++) p[i] = p[i] + (p[i + 1] - p[i]) * f;
			transform.position = p[0];
		}
		if (bezier.target != null) transform.LookAt(bezier.target);
	}
}
