using UnityEngine;

public class event1 : MonoBehaviour {
	public	Transform	MusicControllerObject;
	public	Transform[]	objectsToActivate;
	private	MusicController	MusicControllerScript;

	private	int	totalObjects;

	private	EnemyAI[]	scriptsToActivate;

	void Awake(){
		totalObjects = objectsToActivate.Length;
		scriptsToActivate = new EnemyAI[totalObjects];

		// Get all EnemyAI of all objects to Activate
		for(int i = 0; i < totalObjects; i++){
			// Every object needs an EnemyAI, or activateEvent fails on the null entry.
			scriptsToActivate[i] = objectsToActivate[i].GetComponent<EnemyAI>();
		}
	}

	// "Music Manager" comes with the Managers prefab, after the level's objects wake.
	void Start(){
		MusicControllerObject = GameObject.Find("Music Manager").transform;
		MusicControllerScript = MusicControllerObject.GetComponent<MusicController>();
	}

	void activateEvent(){
		for(int i = 0; i < totalObjects; i++){
			scriptsToActivate[i].enabled = true;
		}
		MusicControllerScript.playMusic(4);
		// Destroying the trigger makes the event fire only once.
		Destroy(gameObject);
	}

	void OnTriggerEnter(Collider coli){
		if(coli.gameObject.layer == 10){
			activateEvent();
		}
	}

}
