using UnityEngine;

/// <summary>
/// Scripted walk of an allied crusader, after finalSceneMages: off until activateAllies calls
/// startMoving once the Dark Knight is dead, then walks to its mark and stands ready there.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
public class MoveCrusader : MonoBehaviour {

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
		animation.CrossFade ("GENRun");
	}
	
	void Update () {
		if ((AIAgent == null) || !AIAgent.enabled){
			return;
		}

		thisTransform.LookAt (new Vector3(finalPosition.position.x, thisTransform.position.y, finalPosition.position.z));

		// Squared distance: within 1 unit.
		if((finalPosition.position - thisTransform.position).sqrMagnitude < 1f){
			AIAgent.Stop ();
			animation.CrossFade("SwordCombatReady");
			enabled = false;
		}
	}

}
