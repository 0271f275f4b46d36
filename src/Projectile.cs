/*
 * Launches a Rigidbody with a one-off velocity change and optional torque, and on collision deals
 * direct damage, bounces or explodes. Exploding spawns the explosion prefab and sends it Setup
 * with an AreaOfEffect from position, radius and damage, then destroys the projectile. A positive
 * energy is a lifetime in seconds, after which it explodes anyway.
 */
using UnityEngine;
using System.Collections;

using BunBun;

[AddComponentMenu("Bun Bun/Physics/Projectile")]
[RequireComponent(typeof(Rigidbody))]
public class Projectile : MonoBehaviour
{
	public bool useWorldSpace = true;
	public Vector3 initialVelocity = Vector3.zero;
	public float energy = -1f;
	public bool rebound = false;
	public GameObject explosion;
	public float damage = 0f;
	public float radius = 0f;
	public bool rotateDueToGravity = true;
	public bool destroyOnCollision = true;
	GameObject _explosion;
	Vector3 _point, _normal;

	private void Start()
	{
		if (useWorldSpace) {
			// VelocityChange ignores mass, so initialVelocity becomes the starting velocity
			// directly.
			rigidbody.AddForce(initialVelocity, ForceMode.VelocityChange);
		} else {
			rigidbody.AddRelativeForce(initialVelocity, ForceMode.VelocityChange);
		}
		if (rotateDueToGravity) {
			if (useWorldSpace) {
				// A torque about the right axis, scaled by gravity's magnitude, starts the body
				// rotating.
				rigidbody.AddTorque(Physics.gravity.magnitude * transform.right, ForceMode.Acceleration);
			} else {
				rigidbody.AddRelativeTorque(Physics.gravity.magnitude * Vector3.right, ForceMode.Acceleration);
			}
		}
		if (energy > 0.0f) {
			StartCoroutine(SelfDestruct());
		}
	}

	private void OnCollisionEnter(Collision collisionInfo)
	{
		// Direct damage applies only when radius is effectively zero; otherwise the area of effect
		// carries it.
		if (radius < float.Epsilon) {
			collisionInfo.gameObject.SendMessageUpwards("OnDamage", damage, SendMessageOptions.DontRequireReceiver);
		}
		
		_point = _normal = Vector3.zero;
		foreach (ContactPoint contact in collisionInfo.contacts) {
			_point += contact.point;
			_normal += contact.normal;
		}
		// Averages all contact points and normals; the averaged normal is not renormalized.
		_point /= collisionInfo.contacts.Length;
		_normal /= collisionInfo.contacts.Length;

		if (rebound) {
			float prod = Vector3.Dot(_normal, transform.forward);
			// prod is the dot of normal and heading: head-on (-1) gives zero push and explodes,
			// glancing (near 0) pushes with about 10, and hits from behind (positive) give zero
			// and explode.
			prod = (prod <= 0.0f) ? 1.0f + prod : 0.0f;
			
			rigidbody.AddForce((10f * prod) * _normal, ForceMode.Impulse);
			
			
			if (prod < 0.1f) {
				OnExplode();
			}

			// A surviving bounce self-destructs 0.3 s later; any earlier SelfDestruct keeps
			// running too.
			energy = 0.3f;
			StartCoroutine(SelfDestruct());
		} else if (destroyOnCollision) {
			OnExplode();
		}
	}

	private void OnExplode()
	{
		if (explosion) {
			_explosion = Instantiate(explosion, transform.position, transform.rotation) as GameObject;
			_explosion.SendMessage("Setup", new AreaOfEffect(transform.position, radius, damage), SendMessageOptions.DontRequireReceiver);
		}
		Destroy(gameObject);
	}

	private IEnumerator SelfDestruct()
	{
		yield return new WaitForSeconds(energy);
		OnExplode();
	}
}
