using UnityEngine;

/// <summary>
/// Disables fog in game.
/// </summary>
public class disableFog : MonoBehaviour 
{
	/// <summary>
	/// Current fog state.
	/// </summary>
	private bool currentFogState;
	
	/// <summary>
	/// Raised by Unity just before the camera starts rendering of the scene.
	/// </summary>
	void OnPreRender() 
	{
		// Fog is off only while this camera renders. The saved state is restored afterwards, so
		// other cameras keep the scene setting.
		currentFogState = RenderSettings.fog;
		RenderSettings.fog = false;
	}
	
	/// <summary>
	/// Raised by Unity just after the camera has finished rendering the 
	/// scene (but before GUI rendering).
	/// </summary>
	void OnPostRender() 
	{
		RenderSettings.fog = currentFogState;
	}
	
}
