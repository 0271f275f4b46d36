// Stand-in for iTween: ShakePosition only, shaking an object's local position for a time and then putting it back.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	Vector3 rest;
	bool shaking;

	// args: "x" and "y" the amplitude, "time" the seconds; a new shake replaces a running one.
	public static void ShakePosition(GameObject target, Hashtable args) {
		iTween tween = target.GetComponent<iTween>();
		if (tween == null) tween = target.AddComponent<iTween>();
		if (!tween.shaking) tween.rest = target.transform.localPosition;
		tween.StopAllCoroutines();
		tween.StartCoroutine(tween.Shake(Arg(args, "x"), Arg(args, "y"), Arg(args, "time")));
	}

	static float Arg(Hashtable args, string key) {
		return args.Contains(key) ? System.Convert.ToSingle(args[key]) : 0f;
	}

	IEnumerator Shake(float x, float y, float time) {
		shaking = true;
		for (float t = 0f; t < time; t += Time.deltaTime) {
			float left = 1f - t / time;
			transform.localPosition = rest + new Vector3(Random.Range(-x, x) * left, Random.Range(-y, y) * left, 0f);
			yield return null;
		}
		transform.localPosition = rest;
		shaking = false;
	}
}
