using UnityEngine;

/// <summary>
/// Activate allies.
/// </summary>
public class activateAllies : MonoBehaviour 
{
	public SkinnedMeshRenderer[] meshToShow;
	private int totalMeshes;
	public MoveCrusader[] crusaders;
	private int totalCrusaders;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Lengths are cached once. Resizing the arrays later does not change how many entries
		// activate touches.
		totalMeshes = meshToShow.Length;
		totalCrusaders = crusaders.Length;
	}

	/// <summary>
	/// Activate this instance.
	/// </summary>
	public void activate()
	{
		for( int i = 0; i < totalMeshes; i++ )
		{
			meshToShow[i].renderer.enabled = true;
		}

		for( int i = 0; i < totalCrusaders; i++ )
		{
			// Each crusader is enabled before startMoving is called on it.
			crusaders[i].enabled = true;
			crusaders[i].startMoving();
		}
	}
}
