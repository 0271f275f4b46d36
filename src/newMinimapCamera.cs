/*
 * Places the camera over the player's X and Z while keeping its own height, at Start and on each
 * MoveMinimap call.
 */
using UnityEngine;

public class newMinimapCamera :MonoBehaviour {
	
	private Transform thisTransform;
	// Use this for initialization
	
	void Awake(){
		thisTransform=transform;
	}
	
	void Start () {
		MoveMinimap();
	}
	
	public void MoveMinimap () {
		thisTransform.position=new Vector3(GameManager.playerTransform.position.x,
			thisTransform.position.y,
			GameManager.playerTransform.position.z);
	}
}
