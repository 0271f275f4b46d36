/*
 * Moves the player to destinationPoint when a layer-10 collider enters, then disables this
 * component.
 */
using UnityEngine;

public class DebugBoss : MonoBehaviour {
	
	public Transform destinationPoint;
	public Transform destinationCameraPoint;
	
	void OnTriggerEnter(Collider coli) {
		
		if(coli.gameObject.layer == 10) {
			
			GameManager.playerTransform.position = destinationPoint.position;
			
			enabled = false;
			
		}
		
	}
	
}
