/*
 * Sends the player to another level on entering this trigger. It resets the checkpoint and plays
 * an optional sound. If the player has a game controller, it stores a save request for the
 * destination at checkpoint 0, then fades and loads build index 2 half a second later. In the
 * editor the destination is the levelToLoad field; in builds it is the current level plus one.
 */
using UnityEngine;
using System.Collections;

public class portalTeleport : MonoBehaviour {

	public int levelToLoad;
	private PlayerMain playerScript;
	private Transform playerTransform;
	public FadeScript fadeCameraObject;
	public AudioClip SFX;
	void Start () {
		playerTransform=GameManager.playerTransform;
		playerScript=playerTransform.GetComponent<PlayerMain>();
		// Falls back to an object named Fade Script when none is assigned.
		if(fadeCameraObject==null)
			fadeCameraObject=GameObject.Find("Fade Script").GetComponent<FadeScript>();
	}
	
	
	void OnTriggerEnter(Collider coli){
		if(coli.gameObject.layer==10){ //player
			GameManager.checkpointToLoad=0;
			if(SFX!=null){
				AudioSource.PlayClipAtPoint(SFX, GameManager.playerTransform.position,0.4f);
			}
			if(Application.isEditor){
				//for in editor testing
				fadeCameraObject.CameraFadeIn();
				if(playerScript.gameController!=null){
					int sceneToSave=levelToLoad;
					playerScript.gameController.setUpdateWhenLoading(true);
					playerScript.gameController.setSceneToSave(sceneToSave);
					playerScript.gameController.setCheckpointToSave(0);
					playerScript.gameController.setLevelToLoad(sceneToSave);
					playerScript.gameController.setSavedGame(false);
					playerScript.gameController.setLoadFromMainMenu(false);
					playerScript.gameController.setDestroyObjects(false);
					StartCoroutine("loadDelay");
				}
			}else{
				//load the next level
				if(playerScript.gameController!=null){
					// For example, leaving level 3 sends the player to level 4.
					int sceneToSave=WhenLevelLoads.levelLoaded+1;
					playerScript.gameController.setUpdateWhenLoading(true);
					playerScript.gameController.setSceneToSave(sceneToSave);
					playerScript.gameController.setCheckpointToSave(0);
					playerScript.gameController.setLevelToLoad(sceneToSave);
					playerScript.gameController.setSavedGame(false);
					playerScript.gameController.setLoadFromMainMenu(false);
					playerScript.gameController.setDestroyObjects(false);
					StartCoroutine("loadDelay");
				}
			}
		}
	}
	
	/// <summary>
	/// The half-second wait gives the fade time to run before the scene changes.
	/// </summary>
	public IEnumerator loadDelay(){
		fadeCameraObject.CameraFadeIn();
		yield return new WaitForSeconds(0.5f);
		Application.LoadLevel(2);
	}

}
