/*
 * Does nothing: both Start and Update are empty.
 */
using UnityEngine;

public class translateClose : MonoBehaviour {
	
	void Start () {
		
	}
	
	void Update () {
		
	}
}
