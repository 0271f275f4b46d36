/*
 * Drives the level's door and barrier scripts through simulated trigger and collision events, taps
 * and elapsed time, then checks which animations play, which panels exist and what the game's
 * static handoff fields hold. Each test first loads level 4 with `Level`, builds its objects with
 * the helpers, and then steps frames with `Host`. The scripts' fields have to be filled while the
 * object is still inactive, so every builder assigns them through a callback and only then sets
 * `active`. Layer 14 boxes named "Skeleton" stand in for anything that is not the player, so each
 * trigger is shown to react to the player's CharacterController alone.
 */
using System;
using UnityEngine;
using Xunit;

// Doors: the use switch and its Use button, the switch doors, the key, the breakable door, the bells and the force field.
public class DoorTests : HostTest
{
	const string HorrorClips = "AttackA,AttackB,Death,Idle,IdleB,Walk";
	/// <summary>
	/// The player's CharacterController, the collider every trigger here expects from the player.
	/// </summary>
	static CharacterController Body() => GameManager.playerTransform.GetComponent<CharacterController>();
	/// <summary>
	/// Loads level 4 with the optional scene builder and steps one frame before handing back the
	/// player.
	/// </summary>
	static PlayerMain Level(Action scene = null) { var p = World.Level(4, scene); Host.Frame(); return p; }
	static UIButton UseButton() => GameObject.Find("touchUseButton").GetComponent<UIButton>();
	static BoxCollider Box(GameObject go) => go.GetComponent<BoxCollider>();
	static GameObject Thing(string name, int layer, string tag = "Untagged")
	{
		var go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		go.layer = layer;
		go.tag = tag;
		return go;
	}
	// A door's Animation holding its clips (the first is its default clip).
	static Animation Door(string name, params string[] clips)
	{
		var anim = new GameObject(name).AddComponent<Animation>();
		anim.playAutomatically = false;
		// Each clip is registered under its own name, so `IsPlaying` can later be asked by that
		// name.
		foreach (var c in clips) anim.AddClip(new AnimationClip { name = c }, c);
		anim.clip = anim[clips[0]].clip;
		return anim;
	}
	// A use switch as the scene holds it: a trigger box with UseSwitch and the "Switch On"/"Switch Off" Animation, the door
	// script T on its child "Cube", set by `set` before Awake.
	static T Switch<T>(string name, Action<T> set) where T : Component
	{
		var go = World.Root(name, typeof(BoxCollider), typeof(UseSwitch), typeof(Animation));
		Box(go).isTrigger = true;
		foreach (var c in new[] { "Switch On", "Switch Off" }) go.animation.AddClip(new AnimationClip { name = c }, c);
		go.animation.playAutomatically = false;
		var door = World.Child(go.transform, "Cube", typeof(T)).GetComponent<T>();
		set(door);
		// Activating last lets the door script see the fields `set` filled in.
		go.active = true;
		return door;
	}
	// A trigger box with script T, set before Awake.
	static T Trigger<T>(string name, Action<T> set) where T : Component
	{
		var go = World.Root(name, typeof(BoxCollider), typeof(T));
		Box(go).isTrigger = true;
		set(go.GetComponent<T>());
		go.active = true;
		return go.GetComponent<T>();
	}

	[Fact]
	public void UseSwitchHandsItsDoubleDoorToTheUseButton()
	{
		Level();
		var left = Door("Left Door", "Open Left");
		var right = Door("Right Door", "Open Right");
		var doors = Switch<OpenDoors>("Gate Switch", d => {
			d.doorLeft = left;
			d.doorRight = right;
			d.SFXOpenDoor = d.SFXSwitch = World.Clip();
		});
		var gate = Box(doors.transform.parent.gameObject);
		Host.Frame();
		// A layer 14 body entering the switch must not claim it; only the player does.
		Host.Trigger("Enter", gate, Box(Thing("Skeleton", 14)));
		Assert.Null(GameManager.scriptOpenDoor);
		Host.Trigger("Enter", gate, Body());
		Assert.Same(doors, GameManager.scriptOpenDoor);
		Assert.NotNull(GameObject.Find("Use button Panel"));
		// Leaving the switch clears the handoff and the panel, so the tap below has no door to
		// open and nothing plays two seconds later.
		Host.Trigger("Exit", gate, Body());
		Assert.Null(GameManager.scriptOpenDoor);
		Assert.Null(GameObject.Find("Use button Panel"));
		UseButton().Tap();
		Host.Run(2);
		Assert.False(left.IsPlaying("Open Left"));

		Host.Trigger("Enter", gate, Body());
		// With the player inside, a tap of the Use button plays "Switch On", clears the handoff
		// and hides the panel at once; both leaves are playing within 1.1 s.
		UseButton().Tap();
		Assert.True(gate.animation.IsPlaying("Switch On"));
		Assert.Null(GameManager.scriptOpenDoor);
		Assert.Null(GameObject.Find("Use button Panel"));
		Host.Run(1.1f);
		Assert.True(left.IsPlaying("Open Left") && right.IsPlaying("Open Right"));
	}

