// Stand-in for Unity's small value types and enums: Rect, LayerMask, Ray, RaycastHit, ContactPoint, Touch and the enums the scripts name.
namespace UnityEngine {
	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct LayerMask {
		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { LayerMask m; m.mask = i; return m; }
	}

	public struct Ray {
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
		public Collider collider;

		/// <summary>
		/// Always the collider's transform in this stub; Unity returns the transform of the hit
		/// collider's attached rigidbody when there is one.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	// Set by the host for the collision messages it sends.
	public struct ContactPoint {
		public Vector3 point, normal;
	}

	// Built by the host (Host.SetTouches).
	public struct Touch {
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum KeyCode {
		Return = 13, Pause = 19, Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2, ClampForever = 8 }

	public enum ForceMode { Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum RigidbodyConstraints { FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotation = 112 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

	public enum ThreadPriority { Normal = 2, High = 4 }

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public enum SystemLanguage { Basque = 1, Catalan = 3, English = 10, German = 15, Spanish = 34 }
}
