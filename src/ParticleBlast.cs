/*
 * Fades a set of particle emitters, lights and this object's audio up while any collider on
 * _attackLayer is inside its trigger, and back down once none remain. Awake stores each emitter's
 * maxEnergy, each light's intensity and the audio volume as targets, then zeroes them. The trigger
 * callbacks keep a list of objects inside, and Update starts the activate or deactivate coroutine
 * when that list fills or empties. Each new coroutine stops the running one, so a fade can reverse
 * midway from its current values.
 */
using UnityEngine;
using System.Collections;

using BunBun;
using System.Collections.Generic;

[AddComponentMenu("Bun Bun/Particles/Particle Blast")]
public class ParticleBlast : MonoBehaviour
{	
	[SerializeField]
	float _activateTime;
	[SerializeField]
	float _deactivateTime;
	[SerializeField]
	float _audioCrossFadeTime = 0.5f;
	/// <summary>
	/// Objects currently inside; _target mirrors the first entry once active.
	/// </summary>
	List<GameObject> _targets = new List<GameObject>();
	[SerializeField]
	GameObject _target;
	[SerializeField]
	LayerMask _attackLayer;
	[SerializeField]
	ParticleEmitter[] _emitters;
	[SerializeField]
	Light[] _lights;
	float _maxVolume;
	float[] _maxEnergy;
	float[] _maxIntensity;
	bool _active;

	private void Awake()
	{
		// A preset target counts as already inside, so Update activates on the first frame.
		if (_target) _targets.Add(_target);
		if (audio) {
			_maxVolume = audio.volume;
			audio.volume = 0f;
		}
		_maxEnergy = new float[_emitters.Length];
		_maxIntensity = new float[_lights.Length];
		for (int i = 0; i < _emitters.Length; i++) {
			_maxEnergy[i] = _emitters[i].maxEnergy;
			_emitters[i].maxEnergy = 0f;
		}
		for (int i = 0; i < _lights.Length; i++) {
			_maxIntensity[i] = _lights[i].intensity;
			_lights[i].intensity = 0f;
		}
	}

	private void Update()
	{
		// Drops entries whose objects were destroyed, so they cannot hold the blast active.
		_targets.RemoveAll(g => g == null);
		if (!_active && _targets.Count > 0) {
			_target = _targets[0];
			_active = true;
			OnActivate();
		}
		if (_targets.Count < 1) {
			_target = null;
			if (_active) {
				_active = false;
				OnDeactivate();
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// Each entering collider adds its GameObject, so an object with two colliders is listed
		// twice and each exit removes one entry.
		if ((1 << other.gameObject.layer & _attackLayer.value) == 0) return;
		_targets.Add(other.gameObject);
	}

	private void OnTriggerExit(Collider other)
	{
		if ((1 << other.gameObject.layer & _attackLayer.value) == 0) return;
		_targets.Remove(other.gameObject);
	}

	private void OnActivate()
	{
		// Stopping first lets a fade reverse from wherever the last one stopped, since both
		// coroutines step from the current values.
		StopAllCoroutines();
		StartCoroutine(Activate());
	}

	private void OnDeactivate()
	{
		StopAllCoroutines();
		StartCoroutine(Deactivate());
	}

	private IEnumerator Activate()
	{
		if (audio) audio.Play();
		float time = 0f;
		// Each frame adds max / _activateTime * deltaTime, clamped to the max; with _activateTime
		// 2, a light of intensity 4 rises 2 per second, and a fade starting halfway reaches the
		// cap early and stays there.
		while (time < _activateTime) {
			time += Time.deltaTime;
			// Audio ramps only during the first _audioCrossFadeTime seconds (0.5 by default), at
			// the rate that takes zero to _maxVolume in that time.
			if (audio && time < _audioCrossFadeTime) {
				audio.volume = Mathf.Clamp(audio.volume + _maxVolume / _audioCrossFadeTime * Time.deltaTime, 0f, _maxVolume);
			}
			for (int i = 0; i < _emitters.Length; i++) {
				_emitters[i].maxEnergy = Mathf.Clamp(_emitters[i].maxEnergy + _maxEnergy[i] / _activateTime * Time.deltaTime, 0f, _maxEnergy[i]);
			}
			for (int i = 0; i < _lights.Length; i++) {
				_lights[i].intensity = Mathf.Clamp(_lights[i].intensity + _maxIntensity[i] / _activateTime * Time.deltaTime, 0f, _maxIntensity[i]);
			}
			// One step per frame, so the deltaTime added matches the frame just passed.
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator Deactivate()
	{
		float time = 0f;
		while (time < _deactivateTime) {
			time += Time.deltaTime;
			if (audio && time < _audioCrossFadeTime) {
				audio.volume = Mathf.Clamp(audio.volume - _maxVolume / _audioCrossFadeTime * Time.deltaTime, 0f, _maxVolume);
			}
			for (int i = 0; i < _emitters.Length; i++) {
				_emitters[i].maxEnergy = Mathf.Clamp(_emitters[i].maxEnergy - _maxEnergy[i] / _deactivateTime * Time.deltaTime, 0f, _maxEnergy[i]);
			}
			for (int i = 0; i < _lights.Length; i++) {
				_lights[i].intensity = Mathf.Clamp(_lights[i].intensity - _maxIntensity[i] / _deactivateTime * Time.deltaTime, 0f, _maxIntensity[i]);
			}
			yield return new WaitForEndOfFrame();
		}
		// Reached only if no activation stopped this coroutine first.
		if (audio) audio.Stop();
	}
}
