/*
 * Toggles a two-state lever when the "Interact" button is released while a collider on
 * _triggerLayer is inside its trigger, or when it gets an OnDamage message. Turning on plays the
 * on sound and cross-fades to the on clip. It broadcasts OnActivate to every _follow object and
 * OnDeactivate to every _reverse object, and turning off does the opposite. _triggered holds the
 * state and is serialized, so the start position is set in the Inspector. Start and both
 * transitions use _animation.source and both clips without null checks, so they must be assigned.
 */
using UnityEngine;

[AddComponentMenu("Bun Bun/Switch/Lever Switch")]
public class LeverSwitch : MonoBehaviour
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
	bool _triggered;
	[SerializeField]
	LayerMask _triggerLayer;
	[SerializeField]
	GameObject[] _follow;
	[SerializeField]
	GameObject[] _reverse;
	[SerializeField]
	AudioConfig _audio = new AudioConfig();
	[SerializeField]
	AnimationConfig _animation = new AnimationConfig();
	bool _inside;

	private void Start()
	{
		// Picks the clip for the state the lever is not in. For example, _triggered true picks the
		// off clip, so the cross-fade below starts from that pose.
		string oppositeState = _triggered ? _animation.off.name : _animation.on.name;

		// Samples that clip alone at full weight to pose the model, then disables it and zeroes
		// its weight so it does not keep blending into later cross-fades.
		_animation.source[oppositeState].weight = 1.0f;
		_animation.source[oppositeState].enabled = true;
		_animation.source.Sample();
		_animation.source[oppositeState].enabled = false;
		_animation.source[oppositeState].weight = 0.0f;
		// Runs the normal transition for the stored state, so the linked objects get their
		// broadcast and the sound plays at scene start too.
		if (_triggered) {
			OnActivate();
		} else {
			OnDeactivate();
		}
	}

	private void Reset()
	{
		// The editor calls this when the component is added or reset; turning off auto-play leaves
		// playback to this script.
		_animation.source = GetComponentInChildren<Animation>();
		if (_animation.source) _animation.source.playAutomatically = false;
		_audio.source = GetComponentInChildren<AudioSource>();
		if (_audio.source) _audio.source.playOnAwake = false;
	}

	private void OnTriggerStay(Collider other)
	{
		// Shifting 1 by the layer index gives that layer's mask bit; for example, layer 8 gives
		// 256, which must also be set in _triggerLayer.
		if ((1 << other.gameObject.layer & _triggerLayer.value) == 0) return;
		_inside = true;
	}

	/// <summary>
	/// The first matching collider to leave clears the flag even if another is still inside;
	/// OnTriggerStay sets it again on the next physics step.
	/// </summary>
	private void OnTriggerExit(Collider other)
	{
		if ((1 << other.gameObject.layer & _triggerLayer.value) == 0) return;
		_inside = false;
	}

	private void Update()
	{
		// Toggles once per "Interact" release while a collider on _triggerLayer is inside. Read once a
		// frame: a physics step may come several times a frame, or not at all.
		if (_inside && Input.GetButtonUp("Interact")) {
			if (!_triggered) OnActivate();
			else OnDeactivate();
		}
	}

	private void OnActivate()
	{
		// The sound is optional, but the cross-fade below is not checked.
		if (_audio.source && _audio.on) _audio.source.PlayOneShot(_audio.on);
		foreach (GameObject go in _follow) {
			go.BroadcastMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
		}
		foreach (GameObject go in _reverse) {
			go.BroadcastMessage("OnDeactivate", SendMessageOptions.DontRequireReceiver);
		}
		_animation.source.CrossFade(_animation.on.name);
		_triggered = true;
	}

	private void OnDeactivate()
	{
		if (_audio.source && _audio.off) _audio.source.PlayOneShot(_audio.off);
		foreach (GameObject go in _follow) {
			go.BroadcastMessage("OnDeactivate", SendMessageOptions.DontRequireReceiver);
		}
		foreach (GameObject go in _reverse) {
			go.BroadcastMessage("OnActivate", SendMessageOptions.DontRequireReceiver);
		}
		_animation.source.CrossFade(_animation.off.name);
		_triggered = false;
	}

	/// <summary>
	/// Other components here send OnDamage upwards with a damage amount; this takes no argument, so
	/// any hit just flips the state as an interaction would.
	/// </summary>
	private void OnDamage()
	{
		if (!_triggered) OnActivate();
		else OnDeactivate();
	}
}
