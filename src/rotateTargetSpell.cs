/*
 * Moves a spinning marker each frame onto the nearest collider in front of its parent, or to a
 * point straight ahead of the parent. Update rotates it, then FindClosestEnemy gathers colliders
 * on layer 14 around the parent and keeps only those with a positive dot product against the
 * parent's forward axis. When none is left, MoveAndCheckCollisions raycasts forward against layer
 * 8 and stops short of any wall.
 */
using UnityEngine;
 
public class rotateTargetSpell : MonoBehaviour
{
 
	Transform thisTransform;
	Transform player;
	Transform target;
	Vector3 newPos;
	RaycastHit hit;
	public float radiusToCheck = 15f;
	public float defaultDistance = 15f;
	/// <summary>
	/// Bit masks: OverlapSphere sees only layer 14 and the raycast only layer 8.
	/// </summary>
	LayerMask targetMask = 1<<14;
    LayerMask wallMask = 1<<8;
    public float backOffset = 2f;
     
    void Awake()
    {
        thisTransform = transform;
        // The object must be a child; every later distance and direction is measured from this
        // parent.
        player = thisTransform.parent;
    }
     
    void MoveAndCheckCollisions() 
    {
        Vector3 boltDir = player.TransformDirection(Vector3.forward);
        if(Physics.Raycast(player.position, boltDir, out hit, defaultDistance, wallMask)) 
        {
            // A wall 10 units ahead with backOffset 2 puts the marker 8 units ahead; a wall nearer
            // than backOffset gives a negative distance and places it behind the parent.
            thisTransform.position = player.TransformPoint(Vector3.forward*(hit.distance-backOffset));
        }
        else {
            thisTransform.position = player.TransformPoint(Vector3.forward*defaultDistance);
        }
    }
     
    void FindClosestEnemy() 
    {
        Collider[] colliders = Physics.OverlapSphere(player.position, radiusToCheck, targetMask);
        int length = colliders.Length;
        if(length < 1) 
        {
            MoveAndCheckCollisions();
            return;
    	}
        else if(length == 1) {
            Transform enemy = colliders[0].transform;
            Vector3 directionToTarget = enemy.position - player.position;
            Vector3 boltDir = player.TransformDirection(Vector3.forward);
            float dot = Vector3.Dot(boltDir, directionToTarget);
 
            // A positive dot means the enemy lies in the half-space ahead; one directly behind
            // gives a negative value and falls back to the forward placement.
            if(dot > 0) {
                target = colliders[0].transform;
                thisTransform.position = target.position;
            }
            else {
                MoveAndCheckCollisions();
            }
            return;
        }
        else 
        {
            // Cleared so that a target from an earlier frame is not reused when no candidate lies
            // ahead.
            target = null;
            float closestDistanceSqr = Mathf.Infinity;
             
            foreach(Collider potentialTarget in colliders)
            {
                Transform potentialTargetTransform = potentialTarget.transform;
                Vector3 directionToTarget = potentialTargetTransform.position - player.position;
                Vector3 boltDir = player.TransformDirection(Vector3.forward);
                float dot = Vector3.Dot(boltDir, directionToTarget);
                 
                if(dot > 0) {
                    // Squared lengths keep the same order as distances without taking a square
                    // root.
                    float dSqrToTarget = directionToTarget.sqrMagnitude;
                    if(closestDistanceSqr > dSqrToTarget) 
                    {
                        closestDistanceSqr = dSqrToTarget;
                        target = potentialTargetTransform;
                    }   
                 
                }
            }
            if(target == null) {
                MoveAndCheckCollisions();
                return;
            }
            thisTransform.position = target.position;
        }
         
    }
     
    void Update()
    {
        // Scaled by frame time, so it turns 50 degrees per second.
        thisTransform.Rotate(0, 50*Time.deltaTime, 0);
        FindClosestEnemy();
    }

} //end rotateTargetSpell
