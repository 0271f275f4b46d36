// Stand-in for the BunBun particle kit's shared types: the spray axis and the area-of-effect payload of an explosion.
using UnityEngine;

namespace BunBun {
	public enum Axis { None, X, Y, Z }

	public struct AreaOfEffect {
		public Vector3 position;
		public float radius;
		public float damage;

		public AreaOfEffect(Vector3 position, float radius, float damage) {
			this.position = position;
			this.radius = radius;
			this.damage = damage;
		}
	}
}
