using UnityEngine;

public class CameraDeath : MonoBehaviour {
	
	public Transform player;
	private Transform thisTransform;

	public float speed = -8.0f;
	
	void Awake() {
		thisTransform = transform;
	}
	
	// Use this for initialization
	void Start () {
		player = GameManager.playerTransform;
	}
	
	// Update is called once per frame
    void LateUpdate() {
        // At -8°/s about the player's vertical axis, one full orbit takes 45 s.
        thisTransform.RotateAround (player.position , Vector3.up, speed * Time.deltaTime);
    }
	
}
