// Stand-in for Unity's colliders, rigidbodies, contacts and Physics queries: no simulation; queries test the live colliders' world bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;

		// World-space axis-aligned bounds.
		internal virtual void GetBounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }

		// The bounds of a local box, through the transform's position, rotation and scale.
		internal void BoxBounds(Vector3 center, Vector3 size, out Vector3 min, out Vector3 max) {
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++) {
				Vector3 corner = center + Vector3.Scale(size / 2, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
				Vector3 p = transform.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) {
			Vector3 min, max;
			GetBounds(out min, out max);
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void GetBounds(out Vector3 min, out Vector3 max) { BoxBounds(center, size, out min, out max); }
	}

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;

		internal override void GetBounds(out Vector3 min, out Vector3 max) {
			Vector3 s = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 c = transform.TransformPoint(center);
			min = c - new Vector3(r, r, r);
			max = c + new Vector3(r, r, r);
		}
	}

	// Moves its transform as told, but not down while grounded: grounded while another solid collider reaches within 0.1
	// below its bottom.
	public class CharacterController : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public float stepOffset = 0.3f;

		public bool isGrounded {
			get {
				Vector3 min, max;
				GetBounds(out min, out max);
				Vector3 foot = new Vector3((min.x + max.x) / 2, min.y, (min.z + max.z) / 2);
				return Array.Exists(Physics.OverlapSphere(foot, 0.1f, -1), c => c != this && !c.isTrigger);
			}
		}

		public void Move(Vector3 motion) {
			if (motion.y < 0 && isGrounded) motion.y = 0;
			transform.position += motion;
		}

		// speed in units a second; y is ignored.
		public bool SimpleMove(Vector3 speed) {
			transform.position += new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
			return true;
		}

		internal override void GetBounds(out Vector3 min, out Vector3 max) {
			BoxBounds(center, new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius), out min, out max);
		}
	}

	// Keeps the velocity that forces give (mass 1); it moves nothing.
	public class Rigidbody : Component {
		public Vector3 velocity;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force, ForceMode mode) {
			velocity += mode == ForceMode.VelocityChange || mode == ForceMode.Impulse ? force : force * Time.deltaTime;
		}

		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
		public void AddTorque(Vector3 torque, ForceMode mode) {}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) {}
		public void Sleep() { velocity = Vector3.zero; } // no simulation: a sleeping body just stops
	}

	// Built by the host for OnCollision messages.
	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts = new ContactPoint[0];

		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	// Built by the host for OnControllerColliderHit.
	public class ControllerColliderHit {
		public Collider collider;

		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) {
			RaycastHit hit;
			return Raycast(origin, direction, out hit, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		// The nearest collider on the mask's layers that the ray enters within distance; one that holds the origin
		// (not just on its surface) is not hit.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) {
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			float best = distance;
			foreach (Collider c in Live(layerMask)) {
				Vector3 min, max;
				c.GetBounds(out min, out max);
				float near = 0, far = best;
				bool inside = true;
				for (int i = 0; i < 3; i++) {
					float o = At(origin, i), v = At(d, i), lo = At(min, i), hi = At(max, i);
					if (o <= lo || o >= hi) inside = false;
					if (Math.Abs(v) < 1e-8f) {
						if (o < lo || o > hi) far = -1;
						continue;
					}
					float t1 = (lo - o) / v, t2 = (hi - o) / v;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (inside || near > far) continue;
				best = near;
				hitInfo.collider = c;
				hitInfo.distance = near;
				hitInfo.point = origin + d * near;
			}
			return hitInfo.collider != null;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) {
			return Raycast(start, end - start, (end - start).magnitude, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			return Live(layerMask).FindAll(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		// Enabled colliders on active objects, on the mask's layers.
		static List<Collider> Live(int layerMask) {
			List<Collider> live = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) live.Add(c);
			return live;
		}

		static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }
	}
}
