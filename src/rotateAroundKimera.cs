/*
 * Orbits this object around target's position about the world up axis at speed degrees per second,
 * and turns it to face the target every frame.
 */
using UnityEngine;

public class rotateAroundKimera : MonoBehaviour {
    public Transform target;
    public float speed = -10f;

    private Transform thisTransform;

    private void Awake() {
        thisTransform = transform;
    }

    private void Update() {
        thisTransform.RotateAround (target.position, Vector3.up, speed * Time.deltaTime);

        thisTransform.LookAt (target.position);
    }
}
