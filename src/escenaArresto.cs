/*
 * On the first trigger entry by a layer-10 collider, turns on the cutscene camera's object,
 * disables the player script and moves the guard to its start point.
 */
using UnityEngine;

public class escenaArresto : MonoBehaviour {

	private	bool		sceneStarted;
	private	PlayerMain	playerScript;

	public	Transform	guardNPC;
	public	Transform	initialGuardPosition;

	public	Camera		camCutScene;

	void Start(){
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}


	void OnTriggerEnter(Collider coli){
		if(coli.gameObject.layer == 10){
			// Never reset, so the cutscene can start only once.
			if(!sceneStarted){
				sceneStarted = true;
				startCutScene();
			}
		}
	}

	void startCutScene(){
		camCutScene.gameObject.active = true;
		playerScript.enabled = false;
		guardNPC.position = initialGuardPosition.position;
	}



}
