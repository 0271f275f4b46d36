/*
 * Holds a progress bar and sets its value through setValue.
 */
using UnityEngine;

public class preloadClass{
	public UIProgressBar progressBar;
	public preloadClass(UIProgressBar pbar){
		progressBar=pbar;
	}

	public void setValue(float value){
		progressBar.Value=value;
	}
}
