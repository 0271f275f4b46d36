/*
 * Turns rotor about its x axis at 8 degrees per second in the negative direction, and Update runs
 * only while this object's renderer is visible.
 */
using UnityEngine;

public class rotateMill : MonoBehaviour {
    public Transform rotor;

    void OnBecameVisible() {
        enabled = true;
    }

    void OnBecameInvisible() {
        enabled = false;
    }

    private void Update() {
        rotor.Rotate (Time.deltaTime * -8f, 0, 0);
    }
}
