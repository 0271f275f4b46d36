// Stand-in for Unity's NavMeshAgent: no navigation mesh; each frame it moves its transform straight toward the destination at speed and faces the way it goes.
namespace UnityEngine {
	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f;
		Vector3 target;
		bool moving;

		public Vector3 destination { get { return target; } set { SetDestination(value); } }

		public bool SetDestination(Vector3 target) {
			this.target = target;
			moving = true;
			return true;
		}

		// No movement until the next SetDestination.
		public void Stop() { moving = false; }

		internal override void EngineUpdate() {
			if (!moving) return;
			Vector3 way = target - transform.position;
			float step = speed * Time.deltaTime;
			transform.position = way.magnitude <= step ? target : transform.position + way.normalized * step;
			Vector3 flat = new Vector3(way.x, 0, way.z);
			if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}
