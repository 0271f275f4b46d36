/*
 * Spins the object about its Y axis at rotationSpeed degrees per second.
 */
using UnityEngine;

public class rotateLoadingSprite : MonoBehaviour {
    public float rotationSpeed = 90f;
    Transform thisTransform;
    Vector3 vectorRotation;

    void Awake () {
        thisTransform = transform;
        // Built once here, so changing rotationSpeed after Awake has no effect.
        vectorRotation = new Vector3 (0f, rotationSpeed, 0);
    }
    // Update is called once per frame
    void Update ()
    {
        thisTransform.Rotate (vectorRotation * Time.deltaTime);
    }
}