	[Fact]
	public void SingleDoorOpensOnATapOfItsSwitchOrTheUseButtonAndArmsItsTraps()
	{
		Level();
		var door = Door("Door", "Door Open", "Door Close");
		var trap = TrapTests.Blade("Door Trap", true);
		// The trap starts disabled, so its running afterwards can only come from the switch arming
		// it.
		trap.GetComponent<ActivateTrap>().enabled = false;
		var camera = new GameObject("Door Camera").AddComponent<Camera>();
		camera.enabled = false;
		var single = Switch<OpenSingleDoor>("Door Switch", d => {
			d.singleDoor = door;
			d.cameraOpenDoor = camera;
			d.traps = new[] { trap.GetComponent<ActivateTrap>() };
			d.SFXOpenDoor = d.SFXCloseDoor = d.SFXSwitch = World.Clip();
		});
		Host.Frame();
		// The switch answers a tap on its own 3D button, with no trigger entry, and enables the
		// door camera and the trap on that same tap.
		single.GetComponent<UIButton3D>().Tap();
		Assert.True(single.transform.parent.animation.IsPlaying("Switch On"));
		Assert.True(camera.enabled);
		Assert.True(TrapTests.Running(trap));
		// The door starts opening between 1.6 and 1.8 s after the tap, and the camera is off again
		// by 3.8 s.
		Host.Run(1.6f);
		Assert.False(door.IsPlaying("Door Open"));
		Host.Run(0.2f);
		Assert.True(door.IsPlaying("Door Open"));
		Host.Run(2f);
		Assert.False(camera.enabled);

		// Entering the switch fills the single-door handoff, so the Use button opens the same door
		// along the second path.
		Host.Trigger("Enter", Box(single.transform.parent.gameObject), Body());
		Assert.Same(single, GameManager.scriptOpenSingleDoor);
		UseButton().Tap();
		Host.Run(2.1f);
		Assert.True(door.IsPlaying("Door Open"));
	}

	[Fact]
	public void KeyOpensTheDoorsOnce()
	{
		Level();
		var left = Door("Left Door", "Open Left");
		var right = Door("Right Door", "Open Right");
		var key = Trigger<keyOpenDoor>("Key", k => { k.doorLeft = left; k.doorRight = right; k.SFXPickup = World.Clip(); });
		Host.Trigger("Enter", key.collider, Box(Thing("Skeleton", 14)));
		Assert.False(left.IsPlaying("Open Left"));
		Host.Trigger("Enter", key.collider, Body());
		Assert.True(left.IsPlaying("Open Left") && right.IsPlaying("Open Right"));
		Host.Frame();
		Assert.Null(GameObject.Find("Key"));
	}

