/*
 * Runs an animation clip in cycles. The clip plays at a set speed and holds still for a period at
 * each listed pause time. At the clip's end it holds again, rewinds and repeats. OnActivate,
 * OnDeactivate and collision enter/exit start and stop the cycle. Stopping either freezes the clip
 * at speed zero or crossfades to an idle clip. The _continue flag is read at the end of each cycle
 * to decide whether another cycle runs.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Bun Bun/Trap/Animated Trap")]
public class ActivateTrap:MonoBehaviour {
	[SerializeField]
	float _time = 0;
	[SerializeField]
	AnimationSettings _animation = new AnimationSettings();
	[SerializeField]
	float _delay = 0;
	[SerializeField]
	float _period = 1;
	[SerializeField]
	float[] _pauseTimes = null;
	[SerializeField]
	bool _triggered = true;
	
	bool _continue = true;
	
	[System.Serializable]
	public class AnimationSettings {
		public Animation source;
		public AnimationClip run;
		public AnimationClip idle;
		public float speed = 1;
	}
	
	void Awake () {
		// Sets the starting playhead so the first cycle begins partway into the clip.
		_animation.source[_animation.run.name].time = _time;
	}
	
	void Start () {
		// Deactivating before Play freezes the run state (or crossfades to idle) and clears
		// pending Run calls, so the clip stays still unless triggered.
		OnDeactivate();
		_animation.source.Play(_animation.run.name);
		if (_triggered) {
			OnActivate();
		}
	}
	
	void Reset () {
		_animation.source = GetComponent<Animation>();
		
		if (_animation.source) {
			_animation.source.playAutomatically = false;
			_animation.run = _animation.source.clip;
		}
		
		if (audio) {
			audio.playOnAwake = false;
		}
	}
	
	void OnCollisionEnter () {
		if (audio && audio.loop) {
			audio.Stop();
		}
		
		// Touching a body halts the trap like a deactivation.
		_continue = false;
		
		if (_animation.idle == null) {
			_animation.source[_animation.run.name].speed = 0;
		}
		else {
			_animation.source.CrossFade(_animation.idle.name);
		}
		
		StopAllCoroutines();
		CancelInvoke("Run");
	}
	
	void OnCollisionExit () {
		_continue = true;
		
		if (_animation.idle != null) {
			_animation.source.CrossFade(_animation.run.name);
		}
		
		// Resumes at once, skipping the _delay that OnActivate waits.
		Invoke("Run", 0);
	}
	
	void OnActivate () {
		_continue = true;
		
		if (_animation.idle != null) {
			_animation.source.CrossFade(_animation.run.name);
		}
		
		Invoke("Run", _delay);
	}
	
	void OnDeactivate () {
		if (audio && audio.loop) {
			audio.Stop();
		}
		
		_continue = false;
		
		if (_animation.idle == null) {
			_animation.source[_animation.run.name].speed = 0;
		}
		else {
			_animation.source.CrossFade(_animation.idle.name);
		}
		
		StopAllCoroutines();
		CancelInvoke("Run");
	}
	
	void Run () {
		if (audio) {
			audio.Play();
		}
		
		StartCoroutine(OnRun());
	}
	
	IEnumerator OnRun () {
		_animation.source[_animation.run.name].speed = _animation.speed;
		
		foreach (float pauseTime in _pauseTimes) {
			// Waits until the playhead reaches the pause time, in real seconds. For example, pause
			// 2, playhead 0.5 and speed 1.5 give a 1-second wait. Pause times are expected in
			// ascending order within the clip.
			yield return new WaitForSeconds((pauseTime - _animation.source[_animation.run.name].time) * 1f / _animation.speed);
			_animation.source[_animation.run.name].speed = 0f;
			yield return new WaitForSeconds(_period);
			_animation.source[_animation.run.name].speed = _animation.speed;
			
			if (audio && !audio.loop) {
				audio.Play();
			}
		}
		
		// Waits out the rest of the clip: length 3, playhead 2 and speed 2 give 0.5 seconds.
		yield return new WaitForSeconds((_animation.run.length - _animation.source[_animation.run.name].time) * 1 / _animation.speed);
		_animation.source[_animation.run.name].speed = 0;
		
		if (audio && audio.loop) {
			audio.Stop();
		}
		
		yield return new WaitForSeconds(_period);
		_animation.source[_animation.run.name].speed = _animation.speed;
		// Rewinds to zero, so later cycles start at the clip start rather than the _time offset.
		_animation.source[_animation.run.name].time = 0;
		
		if (_continue) {
			Run();
		}
	}
}
