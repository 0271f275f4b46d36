using UnityEngine;

//this object cant be disabled because it has a script that deactivates it
public class optimizeNPC : MonoBehaviour {
	private NPCFemale NPCFemaleScript;
	private Transform thisTransform;
	private Rigidbody NPCRigidbody;
	// Use this for initialization
	
	void Awake(){
		thisTransform=transform;
		NPCFemaleScript=thisTransform.parent.GetComponent<NPCFemale>();
		NPCRigidbody=thisTransform.parent.GetComponent<Rigidbody>();
	}
	
	/// <summary>
	/// Driven by renderer visibility: off-screen, the parent's NPC script stops and its rigidbody
	/// sleeps.
	/// </summary>
	void OnBecameVisible() {
		NPCFemaleScript.enabled=true;
	}

	void OnBecameInvisible() {
		NPCFemaleScript.enabled=false;
		NPCRigidbody.Sleep();
	}
}
