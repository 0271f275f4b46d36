/*
 * Holds only an empty Start method and does no work.
 */
using UnityEngine;

public class FreeMemory : MonoBehaviour {

	void Start () {
	
	}

}
