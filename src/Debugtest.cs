/*
 * Sets a progress bar to 0.4 on start and logs the value it then reports.
 */
using UnityEngine;

public class Debugtest : MonoBehaviour {
	
	public UIProgressBar progressBar;

	// Use this for initialization
	void Start () {
		
		progressBar.Value = 0.4f; 
		
		Debug.Log(progressBar.Value);
		
	}
	
}
