// Stand-in for the touch-pad Joystick script: a pad on a GUITexture whose stick position, finger and taps the host sets.
// Device side: the host writes position (-1..1 on each axis), isFingerDown and tapCount directly.
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class Joystick : MonoBehaviour {
	public Vector2 position;
	public int tapCount;
	public bool isFingerDown;
	Rect restRect; // the pad's pixelInset at rest

	void Awake() { reAssignPixelInset(); }

	// Back to rest: the pad at its rest rect, the stick centred, no taps.
	public void Restart() {
		guiTexture.pixelInset = restRect;
		position = Vector2.zero;
		tapCount = 0;
	}

	// Moves the pad's corner to pos (the caller centres it under the finger), keeping its size.
	public void setStartPosition(Vector2 pos) {
		Rect r = guiTexture.pixelInset;
		guiTexture.pixelInset = new Rect(pos.x, pos.y, r.width, r.height);
	}

	public void reAssignPixelInset() { restRect = guiTexture.pixelInset; }
}
