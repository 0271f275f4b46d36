/*
 * Keeps this object, a child of the player, straight ahead of its parent every frame while
 * spinning it at 50 degrees per second. It sits defaultDistance ahead, or backOffset short of the
 * first hit on wallMask, always at the player's height.
 */
using UnityEngine;

public class teleportSpell : MonoBehaviour {
	
	private Transform thisTransform;
	private Transform player;
	private RaycastHit hit;
	public float defaultDistance = 20;
	/// <summary>
	/// 256 is the bit for layer 8, so only that layer stops the raycast.
	/// </summary>
	private LayerMask wallMask = 256;
	public float backOffset = 2;
	
	private void Awake() {
		thisTransform = transform;
		player = thisTransform.parent;
	}
	
	private void MoveAndCheckCollisions() {
		Vector3 playerForward = player.TransformDirection(Vector3.forward);
		if (Physics.Raycast(player.position, playerForward, out hit, defaultDistance, wallMask)) {
			// Example: a wall 12 units ahead with backOffset 2 places it 10 units ahead. A wall
			// closer than backOffset puts it behind the player.
			thisTransform.position = player.TransformPoint(Vector3.forward*(hit.distance - backOffset));
		}
		else {
			thisTransform.position = player.TransformPoint(Vector3.forward*defaultDistance);
		}
		thisTransform.position = new Vector3(thisTransform.position.x, player.position.y, thisTransform.position.z);
	}
	
	private void Update() {
		thisTransform.Rotate(0, 50*Time.deltaTime, 0);
		MoveAndCheckCollisions();
	}
}
