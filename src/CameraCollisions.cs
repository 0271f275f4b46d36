/*
 * Follow camera that each LateUpdate picks a spot behind and above the current target and replaces
 * that spot when raycasts against layer 8 hit. It then eases toward the spot and looks at an
 * offset point on the target. Public methods swap the followed pivot and the fallback collision
 * point for backward, forward and strafe movement. hayColision carries one frame's hit result into
 * the near-plane adjustment.
 */
using UnityEngine;
using System.Collections;

public class CameraCollisions : MonoBehaviour {
	
	public Transform target;
	
	public Transform colisionPosition;
	public Transform walkingBackPosition;
	
	private PlayerMain playerScript;

    public float distance = 5f;
    public float height = 3f;
    public float damping = 3f;
    public float rotationDamping = 10f;

    public Vector3 targetLookAtOffset = new Vector3(0,1,0);

    private Transform thisTransform;
	private bool hayColision;
	
 	public float bumperDistanceCheck = 6f; // length of bumper ray
 	public float bumperCameraHeight = 1f;  // adjust camera height while bumping
 	public Vector3 bumperRayOffset = new Vector3( 0f , 2f , 0f );

    /// <summary>
    /// Bit mask that selects only layer 8 for the bumper raycasts.
    /// </summary>
    private LayerMask wallMask = 1 << 8; 
	
 	public float fixClippingDistance = 2.5f;
	private RaycastHit hit;
	
	private Vector3 wantedPosition;
	
	private Transform headBackward;
	private Transform headFront;
	
	public Transform getTransform() {
		
		return thisTransform;	
		
	}
	
	/// <summary>
	/// When running backward the camera follows the rear pivot, and wall hits move it to the
	/// backward head point instead of the front one.
	/// </summary>
	public void changeRunningBackwardPivot() {
		
		target = walkingBackPosition;
		colisionPosition = headBackward;
		
	}
	
	public void changeRunningForwardPivot() {
		
		target = GameManager.playerTransform;
		colisionPosition = headFront;
		
	}
	
	public Transform strafeRightPosition;
	public Transform strafeLeftPosition;
	
	public void changeRunningStrafeRightPosition() {
		
		target = strafeRightPosition;
		colisionPosition = headFront;
		
	}
	
	public void changeRunningStrafeLeftPosition() {
		
		target = strafeLeftPosition;
		colisionPosition = headFront;
		
	}
	
	/// <summary>
	/// True whenever the camera follows a pivot other than the player, which is the backward and
	/// strafe modes.
	/// </summary>
	public bool needToRotate() {
		if(target != GameManager.playerTransform) {
			return true;
		} else {
			return false;	
		}
		
	}
	
	Hashtable shakeParamsLow = new Hashtable();
	Hashtable shakeParamsVeryLow = new Hashtable();
	
	void Awake() {
		thisTransform = transform;
		
		shakeParamsLow.Add("x", 1f);
        shakeParamsLow.Add("y", 1f);
        shakeParamsLow.Add("time", 0.5f);
		
		shakeParamsVeryLow.Add("x", 0.25f);
        shakeParamsVeryLow.Add("y", 0.25f);
        shakeParamsVeryLow.Add("time", 0.5f);
		
	}
	
	// Use this for initialization
	void Start () {
		target = GameManager.playerTransform;
		playerScript = target.GetComponent<PlayerMain>();
		// Each named object must exist in the scene when Start runs, because the result of Find is
		// used directly.
		colisionPosition = GameObject.Find("Head Camera").GetComponent<Transform>();
		headFront = colisionPosition;
		
		walkingBackPosition = GameObject.Find("Pivot Walking Back").GetComponent<Transform>();
		headBackward = GameObject.Find("Head Backward").GetComponent<Transform>();
		strafeLeftPosition = GameObject.Find("Pivot Strafe Left").GetComponent<Transform>();
		strafeRightPosition = GameObject.Find("Pivot Strafe Right").GetComponent<Transform>();
	}
	
