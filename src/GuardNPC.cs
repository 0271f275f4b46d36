/*
 * Patrols a looping waypoint path from the PathManager: each frame the guard walks along its local
 * forward axis at walkSpeed and turns toward the next waypoint on arrival, wrapping to the first.
 * It freezes while off-screen.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(SphereCollider))]
public class GuardNPC : MonoBehaviour {
	
	public PathManager pathContainer;
	
	private Transform thisTransform;
	public float walkSpeed = 2;
	private Transform[] waypoints;
	private int currentPoint;
	private int totalWaypoints;
	
	void OnBecameVisible (){
		enabled = true;
		animation.Play();
	}
	
	void OnBecameInvisible (){
		animation.Stop();
		enabled = false;
		rigidbody.Sleep();
	}
	
	void Awake (){
		rigidbody.Sleep();
		
		thisTransform = transform;
		waypoints = pathContainer.waypoints;
		totalWaypoints = waypoints.Length;
	}
	
	void Start (){
		thisTransform.LookAt (waypoints[0]);
	}
	
	void Update () {
		thisTransform.Translate(0,0,walkSpeed * Time.deltaTime);
		float dist = (waypoints[currentPoint].position - thisTransform.position).sqrMagnitude;
		// A squared distance under 9 means within 3 units, found without taking a square root.
		if(dist < 9){
			nextWaypoint();
		}
	}
	
	public void nextWaypoint (){
		currentPoint++;
		if(currentPoint >= totalWaypoints){
			currentPoint = 0;
		}
		thisTransform.LookAt (waypoints[currentPoint]);
	}
	
}
