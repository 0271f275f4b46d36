// Stand-in for Unity's Transform: parent/children and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
		internal Transform() {}

		// Setting the parent keeps the world position, rotation and scale.
		public Transform parent {
			get => parentT;
			set {
				if (ReferenceEquals(value, parentT)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				parentT?.children.Remove(this);
				parentT = value;
				value?.children.Add(this);
				position = p;
				rotation = r;
				localScale = value == null ? s : Divide(s, value.lossyScale);
				Engine.Refresh(gameObject);
			}
		}
		internal void Attach(Transform p) { parentT = p; p.children.Add(this); } // no world-keeping, no lifecycle
		internal void Detach() { parentT?.children.Remove(this); parentT = null; }
		public Transform root => parentT == null ? this : parentT.root;

		public Vector3 position {
			get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
			set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => parentT == null ? localRotation : parentT.rotation * localRotation;
			set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		/// <summary>
		/// Scales multiply per axis here, whatever the rotation between levels. Unity's lossyScale
		/// also accounts for a rotated child under a non-uniformly scaled parent, where the result
		/// becomes skewed.
		/// </summary>
		public Vector3 lossyScale => parentT == null ? localScale : Multiply(parentT.lossyScale, localScale);
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

		public void Translate(Vector3 translation) => position += TransformDirection(translation);
		public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
		public void Rotate(Vector3 eulerAngles) => localRotation = localRotation * Quaternion.Euler(eulerAngles);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
		public void LookAt(Transform target) => LookAt(target.position);
		public void LookAt(Vector3 worldPosition) {
			var d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}

		public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
		public Vector3 TransformPoint(Vector3 p) {
			var w = localRotation * Multiply(localScale, p) + localPosition;
			return parentT == null ? w : parentT.TransformPoint(w);
		}
		public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
		internal Vector3 InverseTransformPoint(Vector3 p) {
			if (parentT != null) p = parentT.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRotation) * (p - localPosition), localScale);
		}
		static Vector3 Multiply(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);

		/// <summary>
		/// Only direct children whose name matches exactly are found here. Unity's Find, of which
		/// FindChild is the old name, also reads a name containing '/' as a path down the
		/// hierarchy.
		/// </summary>
		public Transform FindChild(string name) => children.Find(c => c.name == name);
		public Transform GetChild(int index) => children[index];
		public int GetChildCount() => children.Count;
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