	/// <summary>
	/// A wall behind the target within bumperDistanceCheck, or beside it within
	/// fixClippingDistance, moves the camera to the fixed collision point rather than to the hit.
	/// </summary>
	private void checkFrontCollisions() {
		
        Vector3 backward = target.TransformDirection(Vector3.back);
		
        if( Physics.Raycast( target.TransformPoint( bumperRayOffset ) , backward , bumperDistanceCheck, wallMask.value)) {
            wantedPosition = colisionPosition.position;
			hayColision = true;
        }
		
		// cannot be abs because of the local side of the player
		Vector3 left = target.TransformDirection(Vector3.left);
		
		if(Physics.Raycast(target.TransformPoint(bumperRayOffset), left, fixClippingDistance, wallMask.value)) {
			wantedPosition = colisionPosition.position;
			hayColision = true;
		}
		
		Vector3 right = target.TransformDirection(Vector3.right);
		
		if(Physics.Raycast(target.TransformPoint(bumperRayOffset), right, fixClippingDistance, wallMask.value)) {
			wantedPosition = colisionPosition.position;
			hayColision = true;
		}
		
	}
	
	/// <summary>
	/// When walking back, the camera goes to the actual ray hit point, so it stops at the wall
	/// behind the target.
	/// </summary>
	private void checkRearCollisions() {
        Vector3 backward = target.TransformDirection(Vector3.back);
		
        if( Physics.Raycast( target.TransformPoint( bumperRayOffset ) , backward , out hit , bumperDistanceCheck , wallMask.value )) {
			wantedPosition = hit.point;
			hayColision = true;
        }
	}
	
	/// <summary>
	/// A collision drops the near plane to 0.2. Without one, the plane returns to 1 only once the
	/// squared distance to the target exceeds 10, about 3.16 units.
	/// </summary>
	private void fixClippingPlanes() {
		
		if(hayColision) {
			if(camera.nearClipPlane != 0.2f) {
				camera.nearClipPlane = 0.2f;
			}
		} else {
			if(camera.nearClipPlane != 1f) {
				float distanceToPlayer = (thisTransform.position - target.position).sqrMagnitude;
				if(distanceToPlayer > 10) {
					camera.nearClipPlane = 1f;
				}	
				}
		}
		
	}
	
	// LateUpdate is called once per frame
	void LateUpdate () {
		
		// pivot position
        wantedPosition = target.TransformPoint( 0 , height , -distance );
		
		// The default spot is (0, height, -distance) in target space, e.g. (0,3,-5). Rear checks
		// may replace it while walking back, and front and side checks otherwise.
		if(playerScript.playerState == PlayerMain.state.walkingBack) {
			
			checkRearCollisions();
			
		} else {
			
			checkFrontCollisions();
			
		}
		
		fixClippingPlanes();

        // smoothly update camera position
        thisTransform.position = Vector3.Lerp(thisTransform.position, wantedPosition, Time.deltaTime * damping);

        // look toward player
        Vector3 lookAtPoint = target.TransformPoint( targetLookAtOffset );
        thisTransform.rotation = Quaternion.LookRotation (lookAtPoint - thisTransform.position, target.up);
		
		hayColision = false;
    }
	
	public void shakeLow() {
		
		// A near plane of exactly 0.2 means fixClippingPlanes found a wall, so the smaller shake
		// is used.
		if(camera.nearClipPlane == 0.2f) {
			iTween.ShakePosition(gameObject, shakeParamsVeryLow);
		} else {
			 iTween.ShakePosition(gameObject, shakeParamsLow);
		}
        
	}
	
	/// <summary>
	/// Tunnel settings: the camera sits 2 back and 1 up, and a 1-unit rear ray is cast from 1 unit
	/// up. DefaultValues restores the initial values.
	/// </summary>
	public void ChangeToCameraTunel() {
		
		height = 1f;
    	distance = 2f;
    	bumperDistanceCheck = 1f;
    	bumperRayOffset = new Vector3( 0f , 1f , 0f );
		
	}
	
	public void DefaultValues() {
		
		height = 3f;
    	distance = 5f;
    	bumperDistanceCheck = 6f;
    	bumperRayOffset = new Vector3( 0f , 2f , 0f );
		
	}
	
}
