using System;
using UnityEngine;
using Xunit;

// Area 6, job 1: the player's cameras (main, death, head, ancient power) and the scene cameras (cut-scene look, no fog).
public class CameraTests : HostTest
{
	static void Near(Vector3 want, Vector3 got, float tolerance = 0.01f) =>
		Assert.True(Vector3.Distance(want, got) <= tolerance, "want " + want + ", got " + got);
	static Transform Find(string name) => GameObject.Find(name).transform;
	// Level 4 with a floor (layer 8) under the spawn point (10, 0, 20).
	static PlayerMain Level(Action scene = null)
	{
		var player = World.Level(4, () => {
			var floor = new GameObject("Floor") { layer = 8 }.AddComponent<BoxCollider>();
			floor.size = new Vector3(200, 1, 200);
			floor.transform.position = new Vector3(10, -0.5f, 20);
			scene?.Invoke();
		});
		Host.Frame();
		return player;
	}
	// Shakes the camera; the largest distance from where it stood over the next 0.6 s.
	static float Shake(CameraCollisions cam)
	{
		var rest = cam.transform.position;
		cam.shakeLow();
		float max = Vector3.Distance(rest, cam.transform.position);
		for (int i = 0; i < 30; i++) { Host.Frame(); max = Math.Max(max, Vector3.Distance(rest, cam.transform.position)); }
		return max;
	}

	[Fact]
	public void MainCameraFollowsThePlayerComesInFrontOfAWallAndShakes()
	{
		BoxCollider wall = null;
		var player = Level(() => {
			wall = new GameObject("Wall") { layer = 8 }.AddComponent<BoxCollider>();
			wall.size = new Vector3(6, 6, 0.5f);
			wall.transform.position = new Vector3(10, 2, -100);
		});
		var cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraCollisions>();
		Host.Run(4);
		Near(new Vector3(10, 3, 15), cam.transform.position);	// 3 up and 5 behind the player at (10, 0, 20)
		Near((new Vector3(0, -2, 5)).normalized, cam.transform.forward);	// looking at 1 above the player
		Assert.Equal(1f, cam.camera.nearClipPlane);
		Assert.InRange(Shake(cam), 0.3f, 1.42f);	// up to 1 on each of x and y
		Near(new Vector3(10, 3, 15), cam.transform.position);

		player.transform.position = new Vector3(10, 0, 40);
		Host.Run(4);
		Near(new Vector3(10, 3, 35), cam.transform.position);

		wall.transform.position = new Vector3(10, 2, 36);	// 4 behind the player, on the camera's layer
		Host.Run(4);
		Near(Find("Head Camera").position, cam.transform.position);
		Assert.Equal(0.2f, cam.camera.nearClipPlane);
		Assert.InRange(Shake(cam), 0.01f, 0.36f);	// up to 0.25 on each
	}

	[Fact]
	public void HeadAncientPowerAndDeathCamerasDoTheirMoves()
	{
		var player = Level();
		var main = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		var head = Find("Head Camera").GetComponent<CameraHead>();
		var stick = GameObject.Find("RightTouchPad").GetComponent<Joystick>();
		// A tap on the right pad brings the head camera; a finger on it turns the head, pitch held to 60 degrees.
		Host.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Began, position = new Vector2(1000, 400) });
		stick.tapCount = 1;
		Host.Frame();
		Assert.True(head.enabled && head.camera.enabled);
		Assert.False(main.enabled);
		stick.isFingerDown = true;
		stick.position = new Vector2(0.5f, 1);
		Host.Run(1);
		Near(Quaternion.AngleAxis(40.25f, Vector3.up) * Quaternion.AngleAxis(60, Vector3.left) * Vector3.forward, head.transform.localRotation * Vector3.forward);
		stick.isFingerDown = false;
		stick.tapCount = 0;
		Host.Frame();
		Assert.False(head.enabled || head.camera.enabled);
		Assert.True(main.enabled);
		Host.SetTouches();

		// Ancient power: the camera flies to its spot looking at the player, then snaps back to its pivot.
		var power = Find("Ancient Power Camera").GetComponent<CameraAncientPower>();
		power.pivotInitialPosition.localPosition = power.transform.localPosition = new Vector3(0, 2, -4);
		power.wantedPosition.localPosition = new Vector3(2, 1, 3);
		GameManager.playerFaith = 99;
		player.SendMessage("randomAncientPower");
		Host.Run(0.4f);
		Assert.True(power.camera.enabled && power.audio.isPlaying);
		Assert.False(main.enabled);
		Assert.InRange(Vector3.Distance(power.wantedPosition.position, power.transform.position), 0.1f, 1.5f);	// from 7.3 away
		Near((player.transform.position + Vector3.up - power.transform.position).normalized, power.transform.forward);
		Host.Run(0.5f);
		Assert.False(power.camera.enabled || power.enabled);
		Assert.True(main.enabled);
		Near(power.pivotInitialPosition.position, power.transform.position);

		// Death: the main camera circles the body at 8 degrees a second.
		player.instantKill();
		Host.Frame();
		var offset = main.transform.position - player.transform.position;
		Host.Run(1);
		Assert.True(main.GetComponent<CameraDeath>().enabled);
		Near(Quaternion.AngleAxis(-8, Vector3.up) * offset, main.transform.position - player.transform.position, 0.05f);
	}

	// Records the fog that its camera renders with (it hears the render before disableFog puts the fog back).
	class FogProbe : MonoBehaviour
	{
		public bool? seen;
		void OnPostRender() { seen = RenderSettings.fog; }
	}

	[Fact]
	public void CutSceneCameraLooksAtItsTargetAndDisableFogClearsFogOnlyWhileItsCameraRenders()
	{
		var guard = new GameObject("Guard").transform;
		guard.position = new Vector3(5, 0, 5);
		var look = World.Root("Cut Scene Camera", typeof(Camera), typeof(cutSceneCamera)).GetComponent<cutSceneCamera>();
		look.target = guard;
		look.gameObject.active = true;
		var clear = World.Root("Minimap Camera", typeof(Camera), typeof(FogProbe), typeof(disableFog));
		var plain = World.Root("Sky Camera", typeof(Camera), typeof(FogProbe));
		clear.active = plain.active = true;
		RenderSettings.fog = true;
		try {
			Host.Frame();
			Near(new Vector3(5, 0, 5).normalized, look.transform.forward);
			guard.position = new Vector3(-5, 0, 0);
			Host.Frame();
			Near(Vector3.left, look.transform.forward);

			Assert.False(clear.GetComponent<FogProbe>().seen);
			Assert.True(plain.GetComponent<FogProbe>().seen);
			Assert.True(RenderSettings.fog);
			clear.GetComponent<FogProbe>().seen = null;
			clear.GetComponent<Camera>().enabled = false;
			Host.Frame();
			Assert.Null(clear.GetComponent<FogProbe>().seen);
		} finally { RenderSettings.fog = false; }
	}
}
