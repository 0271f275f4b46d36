/*
 * When a collider on layer 10 enters this trigger, hides the renderers on the objects named "Bip01
 * Pelvis" and "staff", which Start looked up once.
 */
using UnityEngine;

public class endPortalScene : MonoBehaviour {
	private	SkinnedMeshRenderer	wizard;
	private	MeshRenderer	staff;

	void Start () {
		wizard =  GameObject.Find("Bip01 Pelvis").GetComponent<SkinnedMeshRenderer>();
		staff = GameObject.Find ("staff").GetComponent<MeshRenderer>();
	}

	void OnTriggerEnter(Collider coli){
		if(coli.gameObject.layer == 10){
			wizard.renderer.enabled = false;
			staff.renderer.enabled = false;
		}
	}
}