	[Fact]
	public void BreakDoorBreaksUnderTheListedSpellsAndHintsAfter15Seconds()
	{
		Level();
		var door = World.Root("Door Broken", typeof(MeshRenderer), typeof(BoxCollider), typeof(BreakDoor));
		var script = door.GetComponent<BreakDoor>();
		script.hintTitleEng = "A weak door";
		script.hintDescEng = "Break it with a spell";
		script.SFXBreakDoor = World.Clip();
		door.active = true;
		Host.Frame();
		// While overlays are blocked the 15 s hint is not shown, but it isn't dropped either: once
		// they are allowed it appears within another 15 s.
		GameManager.canOverlayWindow = false;
		script.showDoorHint();
		Host.Run(15.1f);
		Assert.Null(GameObject.Find("Help Panel"));
		GameManager.canOverlayWindow = true;
		Host.Run(15f);
		Assert.NotNull(GameObject.Find("Help Panel"));
		Assert.Equal("A weak door", GameObject.Find("Title Modal").GetComponent<SpriteText>().Text);

		// A layer 13 tornado and a fireball on layer 0 both leave the door whole, so breaking
		// needs the spell's tag and layer 13 together.
		foreach (var spell in new[] { Thing("Tornado", 13, "Tornado"), Thing("Fireball", 0, "Fireball") })
			Host.Collide("Enter", Box(door), Box(spell));
		Assert.True(door.GetComponent<MeshRenderer>().enabled && Box(door).enabled);
		Host.Collide("Enter", Box(door), Box(Thing("Fireball", 13, "Fireball")));
		Assert.False(door.GetComponent<MeshRenderer>().enabled || Box(door).enabled);
	}

	[Fact]
	public void TouchBellStartsTheBossWhenBothBellsRing()
	{
		Level();
		var boss = World.Enemy<HorrorAI>(new Vector3(10, 0, 300), EnemyAI.Enemies.Horror, "Hit", HorrorClips);
		Host.Frame();
		// Both bells share the boss; `side` is the only difference, and each gets its own "church
		// bell" Animation.
		TouchBell Bell(string name, TouchBell.typeBells side) => Trigger<TouchBell>(name, b => {
			b.typeBell = side;
			b.activateBoss = boss;
			b.SFXBells = World.Clip();
			b.bellAnim = b.gameObject.AddComponent<Animation>();
			b.bellAnim.AddClip(new AnimationClip(), "church bell");
		});
		var right = Bell("Right Bell", TouchBell.typeBells.bellRightSide);
		var left = Bell("Left Bell", TouchBell.typeBells.bellLeftSide);
		// Ringing the right bell twice and touching the left with a non-player body must still
		// leave the boss asleep.
		Host.Trigger("Enter", right.collider, Body());
		Host.Trigger("Enter", right.collider, Body());
		Host.Trigger("Enter", left.collider, Box(Thing("Skeleton", 14)));
		Assert.True(right.bellAnim.IsPlaying("church bell"));
		Assert.False(left.bellAnim.IsPlaying("church bell") || boss.enabled);
		// The boss wakes only once each side has been rung by the player, and it moves to layer 14
		// as it wakes.
		Host.Trigger("Enter", left.collider, Body());
		Assert.True(left.bellAnim.IsPlaying("church bell"));
		Assert.True(boss.enabled);
		Assert.Equal(14, boss.gameObject.layer);
	}

