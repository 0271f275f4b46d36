/*
 * Turns the object in local space from a virtual joystick while a finger is down, adding yaw and
 * pitch scaled by sensitivity and frame time. Enabling it resets both angles to zero, and the
 * clamp keeps pitch within ±60 degrees by default.
 */
using UnityEngine;

public class CameraHead : MonoBehaviour {
	
	private Transform thisTransform;
	
	public float sensitivityX = 80.5f;
	public float sensitivityY = 80.0f;
	
	public float minimumX = -360f;
	public float maximumX = 360f;
	
	public float minimumY = -60f;
	public float maximumY = 60f;
	
	public Joystick camJoystick;
	
	private float rotationX;
	private float rotationY;
	
	void Awake() {
		thisTransform = transform;
	}
	
	public void reAssignJoystick(Joystick newJoystick){
		camJoystick = newJoystick;
	}
	
	void OnEnable () {
		resetPosition();
	}
	
	// Update is called once per frame
	void Update () {
		 if (camJoystick.isFingerDown) {
        
            // E.g. x = 0.5 over a 0.02 s frame adds 0.5 × 80.5 × 0.02 ≈ 0.8 degrees of yaw.
            rotationX += camJoystick.position.x * sensitivityX * Time.deltaTime;
			rotationY += camJoystick.position.y * sensitivityY * Time.deltaTime;

            Adjust360andClamp();
 
            thisTransform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
            thisTransform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);
        }
	}
	
	public void resetPosition() {
		
		rotationX = 0;
		rotationY = 0;
		
		thisTransform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
		thisTransform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);
		
	}
	
	/// <summary>
	/// Wraps angles past ±360 by one turn before clamping. With the default X limits of ±360 the
	/// clamp leaves yaw unchanged, while pitch ends within ±60.
	/// </summary>
	void Adjust360andClamp() {
		
		if(rotationX < -360f){
			rotationX += 360f;
		} else if (rotationX > 360f){
			rotationX -= 360f;
		}
		
		if(rotationY < -360f){
			rotationY += 360f;
		} else if (rotationY > 360f){
			rotationY -= 360f;
		}
		
		// Restricciones de rotacion
        rotationX = Mathf.Clamp (rotationX, minimumX, maximumX);
		rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
		
	}
	
}
