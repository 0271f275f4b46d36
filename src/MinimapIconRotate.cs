using UnityEngine;

/// <summary>
/// Turns the minimap player icon with the player. Only the yaw is copied; the icon keeps its own
/// tilt and roll, so it stays flat under the minimap camera.
/// </summary>
public class MinimapIconRotate : MonoBehaviour {

	private Transform thisTransform;
	private Transform playerTransform;
	private Vector3 iconAngles;

	void Awake(){
		thisTransform = transform;
	}

	void Start(){
		setVariables();
		rotateIcon();
	}

	/// <summary>
	/// PlayerMain calls this on each level load above level 3, before rotateIcon.
	/// </summary>
	public void setVariables(){
		playerTransform = GameManager.playerTransform;
		iconAngles = thisTransform.rotation.eulerAngles;
	}

	public void rotateIcon(){
		iconAngles.y = playerTransform.rotation.eulerAngles.y;
		thisTransform.eulerAngles = iconAngles;
	}
}
