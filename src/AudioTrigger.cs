/*
 * Plays the attached audio source while a layer-10 collider is inside the sphere trigger, starting
 * it on entry and stopping it on exit.
 */
using UnityEngine;

[RequireComponent (typeof (SphereCollider))]
[RequireComponent (typeof (AudioSource))]

public class AudioTrigger : MonoBehaviour {

	private AudioSource audioSource;

	// Use this for initialization
	void Awake () {
		audioSource = GetComponent<AudioSource>();
	}
	
	void OnTriggerEnter (Collider coli) {
		
		if(coli.gameObject.layer == 10 && audioSource != null) {
			audioSource.Play();	
		}
		
	}
	
	void OnTriggerExit(Collider coli) {
		
		if(coli.gameObject.layer == 10 && audioSource != null) {
			audioSource.Stop();	
		}
		
	}
	
}
