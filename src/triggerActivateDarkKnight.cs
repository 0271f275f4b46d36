/*
 * When a collider on layer 10 enters, flags a boss fight and freezes the player in idle combat
 * mode. It then reveals the listed meshes, plays the knight's idle animation, music track 6 and a
 * camera fade-in, and starts the cut scene half a second later. The public prepareForBattle
 * enables the knight's AI and the parent's nav agent, then destroys this trigger.
 */
using UnityEngine;
using System.Collections;

public class triggerActivateDarkKnight : MonoBehaviour {

	public DarkKnightAI 	enemyScript;
	
	public float			delay;

	private Transform thisTransform;
	
	private NavMeshAgent NavAgent;

	private MusicController musicScript;
	
	public GameObject[] 	meshesToShow;
	private int				totalMeshes;

	public CutScene			cutSceneScript;
	private PlayerMain playerScript;

	private void Awake() {
		thisTransform = transform;
		// The NavMeshAgent is read from the parent, so this trigger must sit under the knight's
		// object.
		NavAgent = thisTransform.parent.GetComponent<NavMeshAgent>();
		totalMeshes = meshesToShow.Length;
	}

	private void Start() {
		musicScript = GameObject.Find("Music Manager").GetComponent<MusicController>();
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}

	private void showEnemy() {
		enemyScript.enabled = true;
		enemyScript.startBattle();
		NavAgent.enabled = true;
		gameObject.active = false;
	}

	private IEnumerator startCutScene() {
		yield return new WaitForSeconds(0.5f);
		cutSceneScript.startCutScene();
	}

	public void prepareForCutScene() {
		for (int i = 0; i < totalMeshes; i++) {
			meshesToShow[i].active = true;
		}
		enemyScript.animation.CrossFade("idle1");
		musicScript.playMusic(6); // darknight theme
		playerScript.fadeCameraScript.CameraFadeIn();
		StartCoroutine(startCutScene());
	}

	public void prepareForBattle() {
		enemyScript.enabled = true;
		enemyScript.startBattle();
		NavAgent.enabled = true;

		// Destroy takes effect at the end of the frame; deactivating first removes the trigger at
		// once.
		gameObject.active = false;
		Destroy(gameObject);
	}
	
	private IEnumerator showEnemyDelay() {
		yield return new WaitForSeconds(delay);
		showEnemy();
	}
	
	private void preparePlayer() {
		// Disabling the PlayerMain component stops its Update calls.
		playerScript.enabled = false;
		playerScript.animation.Stop();
		playerScript.animation.CrossFade("combatMode1");
		playerScript.setCombatMode(true);
		playerScript.setState(PlayerMain.state.idle);
	}

	private void OnTriggerEnter(Collider coli) {
		if (coli.gameObject.layer == 10) { // player
			GameManager.bossFight = true;
			preparePlayer();
			prepareForCutScene();
		}
	}
}
