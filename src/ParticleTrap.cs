/*
 * Fires repeating bursts by broadcasting OnActivate, then OnDeactivate _duration seconds later, to
 * this object and its children. Bursts run from Start when _useTrigger is off. Otherwise they run
 * only while some object in the attack layers is inside the trigger. A positive _time opens with a
 * shortened burst.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Bun Bun/Trap/Particle Trap")]
public class ParticleTrap:MonoBehaviour {
	[SerializeField]
	LayerMask _attackLayer = new LayerMask();
	[SerializeField]
	float _time = 0;
	[SerializeField]
	float _delay = 0;
	[SerializeField]
	float _period = 8;
	[SerializeField]
	float _duration = 5;
	[SerializeField]
	bool _useTrigger = true;
	int _inside;
	
	void Start () {
		if (_time > 0) {
			StartCoroutine(OnPreload());
		}
		
		if (!_useTrigger) {
			// Each cycle spans _period plus _duration. With the defaults 8 and 5, a burst starts
			// every 13 seconds.
			InvokeRepeating("Run", _delay, (_period + _duration));
		}
	}
	
	void OnTriggerEnter (Collider other) {
		// An object on layer 8 tests bit 256. It is ignored unless that bit is set in the mask.
		if ((1 << other.gameObject.layer & _attackLayer.value) == 0) {
			return;
		}

		// _inside counts objects inside the trigger. Only the first entry starts the schedule, so
		// overlapping objects don't stack schedules.
		if (_useTrigger && _inside++ == 0) {
			InvokeRepeating("Run", _delay, (_period + _duration));
		}
	}
	
	void OnTriggerExit (Collider other) {
		if ((1 << other.gameObject.layer & _attackLayer.value) == 0) {
			return;
		}
		
		if (_useTrigger && --_inside == 0) {
			// The last one out cancels every pending Run. A burst already running still finishes its
			// duration.
			CancelInvoke();
		}
	}
	
	void Run () {
		StartCoroutine(OnRun());
	}
	
	IEnumerator OnPreload () {
		gameObject.BroadcastMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
		// Acts as if _time seconds of a burst had passed. With duration 5 and time 2, the trap
		// stays active for 3 seconds.
		yield return new WaitForSeconds(_duration - _time);
		gameObject.BroadcastMessage("OnDeactivate", SendMessageOptions.DontRequireReceiver);
	}
	
	IEnumerator OnRun () {
		gameObject.BroadcastMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(_duration);
		gameObject.BroadcastMessage("OnDeactivate", SendMessageOptions.DontRequireReceiver);
	}
}