	[Fact]
	public void ForceFieldSpawnsEnemiesWhileUpAndFallsAtZeroLife()
	{
		var horror = World.Enemy<HorrorAI>(Vector3.zero, EnemyAI.Enemies.Horror, "Hit", HorrorClips);
		// The horror is registered under a name before the level loads, and the same horror is set
		// as the field's `enemyPrefab`.
		Host.RegisterBundle("Field Horror", horror.gameObject);
		GameObject wall = null, barrier = null;
		BoxCollider trigger = null;
		Level(() => {
			wall = World.Root("Force Field", typeof(BoxCollider), typeof(AS_moveTextures), typeof(FieldForce));
			wall.GetComponent<AS_moveTextures>().enabled = false;
			var f = wall.GetComponent<FieldForce>();
			f.spawnPointsParent = new GameObject("Field Spawn Points").transform;
			f.spawnPointsParent.position = new Vector3(10, 0, 400);
			World.Child(f.spawnPointsParent, "Field Spawn Point").transform.position = new Vector3(10, 0, 400);
			f.enemyPrefab = horror.transform;
			barrier = World.Child(wall.transform, "Barrier", typeof(MeshRenderer));
			f.disableGameObjects = new[] { barrier };
			f.smokeEffect = World.Prefab("Field Smoke");
			f.smokePoint = wall.transform;
			f.SFXHit = f.SFXDestroyed = World.Clip();
			wall.active = true;
			trigger = Box(Trigger<activateForceField>("Force Field Trigger", t => {
				t.moveTexturesScript = wall.GetComponent<AS_moveTextures>();
				t.fieldForceScript = f;
				t.SFXSound = World.Clip();
			}).gameObject);
		});
		var textures = wall.GetComponent<AS_moveTextures>();
		var field = wall.GetComponent<FieldForce>();
		int Enemies() => UnityEngine.Object.FindObjectsOfType(typeof(HorrorAI)).Length;

		// Entering the trigger starts the moving textures and shows a text panel; the first enemy
		// appears enabled, on layer 14, within 1.1 s.
		Host.Trigger("Enter", trigger, Body());
		Assert.True(textures.enabled);
		Assert.NotNull(GameObject.Find("Text Panel"));
		Host.Run(1.1f);
		Assert.Equal(1, Enemies());
		var enemy = (HorrorAI)UnityEngine.Object.FindObjectsOfType(typeof(HorrorAI))[0];
		Assert.True(enemy.enabled);
		Assert.Equal(14, enemy.gameObject.layer);
		Host.Trigger("Exit", trigger, Body());
		Assert.Null(GameObject.Find("Text Panel"));
		// Re-entering doesn't spawn at once: the count stays at 1 after 1.1 s and reaches 2 only
		// within 10 s of re-entering.
		Host.Trigger("Enter", trigger, Body());
		Host.Run(1.1f);
		Assert.Equal(1, Enemies());
		Host.Run(8.9f);
		Assert.Equal(2, Enemies());

		// Neither a layer 13 tornado nor a layer 21 staff lowers the field's 500 life.
		foreach (var miss in new[] { Thing("Tornado", 13, "Tornado"), Thing("Staff", 21) })
			Host.Trigger("Enter", Box(wall), Box(miss));
		Assert.Equal(500f, field.life);
		var fireball = Box(Thing("Fireball", 13, "Fireball"));
		// Ten fireball hits bring 500 life to zero, so each one takes at least 50.
		for (int i = 0; i < 10; i++) Host.Trigger("Enter", Box(wall), fireball);
		Assert.True(field.isDestroyed);
		Assert.False(barrier.active);
		// A hit after the fall adds no second smoke clone, and no more enemies spawn over the next
		// 12 s.
		Host.Trigger("Enter", Box(wall), fireball);
		Assert.Single(Array.FindAll(UnityEngine.Object.FindObjectsOfType(typeof(GameObject)), o => o.name == "Field Smoke(Clone)"));
		Host.Run(12f);
		Assert.Equal(2, Enemies());
		// Once the field is down, its trigger no longer shows the text panel.
		Host.Trigger("Enter", trigger, Body());
		Assert.Null(GameObject.Find("Text Panel"));
	}

	[Fact]
	public void OneTimeDoorIgnoresLaterTouchesAndASwitchWithoutDoorOnlyShowsTheButton()
	{
		Level();
		var door = Door("Door", "Door Open");
		var single = Switch<OpenSingleDoor>("Door Switch", d => {
			d.singleDoor = door;
			d.oneTimeUse = true;
			d.SFXOpenDoor = d.SFXCloseDoor = d.SFXSwitch = World.Clip();
		});
		var empty = World.Root("Broken Switch", typeof(BoxCollider), typeof(UseSwitch));
		empty.active = true;
		Host.Frame();
		var button = single.GetComponent<UIButton3D>();
		// With `oneTimeUse` the first tap opens the door within 1.5 s; a second tap 2.5 s later
		// leaves it idle.
		button.Tap();
		Host.Run(1.5f);
		Assert.True(door.IsPlaying("Door Open"));
		Host.Run(1f);
		button.Tap();
		Host.Run(1.1f);
		Assert.False(door.IsPlaying("Door Open"));

		// "Broken Switch" has neither an Animation nor a door child; entering it still shows the
		// Use panel while setting neither handoff field, and tapping hides the panel with no
		// exception logged.
		var log = World.Capture(() => {
			Host.Trigger("Enter", Box(empty), Body());
			Assert.NotNull(GameObject.Find("Use button Panel"));
			Assert.Null(GameManager.scriptOpenDoor ?? (object)GameManager.scriptOpenSingleDoor);
			UseButton().Tap();
			Host.Frame();
		});
		Assert.Null(GameObject.Find("Use button Panel"));
		Assert.DoesNotContain("Exception", log);
	}
}
