/*
 * Hides the renderers of the listed objects at start, and shows them again only while a collider
 * on layer 10 is inside this object's trigger.
 */
using UnityEngine;

public class ManaCulling : MonoBehaviour {
	public GameObject[] objectToHide;
	
	int totalObjects;
	
	void Awake(){
		totalObjects = objectToHide.Length;
	}
	void Start(){
		showRender(false);
	}
	void showRender(bool state){
		for(int i = 0; i < totalObjects; i++)
		{
			if(objectToHide[i] != null){
				objectToHide[i].renderer.enabled = state; 
			}
		}
	}	

	void OnTriggerEnter(Collider coli){
		if(coli.gameObject.layer == 10){
			showRender(true);
		}
	}
	void OnTriggerExit(Collider coli){
		if(coli.gameObject.layer == 10){
			showRender(false);
		}
	}
}
