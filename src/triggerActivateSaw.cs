/*
 * Plays the parent's audio and animation while a collider on layer 10 is inside this trigger, and
 * stops both when it leaves. Both calls do nothing unless the parent has both an AudioSource and
 * an Animation.
 */
using UnityEngine;

public class triggerActivateSaw : MonoBehaviour {

	private AudioSource SFXClip;
	private Animation anim;

	private Transform parentTransform;

	private void Awake() {
		parentTransform = transform.parent;
		SFXClip = parentTransform.GetComponent<AudioSource>();
		anim = parentTransform.GetComponent<Animation>();
	}
	
	private void activate() {
		if (SFXClip != null && anim != null) {
			SFXClip.Play();
			anim.Play();
		}
	}
	
	private void deactivate() {
		if (SFXClip != null && anim != null) {
			SFXClip.Stop();
			anim.Stop();
		}
	}

	private void OnTriggerEnter(Collider coli) {
		if (coli.gameObject.layer == 10) { // player
			activate();
		}
	}
	private void OnTriggerExit(Collider coli) {
		if (coli.gameObject.layer == 10) { // player
			deactivate();
		}
	}

}
