using UnityEngine;
using System.Collections;

/// <summary>
/// While the player is inside this trigger, a splash effect bursts at a random child point every
/// interval seconds.
/// </summary>
public class MagmaSplash : MonoBehaviour {
	
	public float interval = 6.0f; // How long to explode again
	
	public AudioClip SFX;
	
	private Transform[] points;
	private int totalPoints;
	
	public Transform splashEffect;
	
	// Character Controller object references
    private Transform thisTransform;
	
	void Awake () {
        thisTransform = this.transform;
		
		// Load the spawn points
		points = thisTransform.GetComponentsInChildren<Transform>();
		
		// GetComponentsInChildren includes this transform at index 0; the children are 1..Length-1.
		totalPoints = points.Length;
	}	

	// Coroutines
	IEnumerator startSplash(){
		while (true) {
			yield return new WaitForSeconds(interval);
			int rndPos = Random.Range(1,totalPoints);
			Vector3 newPos = points[rndPos].position;
			
			if (newPos != thisTransform.position) { // To avoid spawning in the magma's exact position
				Transform newExplosion = Instantiate(splashEffect,newPos,Quaternion.identity) as Transform;
				if (SFX != null) {
					AudioSource.PlayClipAtPoint(SFX,points[rndPos].position,1.0f);
				}
				// Each splash instance is destroyed 4 seconds after it appears.
				Destroy(newExplosion.gameObject,4);
			}
		}
	}
	
	// Activate for Coli
	void OnTriggerEnter(Collider coli){
		// Only spawn effect when the player steps inside the building
		if (coli.gameObject.layer == 10) {
			// Started by name so that OnTriggerExit can stop it by the same name.
			StartCoroutine("startSplash");
		}
	}
	
	void OnTriggerExit(Collider coli){
		if (coli.gameObject.layer == 10) {
			StopCoroutine("startSplash");
		}
	}
	
}
