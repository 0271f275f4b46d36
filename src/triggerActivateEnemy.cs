/*
 * After a two-second grace from Start, a collider on layer 10 entering this trigger starts the
 * skeleton's battle. This happens at once when delay is 0, or after delay seconds otherwise. The
 * reveal hides the listed objects, renderers and traps, plays the optional vanish and door-close
 * effects, and deactivates this trigger.
 */
using UnityEngine;
using System.Collections;

public class triggerActivateEnemy : MonoBehaviour {

	public SkeletonAI 		enemyScript;
	
	public AudioClip 		SFXVanish;

    public Animation        closeDoor;
    public AudioClip        SFXCloseDoor;

	private Transform thisTransform;
	
	public float			delay;
	public GameObject[]		deactivateObjects;
	public SkinnedMeshRenderer[]		deactivateSkinnedMeshRenderer;
	public ActivateTrap[]	deactivateTrap;
	private int				totalObjectsToDeactivate;
	
	/// <summary>
	/// Stays false for two seconds after Start, so entries during that time are ignored.
	/// </summary>
	private bool			objectActive;

	private void Awake() {
		objectActive = false;
		thisTransform = transform;
		totalObjectsToDeactivate = deactivateObjects.Length;
	}
	
	private void Start() {
		StartCoroutine(activateDelay());
	}
	
	private IEnumerator activateDelay() {
		yield return new WaitForSeconds(2.0f);
		objectActive = true;
	}
	
	private void showEnemy() {
		// One count drives all three arrays, so deactivateSkinnedMeshRenderer and deactivateTrap
		// need at least as many entries as deactivateObjects.
		if (totalObjectsToDeactivate > 0) {
			for (int i = 0; i < totalObjectsToDeactivate; i++) {
				deactivateSkinnedMeshRenderer[i].enabled = false;
				deactivateObjects[i].active = false;
				deactivateTrap[i].enabled = false;
			}
		}
		if (SFXVanish != null) {
			AudioSource.PlayClipAtPoint(SFXVanish, thisTransform.position);
		}

		enemyScript.startBattle();

		// check for close door
		if (closeDoor != null) {
			closeDoor.CrossFade("CloseSingleDoor");
			if (SFXCloseDoor != null) {
				AudioSource.PlayClipAtPoint(SFXCloseDoor, GameManager.playerTransform.position, 0.4f);
			}
		}

		// Deactivating this object stops further trigger events from it.
		gameObject.active = false;
	}
	
	private IEnumerator showEnemyDelay() {
		yield return new WaitForSeconds(delay);
		showEnemy();
	}
	
	private void OnTriggerEnter(Collider coli) {
		if (objectActive && coli.gameObject.layer == 10) { // player
			if (delay == 0) {
				showEnemy();
			}
			else {
				StartCoroutine(showEnemyDelay());
			}
		}
	}
}
