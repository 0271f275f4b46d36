/*
 * Opens a store page in the browser when this component starts.
 */
using UnityEngine;

public class LoadURL : MonoBehaviour {

	void Start()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.game"); 
	}
}
