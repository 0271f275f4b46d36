/*
 * Spins the object about its local Y axis at 180 degrees per second, one full turn every two
 * seconds.
 */
using UnityEngine;

public class rotateIconQuest : MonoBehaviour {

    private Transform thisTransform;
    private void Awake() {
        thisTransform = transform;
    }

    void Update() {
        thisTransform.localEulerAngles += new Vector3 (0f, 180f * Time.deltaTime, 0);
    }
}
