/*
 * Walks a mage to finalPosition with its NavMeshAgent once startMoving is called. Both the agent
 * and the component stay off from Awake until then.
 */
using UnityEngine;

[RequireComponent(typeof(NavMeshAgent))]
public class finalSceneMages : MonoBehaviour {

	public	Transform	finalPosition;

	private	Transform	thisTransform;
	private NavMeshAgent AIAgent;

	void Awake(){
		thisTransform = transform;
		AIAgent = GetComponent<NavMeshAgent>();
		AIAgent.enabled = false;
		enabled = false;
	}
	
	public void startMoving () {
		enabled = true;
		AIAgent.enabled = true;
		AIAgent.SetDestination (finalPosition.position);
		animation.CrossFade ("walk");
	}
	
	// Update is called once per frame
	void Update () {
		if ((AIAgent == null) || !AIAgent.enabled){
			return;
		}

		thisTransform.LookAt (finalPosition.position);

		// calculateDistance returns the squared distance, so < 1 still means within 1 unit.
		float distance = calculateDistance ();
		if(distance < 1f){
			AIAgent.Stop ();
			animation.CrossFade("idle-2");
			// Stops Update once the mage arrives, leaving it in idle-2.
			enabled = false;
		}

	}

	protected float calculateDistance(){
		return (finalPosition.position - thisTransform.position).sqrMagnitude;
	}

}
