using UnityEngine;

/// <summary>
/// Ambient NPC walking her route in a loop. optimizeNPC (on her renderer child) switches this
/// component off while she is off screen, which stops her walk.
/// </summary>
public class NPCFemale : MonoBehaviour {
	
	// Walked in order and looped; with none she stays in place.
	public Transform[] waypoints;
	public float walkSpeed = 1;
	
	private Transform thisTransform;
	private int currentPoint;
	private int totalWaypoints;
	
	void Awake (){
		thisTransform = transform;
		totalWaypoints = waypoints.Length;
	}
	
	void Start (){
		if(totalWaypoints > 0){
			thisTransform.LookAt (waypoints[0]);
		}
	}
	
	/// <summary>
	/// Same walk as GuardNPC: forward along her facing, on to the next point within 3 units.
	/// </summary>
	void Update () {
		if(totalWaypoints == 0){
			return;
		}
		thisTransform.Translate(0,0,walkSpeed * Time.deltaTime);
		if((waypoints[currentPoint].position - thisTransform.position).sqrMagnitude < 9){
			currentPoint++;
			if(currentPoint >= totalWaypoints){
				currentPoint = 0;
			}
			thisTransform.LookAt (waypoints[currentPoint]);
		}
	}
	
}
