/*
 * Turns a menu character toward the camera and cross-fades its animations for combat, moving and
 * idle. The camera's position is taken once in Awake at the character's own height, so LookAt only
 * changes its yaw.
 */
using UnityEngine;

public class MainMenuWizardAnimation : MonoBehaviour {
	
	public Transform myCamera;
	
	// Character Controller object references
    private Transform thisTransform;
	private Vector3 cameraPos;

	// Use this for initialization
	void Awake() {
        thisTransform = this.transform;
		cameraPos = new Vector3(myCamera.position.x,thisTransform.position.y,myCamera.position.z);
	}
	
	// Functions
	public void changeToCombatMode(){	
		thisTransform.LookAt(cameraPos);
		animation.CrossFade("combatMode1");
	}
		
	public void changeToGo(){	
		animation.CrossFade("dodgeToRight");
	}
	
	public void changeToIdle(){	
		thisTransform.LookAt(cameraPos);
		animation.CrossFade("idle2");
	}
	
}
