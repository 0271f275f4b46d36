/*
 * Tests for the small game utilities, run on a simulated host: each test builds objects with
 * World, advances time with Host.Frame or Host.Run, fires triggers and visibility messages, then
 * checks transforms, components and console text. Output captures what the utilities print by
 * swapping the console writer for the length of one call. Resizer builds one shared GUI layout
 * that the two resize tests check at a half-size screen, at the default screen, and with resizing
 * switched off. Static fields such as GameManager.playerTransform are set by each test before the
 * components that read them are started.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Pathfinding.Serialize;
using Pathfinding.Util;
using UnityEngine;
using Xunit;

// Issue 11: ambience and the small utilities (area 9).
public class UtilityTests : HostTest
{
	// What the console (the screen) shows while run runs.
	static string Output(Action run)
	{
		// The old writer is restored in the finally block, so a throwing action still leaves the
		// console as it was; the captured text is read only afterwards.
		var old = Console.Out;
		var screen = new StringWriter();
		Console.SetOut(screen);
		try { run(); } finally { Console.SetOut(old); }
		return screen.ToString();
	}
	static GameObject Body(string name, int layer)
	{
		// The CharacterController gives the body a collider to use in trigger calls; the layer is
		// the only difference between the player and the enemy bodies.
		var go = World.Child(null, name, typeof(CharacterController));
		go.layer = layer;
		return go;
	}

	[Fact]
	public void PlayerTriggersPlayAmbienceAndTeleportOnlyForThePlayer()
	{
		var player = Body("Player", 10);
		GameManager.playerTransform = player.transform;
		var enemy = Body("Goblin", 14);
		var ambience = World.Child(null, "Waterfall", typeof(AudioTrigger));
		ambience.GetComponent<AudioSource>().clip = World.Clip();
		var teleport = World.Child(null, "Debug Boss", typeof(BoxCollider), typeof(DebugBoss)).GetComponent<DebugBoss>();
		teleport.destinationPoint = World.Child(null, "Boss Room").transform;
		teleport.destinationPoint.position = new Vector3(100, 0, 50);
		// One frame lets the new components start before the sphere collider on the ambience
		// object is read and the triggers are fired.
		Host.Frame();
		Collider zone = ambience.GetComponent<SphereCollider>(), pad = teleport.GetComponent<Collider>();
		// The enemy goes first: neither the ambience nor the teleport may react to it, so the
		// source stays silent and the player stays at the origin.
		Host.Trigger("Enter", zone, enemy.GetComponent<Collider>());
		Host.Trigger("Enter", pad, enemy.GetComponent<Collider>());
		Assert.False(ambience.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(Vector3.zero, player.transform.position);
		Host.Trigger("Enter", zone, player.GetComponent<Collider>());
		Host.Trigger("Enter", pad, player.GetComponent<Collider>());
		Assert.True(ambience.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(new Vector3(100, 0, 50), player.transform.position);
		Assert.False(teleport.enabled);
		// Only the player's exit stops the sound; the enemy leaving the zone while the player is
		// inside must not.
		Host.Trigger("Exit", zone, enemy.GetComponent<Collider>());
		Assert.True(ambience.GetComponent<AudioSource>().isPlaying);
		Host.Trigger("Exit", zone, player.GetComponent<Collider>());
		Assert.False(ambience.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void MillAndParticlesRunOnlyWhileSeenAndTheLoadingSpriteSpins()
	{
		var mill = World.Child(null, "Mill", typeof(MeshRenderer), typeof(rotateMill)).GetComponent<rotateMill>();
		mill.rotor = World.Child(mill.transform, "Rotor").transform;
		var smoke = World.Child(null, "Chimney Smoke", typeof(ParticleEmitter), typeof(MeshRenderer), typeof(particlesVisibility));
		var sprite = World.Child(null, "Loading Sprite", typeof(rotateLoadingSprite)).transform;
		Host.Run(1);
		// The third argument is a precision of one decimal place; at -8 degrees a second the rotor
		// goes from 0 to 360 - 8 = 352 after one second, while the sprite turns 90 degrees about
		// y.
		Assert.Equal(352, mill.rotor.localEulerAngles.x, 1); // -8 degrees a second
		Assert.Equal(90, sprite.localEulerAngles.y, 1);
		mill.SendMessage("OnBecameInvisible");
		smoke.SendMessage("OnBecameInvisible");
		Host.Run(1);
		// Hidden for a second, the rotor stays at 352; once visible again one more second takes it
		// to 352 - 8 = 344.
		Assert.Equal(352, mill.rotor.localEulerAngles.x, 1);
		Assert.False(mill.enabled || smoke.GetComponent<ParticleEmitter>().emit);
		mill.SendMessage("OnBecameVisible");
		smoke.SendMessage("OnBecameVisible");
		Host.Run(1);
		Assert.Equal(344, mill.rotor.localEulerAngles.x, 1);
		Assert.True(smoke.GetComponent<ParticleEmitter>().emit);
	}

	[Fact]
	public void CrystalsShowFlyToTheirPointThenHideAndOpenThePortal()
	{
		GameManager.playerTransform = Body("Player", 10).transform;
		var crystals = World.Root("Crystals", typeof(RotateCrystals)).GetComponent<RotateCrystals>();
		crystals.mesh = new[] { World.Child<MeshRenderer>(crystals.transform, "Crystal") };
		crystals.emiter = new[] { World.Child(crystals.transform, "Crystal Glow", typeof(ParticleSystem), typeof(MeshRenderer)).GetComponent<ParticleSystem>() };
		crystals.destinationPoint = World.Child(null, "Altar").transform;
		crystals.destinationPoint.position = new Vector3(0, 0, 3);
		var ending = World.Root("End Game", typeof(endGame)).GetComponent<endGame>();
		ending.SFXClip = World.Many(3, i => World.Clip());
		ending.smokeEffect = World.Prefab<ParticleEmitter>("Smoke");
		ending.crystals = crystals.transform;
		ending.portal = World.Root("Portal");
		crystals.endGameScript = ending;
		// All crystal and ending fields are set before the object is switched on, so its start-up
		// code sees them.
		crystals.gameObject.active = true;
		Host.Frame();
		Assert.False(crystals.enabled);
		// Deactivating first puts the crystals in a known hidden state, so the following activate
		// has to turn mesh, emission and renderer back on.
		crystals.deactivate();
		crystals.activate();
		Assert.True(crystals.mesh[0].enabled && crystals.emiter[0].enableEmission && crystals.emiter[0].renderer.enabled);
		Host.Run(1);
		// One second in, the crystals are at z 1.5, halfway from 0 to the altar at z 3; the portal
		// only opens after another 1.5 seconds, when they hide.
		Assert.Equal(1.5f, crystals.transform.position.z, 1);
		Assert.False(ending.portal.active);
		Host.Run(1.5f);
		Assert.False(crystals.enabled || crystals.mesh[0].enabled || crystals.emiter[0].enableEmission);
		Assert.True(ending.portal.active);
	}

	// The GUI's resizer: a button and the left joystick's background to scale, a label to move, the stat panel, both pads.
	static resizeGUI Resizer(PlayerMain player, bool enable = true)
	{
		// The root is built inactive and only switched on at the end, after every reference below
		// is assigned.
		var go = World.Root("Resize GUI", typeof(resizeGUI), typeof(disableGUILayout));
		var resize = go.GetComponent<resizeGUI>();
		resize.enableResize = enable;
		var button = World.Child(go.transform, "Map button", typeof(EZScreenPlacement));
		button.GetComponent<EZScreenPlacement>().screenPos = new Vector3(200, 100, 1);
		// The joystick background and both touch pads are looked up by name, so they must come
		// from the level built by World.Level before this helper runs.
		var background = GameObject.Find("Left Background Joystick").transform;
		background.localScale = new Vector3(2, 2, 1);
		resize.objectToResize = new[] { button.transform, background };
		var label = World.Child(go.transform, "Score label", typeof(EZScreenPlacement));
		label.GetComponent<EZScreenPlacement>().screenPos = new Vector3(640, 384, 1);
		resize.onlyReposition = new[] { label.transform };
		resize.statPanel = World.Child(go.transform, "Stats");
		World.Child(resize.statPanel.transform, "Strength row");
		resize.leftJoystick = GameObject.Find("LeftTouchPad");
		resize.rightJoystick = GameObject.Find("RightTouchPad");
		// Setting both background sizes to 200 gives the resize test a known value to halve.
		player.jBTextureW = player.jBTextureH = 200;
		go.active = true;
		return resize;
	}

	[Fact]
	public void GuiShrinksToAScreenBelow1280x768AndTheJoystickBackgroundKeepsItsPixelSize()
	{
		var player = World.Level();
		// 640 by 384 is half of 1280 by 768, so every size and position below is scaled by 0.5.
		Host.SetScreen(640, 384);
		Host.Frame();
		var resize = Resizer(player);
		Host.Frame();
		Assert.False(resize.GetComponent<disableGUILayout>().useGUILayout);
		// The button scales from 1 to 0.5 and its screen position from (200, 100) to (100, 50);
		// the background goes from scale 2 to 2 × 0.5 = 1.
		Assert.Equal(new Vector3(0.5f, 0.5f, 1), resize.objectToResize[0].localScale);
		Assert.Equal(new Vector3(1, 1, 1), resize.objectToResize[1].localScale);
		Assert.Equal(new Vector3(100, 50, 1), resize.objectToResize[0].GetComponent<EZScreenPlacement>().screenPos);
		// The label in onlyReposition has its position halved from (640, 384) to (320, 192) but
		// keeps a scale of one.
		Assert.Equal(new Vector3(320, 192, 1), resize.onlyReposition[0].GetComponent<EZScreenPlacement>().screenPos);
		Assert.Equal(Vector3.one, resize.onlyReposition[0].localScale);
		// The stat panel itself keeps scale one while its child row is halved, so the scaling is
		// applied to the panel's children.
		Assert.Equal(Vector3.one, resize.statPanel.transform.localScale);
		Assert.Equal(new Vector3(0.5f, 0.5f, 1), resize.statPanel.transform.FindChild("Strength row").localScale);
		// The left pad's inset is half of the reference (70, 60, 100, 100) checked in the next
		// test; the joystick texture width becomes 50 and both background sizes 200 × 0.5 = 100.
		Assert.Equal(new Rect(35, 30, 50, 50), resize.leftJoystick.GetComponent<GUITexture>().pixelInset);
		Assert.Equal(new Rect(567, 22.5f, 50, 50), resize.rightJoystick.GetComponent<GUITexture>().pixelInset);
		Assert.Equal(50, player.jTextureW);
		Assert.Equal(100, player.jBTextureW);
		Assert.Equal(100, player.jBTextureH);
	}

	[Fact]
	public void GuiKeepsItsSizeOnTheReferenceScreenAndWhenResizingIsOff()
	{
		var player = World.Level();
		// Without SetScreen the default screen is used, and on it the resizer leaves every value
		// as built.
		Host.Frame();
		var resize = Resizer(player);
		Host.Frame();
		Assert.Equal(Vector3.one, resize.objectToResize[0].localScale);
		Assert.Equal(new Vector3(200, 100, 1), resize.objectToResize[0].GetComponent<EZScreenPlacement>().screenPos);
		Assert.Equal(new Rect(70, 60, 100, 100), resize.leftJoystick.GetComponent<GUITexture>().pixelInset);
		Assert.Equal(200, player.jBTextureW);

		Host.SetScreen(640, 384);
		resize = Resizer(player, false);
		// A hand-set inset is used so that it would show any change when resizing is switched off.
		resize.leftJoystick.GetComponent<GUITexture>().pixelInset = new Rect(1, 2, 3, 4);
		Host.Frame();
		Assert.Equal(Vector3.one, resize.objectToResize[0].localScale);
		Assert.Equal(new Rect(1, 2, 3, 4), resize.leftJoystick.GetComponent<GUITexture>().pixelInset);
	}

	[Fact]
	public void StartHelpersKeepDropAndReportTheirObjects()
	{
		var kept = World.Child(null, "Managers", typeof(DontDestroy));
		var dropped = World.Child(null, "Torch");
		var crate = World.Child(null, "Crate", typeof(BoxCollider), typeof(destroyBoxCollider));
		// The barrel has no box collider, so destroyBoxCollider must also start without error on
		// an object lacking one.
		World.Child(null, "Barrel", typeof(destroyBoxCollider));
		World.Child(null, "Store link", typeof(LoadURL));
		var bar = World.Root("Debug bar", typeof(UIProgressBar), typeof(Debugtest));
		bar.GetComponent<Debugtest>().progressBar = bar.GetComponent<UIProgressBar>();
		bar.active = true;
		var staff = World.Root("Staff", typeof(Rigidbody), typeof(WeaponCollision));
		staff.GetComponent<Rigidbody>().velocity = Vector3.up;
		staff.active = true;
		var screen = Output(() => Host.Frame());
		// WeaponCollision clears the staff's upward velocity during its first frame.
		Assert.Equal(Vector3.zero, staff.GetComponent<Rigidbody>().velocity);
		Assert.Null(crate.GetComponent<BoxCollider>());
		Assert.Equal("https://play.google.com/store/apps/details?id=com.example.game", Host.openedUrl);
		Assert.Contains("0.4", screen);
		// After the level load the DontDestroy object survives and the plain one is gone; the
		// asserts rely on the bool conversion of UnityEngine.Object, which is false for a
		// destroyed object.
		Application.LoadLevel(5);
		Host.Frame();
		Assert.True(kept);
		Assert.False(dropped);
	}

	[Fact]
	public void LeakDetectorListsLiveObjectsByTypeMostFirst()
	{
		World.Many(3, i => World.Child(null, "Torch " + i, typeof(MeshRenderer), typeof(AudioSource)));
		World.Child(null, "Crate", typeof(MeshRenderer));
		World.Child(null, "Leaks", typeof(DetectLeaks));
		// The first frame starts the detector; only the second frame's output is captured and
		// checked.
		Host.Frame();
		var lines = Output(() => Host.Frame()).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		// Three torches, the crate and the detector make five game objects and five transforms;
		// these two counts tie, so their order is not fixed and they are sorted after the label
		// prefix is stripped.
		Assert.Equal(new[] { "UnityEngine.GameObject: 5", "UnityEngine.Transform: 5" },
			lines.Take(2).Select(l => l.Replace("[GUILayout.Label] ", "")).OrderBy(l => l));
		// The rest must come in falling count order: four mesh renderers (torches and crate),
		// three audio sources, one DetectLeaks.
		Assert.Equal(new[] { "[GUILayout.Label] UnityEngine.MeshRenderer: 4", "[GUILayout.Label] UnityEngine.AudioSource: 3",
			"[GUILayout.Label] DetectLeaks: 1" }, lines.Skip(2));
	}

	[Fact]
	public void MenuWizardTurnsToTheCameraInEachPoseAndAFollowerTracksThePlayer()
	{
		var wizard = World.Root("Wizard", typeof(Animation), typeof(MainMenuWizardAnimation));
		foreach (var c in new[] { "combatMode1", "dodgeToRight", "idle2" }) wizard.animation.AddClip(new AnimationClip(), c);
		var poses = wizard.GetComponent<MainMenuWizardAnimation>();
		poses.myCamera = World.Child(null, "Menu Camera").transform;
		poses.myCamera.position = new Vector3(10, 5, 0);
		wizard.active = true;
		poses.changeToCombatMode();
		Assert.True(wizard.animation.IsPlaying("combatMode1"));
		// With the camera at (10, 5, 0) and the wizard at the origin, the height difference is
		// ignored and the wizard faces straight along +x.
		Assert.Equal(new Vector3(1, 0, 0), wizard.transform.forward);
		poses.changeToGo();
		Assert.True(wizard.animation.IsPlaying("dodgeToRight"));
		// The wizard is turned to 45 degrees so that changeToIdle has to turn it back to face the
		// camera.
		wizard.transform.eulerAngles = new Vector3(0, 45, 0);
		poses.changeToIdle();
		Assert.True(wizard.animation.IsPlaying("idle2"));
		Assert.Equal(new Vector3(1, 0, 0), wizard.transform.forward);

		GameManager.playerTransform = World.Child(null, "Player").transform;
		GameManager.playerTransform.position = new Vector3(5, 0, 5);
		var follower = World.Child(null, "Follower", typeof(FollowTransform)).GetComponent<FollowTransform>();
		follower.transform.position = new Vector3(5, 1, 0);
		Host.Frame();
		follower.updateRotation();
		// From (5, 1, 0) towards the player at (5, 0, 5) the direction (0, -1, 5) is flattened to
		// (0, 0, 1); updatePosition then puts the follower exactly on the player.
		Assert.Equal(new Vector3(0, 0, 1), follower.transform.forward);
		follower.updatePosition();
		Assert.Equal(new Vector3(5, 0, 5), follower.transform.position);
	}

	[Fact]
	public void PathfindingHelpersExportMeshesStackPathsAndGiveEachObjectItsOwnGuid()
	{
		var culture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");	// a comma decimal separator
		var quad = new Mesh { name = "Quad", vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 0, 1.5f), new Vector3(0, 0, 1) },
			normals = Enumerable.Repeat(Vector3.up, 4).ToArray(), uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
			triangles = new[] { 0, 1, 2, 0, 2, 3 } };
		// Face indices are one-based, so triangle 0, 1, 2 is written as f 1/1/1 2/2/2 3/3/3, and
		// 1.5 must be written with a dot despite the culture.
		Assert.Equal("g Quad\nv 0 0 0\nv 1 0 0\nv 1 0 1.5\nv 0 0 1\n\nvn 0 1 0\nvn 0 1 0\nvn 0 1 0\nvn 0 1 0\n\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\n\n" +
			"f 1/1/1 2/2/2 3/3/3\nf 1/1/1 3/3/3 4/4/4\n", ObjExporter.MeshToString(quad));
		string file = Path.Combine(dataPath, "navmesh.obj");
		// Only vertices and triangles are passed here, so the file has no normal or uv lines and
		// faces hold bare indices.
		ObjExporter.MeshToFile(quad.vertices, new[] { 0, 1, 2 }, file);
		Thread.CurrentThread.CurrentCulture = culture;
		Assert.Equal("v 0 0 0\nv 1 0 0\nv 1 0 1.5\nv 0 0 1\nf 1 2 3\n", File.ReadAllText(file));

		var stack = new LockFreeStack();
		Pathfinding.Path first = new Pathfinding.Path(), second = new Pathfinding.Path();
		stack.Push(first);
		stack.Push(second);
		// PopAll returns the last pushed path, with the earlier one chained through next, and
		// leaves the stack empty, so a second PopAll returns null.
		Assert.Same(second, stack.PopAll());
		Assert.Same(first, second.next);
		Assert.Null(first.next);
		Assert.Null(stack.PopAll());

		var a = World.Child(null, "Node A", typeof(UnityReferenceHelper)).GetComponent<UnityReferenceHelper>();
		var b = ((GameObject)UnityEngine.Object.Instantiate(a.gameObject)).GetComponent<UnityReferenceHelper>();
		// 36 characters is the length of a GUID in its hyphenated text form; the instantiated copy
		// must get a different one rather than keep the original's.
		Assert.Equal(36, a.GetGUID().Length);
		Assert.NotEqual(a.GetGUID(), b.GetGUID());
		Assert.Equal(36, b.GetGUID().Length);
	}
}
