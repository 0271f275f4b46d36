/*
 * Scrolls the object upward at speed units per second while enabled. It starts disabled until
 * activate is called.
 */
using UnityEngine;

public class CreditsRoll : MonoBehaviour {
	
	public float speed = 1;
	public float verticalLimit = 43;
	public float resetPos = -25;
	
	private Transform thisTransform;
	
	void Awake() {
		thisTransform = transform;
		enabled = false;
	}
	
	public void activate() {
		enabled = true;	
	}
	
	public void deactivate() {
		enabled = false;
	}
	
	public void reset() {
		thisTransform.localPosition = new Vector3(0, resetPos, 0);
	}
	
	void Update() {
		
		// Past the limit it jumps to the negative limit, e.g. above 43 it restarts at -43, not at
		// resetPos.
		if(thisTransform.localPosition.y > verticalLimit) {
			
			thisTransform.localPosition = new Vector3(0, -verticalLimit, 0);
			
		} else {
			
			thisTransform.Translate(0, speed*Time.deltaTime, 0);
			
		}
		
	}
	
}
