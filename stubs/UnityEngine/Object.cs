// Stand-in for Unity's Object: names, destroyed objects equal to null, Destroy, Instantiate and FindObjectsOfType.
using System;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b) => (object)a == null ? !Alive(b) : (object)b == null ? !Alive(a) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		/// <summary>
		/// Compares by reference only, so a destroyed object does not Equals null here, unlike
		/// Unity, whose Equals agrees with the == operator.
		/// </summary>
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";
		internal Object Copy() => (Object)MemberwiseClone();

		public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);
		public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
		public static void DontDestroyOnLoad(Object target) {
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.keep = true;
		}
		public static Object Instantiate(Object original) => Engine.Clone(original, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Engine.Clone(original, position, rotation);
		public static Object[] FindObjectsOfType(Type type) => Engine.FindObjectsOfType(type);
	}
}
