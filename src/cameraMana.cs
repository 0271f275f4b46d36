using UnityEngine;

/// <summary>
/// Controls camera's mana scene.
/// </summary>
public class cameraMana : MonoBehaviour 
{
	public Transform player;
	private Transform thisTransform;
	public float speed = -10f;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		thisTransform = transform;
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start () 
	{
		player = GameManager.playerTransform;
	}
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	void LateUpdate()
	{
		// Runs in LateUpdate, after the player has moved for the frame. It orbits about world up
		// at speed degrees per second, so the default -10 turns 10 degrees each second with a
		// negative angle.
		thisTransform.RotateAround( player.position, Vector3.up, speed * Time.deltaTime );
	}
}
