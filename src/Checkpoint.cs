/*
 * When a layer-10 collider enters on any difficulty but heroic, stores this object and its first
 * child as the respawn point and camera point.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {
	
	private Transform thisTransform;
	public dbAccess db;
	public System.Data.IDataReader dbReturn;
	
	public int checkpointId = 1;
	
	private Transform cameraCheckpoint;
	
	void Awake () {
		thisTransform = transform;	
		cameraCheckpoint = thisTransform.GetChild(0).GetComponent<Transform>();
	}
	
	void OnTriggerEnter (Collider coli) {
		
		if(coli.gameObject.layer == 10 && GameManager.difficulty != GameManager.gameDifficulty.heroic) {
			
			// Skips the update when the stored checkpoint already sits at this position, so
			// re-entering changes nothing.
			if(GameManager.lastCheckpoint.position != thisTransform.position) {
			
				GameManager.lastCheckpoint = thisTransform;
				GameManager.lastCameraCheckpoint = cameraCheckpoint;
				
				GameManager.checkpointToLoad = checkpointId;
			
			}
			
		}	
		
	}
	
}
