/*
 * Sends OnDamage up the hierarchy of each object hit by this object's particles. Damage grows
 * linearly with the object's distance from _origin, measured straight-line or along one of
 * _origin's local axes.
 */
using UnityEngine;

using BunBun;

[AddComponentMenu("Bun Bun/Particles/Particle Spray")]
public class ParticleSpray : MonoBehaviour
{
	[SerializeField]
	Transform _origin;
	[SerializeField]
	Axis _axis = Axis.Z;
	[SerializeField]
	float _range = 1f;
	[SerializeField]
	float _minDamage = 2f;
	[SerializeField]
	float _maxDamage = 5f;
	float _power;
	float _damage;

	private void Awake()
	{
		if (_origin == null) _origin = transform;
	}

	private void OnParticleCollision(GameObject other)
	{
		if (_axis == Axis.None) {
			_power = (other.gameObject.transform.position - _origin.position).magnitude;
		} else if (_axis == Axis.X) {
			// Projecting onto the unit axis and taking the magnitude gives the absolute distance
			// along that axis, ignoring sideways offset.
			_power = (Vector3.Dot(other.gameObject.transform.position - _origin.position, _origin.right) * _origin.right).magnitude;
		} else if (_axis == Axis.Y) {
			_power = (Vector3.Dot(other.gameObject.transform.position - _origin.position, _origin.up) * _origin.up).magnitude;	
		} else if (_axis == Axis.Z) {
			_power = (Vector3.Dot(other.gameObject.transform.position - _origin.position, _origin.forward) * _origin.forward).magnitude;
		}
		// This is not clamped. For example, _range 4 and distance 2 give power 0.5 and damage
		// (5-2)*0.5+2 = 3.5 with the defaults, and hits beyond _range exceed _maxDamage.
		_power /= _range;
		_damage = (_maxDamage - _minDamage) * _power + _minDamage;
		other.gameObject.SendMessageUpwards("OnDamage", _damage, SendMessageOptions.DontRequireReceiver);
	}
}
