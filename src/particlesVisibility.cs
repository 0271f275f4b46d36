/*
 * Turns emission on only while this object's renderer is visible to a camera, and off otherwise.
 */
using UnityEngine;

public class particlesVisibility : MonoBehaviour {
	private ParticleEmitter thisParticleEmitter;
	// Use this for initialization
	
	void Awake(){
		thisParticleEmitter=GetComponent<ParticleEmitter>();
	}
	
	void OnBecameVisible() {
		thisParticleEmitter.emit=true;
	}

	void OnBecameInvisible() {
		thisParticleEmitter.emit=false;
		
	}
}
