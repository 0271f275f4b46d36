/*
 * While the guard is visible, plays lookAround every secondsToBreakAnimation seconds, with the
 * first one after the same delay, and cancels the repeats when it leaves view.
 */
using UnityEngine;

public class guardIdle : MonoBehaviour {
	public	float	secondsToBreakAnimation = 20f;

	void Awake(){
		rigidbody.Sleep();
	}
	
	// Use this for initialization
	void Start () {
		// Layer 1 lets the glance override base-layer animations while it plays.
		animation["lookAround"].layer = 1;
		startLoop();
	}

	void OnBecameInvisible(){
		cancelIdleBreak();
		enabled = false;
	}

	void OnBecameVisible(){
		startLoop();
	}

	public void startIdleBreak(){
		animation.CrossFade("lookAround");
	}

	public void startLoop(){
		InvokeRepeating("startIdleBreak", secondsToBreakAnimation, secondsToBreakAnimation);
	}

	public void cancelIdleBreak(){
		// Cancels every pending Invoke on this component.
		CancelInvoke();
	}
}
