/*
 * Turns on when anything enters its trigger, with optional animation and sound, broadcasting
 * OnActivate to _follow and OnDeactivate to _reverse. It turns off _timeout seconds after the
 * first exit following that activation. _triggered blocks re-activation until the off coroutine
 * has run. _stepping makes only one exit per activation start that coroutine.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Bun Bun/Switch/Pressure Switch")]
public class PressureSwitch : MonoBehaviour
{
	[System.Serializable]
	public class AudioConfig
	{
		public AudioSource source;
		public AudioClip on, off;
	}

	[System.Serializable]
	public class AnimationConfig
	{
		public Animation source;
		public AnimationClip on, off;
	}

	[SerializeField]
	GameObject[] _follow;
	[SerializeField]
	GameObject[] _reverse;
	bool _triggered, _stepping;
	[SerializeField]
	float _timeout = 10f;
	[SerializeField]
	AudioConfig _audio = new AudioConfig();
	[SerializeField]
	AnimationConfig _animation = new AnimationConfig();

	private void Reset()
	{
		_animation.source = GetComponentInChildren<Animation>();
		if (_animation.source) _animation.source.playAutomatically = false;
		_audio.source = GetComponentInChildren<AudioSource>();
		if (_audio.source) _audio.source.playOnAwake = false;
	}

	private void OnTriggerEnter()
	{
		if (!_triggered) {
			if (_animation.source && _animation.on) _animation.source.CrossFade(_animation.on.name);
			foreach (GameObject go in _follow) {
				// Unlike the lever, these broadcasts require a receiver, so Unity logs an error
				// for a target without the method.
				go.BroadcastMessage("OnActivate");
			}
			foreach (GameObject go in _reverse) {
				go.BroadcastMessage("OnDeactivate");
			}
			if (_audio.source && _audio.on) _audio.source.PlayOneShot(_audio.on);
			_stepping = true;
			_triggered = true;
		}
	}

	private void OnTriggerExit()
	{
		if (_stepping) {
			_stepping = false;
			// A _timeout of zero or less never starts the reset, so the switch stays on.
			if (_timeout > 0f) {
				StartCoroutine(OnTrigger());
			}
		}
	}

	/// <summary>
	/// Stepping on again during the wait does nothing while _triggered is true, so the countdown is
	/// not cancelled.
	/// </summary>
	private IEnumerator OnTrigger()
	{
		yield return new WaitForSeconds(_timeout);
		if (_animation.source && _animation.off) _animation.source.CrossFade(_animation.off.name);
		foreach (GameObject go in _follow) {
			go.BroadcastMessage("OnDeactivate");
		}
		foreach (GameObject go in _reverse) {
			go.BroadcastMessage("OnActivate");
		}
		if (_audio.source && _audio.off) _audio.source.PlayOneShot(_audio.off);
		_triggered = false;
	}
}
