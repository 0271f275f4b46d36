/*
 * A door that disappears when hit by a layer-13 object tagged as one of four spells or weapons,
 * with a delayed hint in the player's language. showDoorHint starts a coroutine that waits 15
 * seconds and then shows the hint if an overlay is allowed. A qualifying collision sets
 * doorBroken, stops any pending hint, plays the break sound and hides both the mesh and the
 * collider.
 */
using UnityEngine;
using System.Collections;

public class BreakDoor : MonoBehaviour {
	
	public AudioClip SFXBreakDoor;

	private MeshRenderer mesh;
	private BoxCollider boxcollider;

	private bool doorBroken;
	
	private PlayerMain playerScript;
	
	// textos que se muestran al pasar tanto tiempo y no romper la puerta
	public string hintTitleEng;
	public string hintDescEng;
	
	public string hintTitleSpa;
	public string hintDescSpa;
	
	public string hintTitleGer;
	public string hintDescGer;
	
	void Awake() {
		
		mesh = GetComponent<MeshRenderer>();
		boxcollider = GetComponent<BoxCollider>();
		
	}
	
	// Use this for initialization
	void Start () {
		
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		
	}
	
	public void showDoorHint() {
		StartCoroutine("showHelp");	
	}
	
	IEnumerator showHelp() {
		
		yield return new WaitForSeconds (15f);
		
		if(GameManager.canOverlayWindow) {
			if(GameManager.Lang == GameManager.Languages.spanish) {
				playerScript.showModalWindow(hintTitleSpa, hintDescSpa);
			} else if(GameManager.Lang == GameManager.Languages.english) {
				playerScript.showModalWindow(hintTitleEng, hintDescEng);	
			} else if(GameManager.Lang == GameManager.Languages.german) {
				playerScript.showModalWindow(hintTitleGer, hintDescGer);	
			}
		} else if(!doorBroken) {
			// Retries in another 15 seconds while overlays are blocked, until the door breaks and
			// doorBroken stops the retries.
			showDoorHint();	
		}
		
	}
	
	void OnCollisionEnter (Collision coli) {
		
		// smash door
		if(coli.gameObject.layer == 13) {
			
			if(coli.gameObject.tag == "Fireball" || coli.gameObject.tag == "ArcaneMissile" || coli.gameObject.tag == "LightningBall" || coli.gameObject.tag == "RotatingAxes") {
				
				doorBroken = true;
				
				StopCoroutine("showHelp");
				
				AudioSource.PlayClipAtPoint(SFXBreakDoor, GameManager.playerTransform.position);
				
				mesh.enabled = false;
				boxcollider.enabled = false;
			
			}
			
		}
		
	}
	
}
