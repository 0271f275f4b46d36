// Stand-in for the PathManager waypoint script: the patrol points of a path, in order.
using UnityEngine;

public class PathManager : MonoBehaviour {
	public Transform[] waypoints;
}
