// Stand-in for the AS_moveTextures script: scrolls a texture offset while enabled (nothing is drawn, the offset is kept).
using UnityEngine;

public class AS_moveTextures : MonoBehaviour {
	public Vector2 offset;
	float speed = 0.5f; // texture widths a second, along v

	void Update() { offset.y += speed * Time.deltaTime; }
}
