/*
 * Refills the player's mana while something stays inside this trigger. Entering while not full
 * starts the particle emitters, a looping sound and an increaseMana call every 0.5 s that adds
 * manaToCharge, which is 5 mana per second at the defaults. When iveMaxMana reports full,
 * deactivateCharging stops all of it and plays SFXFull. If a camera is set, cameraMana replaces
 * CameraCollisions for the stay. The charging flag keeps leaving the trigger from playing the full
 * sound again.
 */
using UnityEngine;

public class ManaSource : MonoBehaviour {
	
	public Transform myCamera;
	
	private cameraMana newCamera;
	private CameraCollisions currentCamera;
	
	public ParticleEmitter[] objectsToActivate;
	private MyHealth myHealth;			
	int totalObjects;
	
	public AudioSource SFXMana;
	public AudioSource SFXFull;
	
	public float manaToCharge = 2.5f;
	
	private bool charging = false;
	
	void Awake(){
		totalObjects = objectsToActivate.Length;	
		if (myCamera != null) {
			newCamera = myCamera.GetComponent<cameraMana>();
			currentCamera = myCamera.GetComponent<CameraCollisions>();
		}
	}

	void Start(){
		myHealth = GameManager.playerTransform.GetComponent<MyHealth>();
	}
	
	// Functions
	void emitObjects(bool activate){
		for (int i=0;i<totalObjects;i++){			
			objectsToActivate[i].emit = activate;
		}
	}
	
	void increaseMana(){
		if (!myHealth.iveMaxMana()) {
			charging = true;
			myHealth.addMana(manaToCharge);
		} else {
			deactivateCharging();
		}
	}
	
	public void deactivateCharging(){
		charging = false;
		emitObjects(false);
		SFXMana.Stop();
		SFXFull.Play();
		CancelInvoke("increaseMana");
	}

	// Activate for Coli
	void OnTriggerEnter(Collider coli){
		if (!myHealth.iveMaxMana()) {
			charging = true;
			emitObjects(true);
			InvokeRepeating("increaseMana",0.5f,0.5f);
			SFXMana.Play();
			
			if (myCamera != null) {
				currentCamera.enabled = false;			
				newCamera.enabled = true;
			}
		}
	}
	
	// Activate for Coli
	void OnTriggerExit(Collider coli){
		if (charging) {
			deactivateCharging();
		} else {
			charging = false;
		}
		
		if (myCamera != null) {
			currentCamera.enabled = true;			
			newCamera.enabled = false;
		}
	}	
}
