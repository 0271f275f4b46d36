/*
 * Drives the player's overlay screens through a hosted level: each test starts the level with
 * Play, taps UI buttons by object name, reads SpriteText labels and checks which panels exist.
 * Pausing is checked through GameManager.gamePaused, Time.timeScale and whether Time.time moves
 * while Host.Run advances. GameManager's static fields hold the game state, so a test that sets
 * them before Play starts the level from those values. DoorSwitch builds a Use switch whose
 * trigger the tests enter and leave to show the Use button and open the doors.
 */
using UnityEngine;
using Xunit;

// The player's HUD and screens (issue 7): modal window, text panel, Use button, stats screen, spell book, pick-ups, store.
public class PlayerScreensTests : HostTest
{
	/// <summary>
	/// Runs one frame after building the level so the player's start-up code has run before any tap
	/// or assertion.
	/// </summary>
	static PlayerMain Play() { var p = World.Level(); Host.Frame(); return p; }
	/// <summary>
	/// Finds the button by its object name, so the object has to be active at that moment, since
	/// GameObject.Find skips inactive objects.
	/// </summary>
	static void Tap(string name) => GameObject.Find(name).GetComponent<UIButton>().Tap();
	static string Text(string name) => GameObject.Find(name).GetComponent<SpriteText>().Text;
	/// <summary>
	/// A panel counts as shown while its object is active; Find returns null for an inactive or
	/// destroyed one.
	/// </summary>
	static bool Shown(string panel) => GameObject.Find(panel) != null;

	// A Use switch as a level holds it: a trigger with a "Switch On" clip and its "Cube" child with the double door.
	static OpenDoors DoorSwitch(out BoxCollider trigger)
	{
		// The switch root carries the trigger collider, the animation that plays "Switch On" and
		// the UseSwitch script; the OpenDoors script sits on the child named "Cube".
		var sw = World.Root("Door Switch", typeof(BoxCollider), typeof(Animation), typeof(UseSwitch));
		sw.animation.AddClip(new AnimationClip(), "Switch On");
		var doors = World.Child(sw.transform, "Cube", typeof(OpenDoors)).GetComponent<OpenDoors>();
		doors.doorLeft = World.Child<Animation>(sw.transform, "Door Left");
		doors.doorRight = World.Child<Animation>(sw.transform, "Door Right");
		// Each door gets an "Open" clip that does not play on its own, so a later
		// IsPlaying("Open") can only come from the switch having opened it.
		foreach (var door in new[] { doors.doorLeft, doors.doorRight }) {
			door.playAutomatically = false;
			door.clip = new AnimationClip { name = "Open" };
			door.AddClip(door.clip, "Open");
		}
		// One audio clip serves as both the door sound and the switch sound.
		doors.SFXOpenDoor = doors.SFXSwitch = World.Clip();
		// The root is activated only after every field is set, so the scripts start with all their
		// references in place.
		sw.active = true;
		trigger = sw.GetComponent<BoxCollider>();
		return doors;
	}

	[Fact]
	public void ModalWindowPausesUntilClosedTextPanelTimesOutUseButtonFollowsTheSwitch()
	{
		var player = Play();
		player.showModalWindow("Hint", "Read this");
		player.showModalWindow("Other", "Not now"); // one overlay at a time
		Assert.Equal("Hint", Text("Title Modal"));
		Assert.Equal("Read this", Text("Description Modal"));
		Assert.True(Shown("Help Panel") && Shown("Black background"));
		// While the window is up, the overlay camera is on and the left joystick object is gone.
		Assert.True(GameObject.Find("Overlay Camera").GetComponent<Camera>().enabled);
		Assert.Null(GameObject.Find("Left Joystick"));
		// Time.time does not move across a second of hosted running, which shows the window set
		// the time scale to zero.
		float time = Time.time;
		Host.Run(1f);
		Assert.Equal(time, Time.time);
		// Closing must undo all of it: both panels gone, the pause flag cleared, the time scale
		// back to 1 and another overlay allowed.
		Tap("closeHelpPanel");
		Assert.False(Shown("Help Panel") || Shown("Black background"));
		Assert.False(GameManager.gamePaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(GameManager.canOverlayWindow);

		// The text panel stays up for 15 s: still there at 14.9 s and gone by 15.1 s.
		player.showPanelText();
		Host.Run(14.9f);
		Assert.True(Shown("Text Panel"));
		Host.Run(0.2f);
		Assert.False(Shown("Text Panel"));
		// hidePanelText removes the panel at once, without waiting for the timeout.
		player.showPanelText();
		player.hidePanelText();
		Assert.False(Shown("Text Panel"));

		BoxCollider trigger;
		DoorSwitch(out trigger);
		// One frame lets the new switch start before its trigger is entered.
		Host.Frame();
		var body = player.GetComponent<CharacterController>();
		// Entering the switch's trigger with the player's CharacterController shows the Use
		// button; leaving hides it and leaves GameManager.scriptOpenDoor null, so no door stays
		// armed.
		Host.Trigger("Enter", trigger, body);
		Assert.True(Shown("Use button Panel"));
		Host.Trigger("Exit", trigger, body);
		Assert.False(Shown("Use button Panel"));
		Assert.Null(GameManager.scriptOpenDoor);
	}

	[Fact]
	public void StatsScreenSpendsPointsUnlocksSpellsShowsHelpAndUsesTheDoor()
	{
		// One point of each kind is set before the level starts, so the stats screen has exactly
		// one of each to spend.
		GameManager.physicPoints = 1;
		GameManager.magicPoints = 1;
		var player = Play();
		Tap("showPanel");
		Assert.True(Shown("Stats"));
		Assert.Equal("1", Text("Physic points"));
		// The pause and the removal of the main camera come 0.6 s after the screen opens, not at
		// the tap.
		Host.Run(0.6f);
		Assert.True(GameManager.gamePaused);
		Assert.Null(GameObject.Find("Main Camera"));

		// Spending the one physic point lifts strength from 10 to 11 and leaves 0 points.
		Tap("Physic up 0");
		Assert.Equal(11, GameManager.playerStrength);
		Assert.Equal("11", Text("Physic value 0"));
		Assert.Equal("0", Text("Physic points"));
		Tap("Physic up 1"); // no points left: hidden, nothing spent
		Assert.Equal(5, GameManager.playerDefense);
		Assert.Equal(0, GameManager.physicPoints);

		Tap("Magic up 2"); // holy
		// Holy level 1 brings holy damage 2 and protection 0.5, puts spell icon 13 in the book's
		// sixth place and opens the new-spell window naming the tornado.
		Assert.Equal(1, GameManager.holyLevel);
		Assert.Equal(2, GameManager.holyDamage);
		Assert.Equal(0.5f, GameManager.holyProtection);
		Assert.Equal("1", Text("Magic value 2"));
		var spells = GameObject.Find("Spell Manager").GetComponent<SpellManager>();
		Assert.Same(spells.spellIcon[13], GameObject.Find("Spell slot 6").renderer.material);
		Assert.True(Shown("Help Panel"));
		Assert.Equal("Upgrade 0", Text("Title Modal"));
		Assert.Equal("Upgrade 32", Text("Description Modal"));
		Assert.False(GameObject.Find("New Spell Icon").GetComponent<UIButton>().IsHidden());
		Assert.Equal("tornado", Text("New Spell Text"));
		Tap("closeHelpPanel");
		Assert.False(Shown("Help Panel"));
		Assert.True(GameManager.gamePaused); // the stats screen is still open

		// Each stat's help button opens the modal window with that stat's own title and text; help
		// 5 also shows the magic legend with its texture.
		Tap("Stat help 1");
		Assert.Equal("Help 1", Text("Title Modal"));
		Assert.Equal("Explained 1", Text("Description Modal"));
		Tap("closeHelpPanel");
		Tap("Stat help 5");
		Assert.True(Shown("Magic Legend"));
		Assert.Equal("Legend 2", GameObject.Find("Stats Script").GetComponent<showStats>().legendMaterial.mainTexture.name);
		Tap("closeHelpPanel");

		// Closing the screen lifts the pause and brings back both the main and the UI camera.
		Tap("hidePanel");
		Assert.False(Shown("Stats"));
		Assert.False(GameManager.gamePaused);
		Assert.NotNull(GameObject.Find("Main Camera"));
		Assert.NotNull(GameObject.Find("UI Camera"));
		// Shut before the 0.6 s delay has passed, the screen never pauses the game, so the delayed
		// step does nothing once the screen is closed.
		Tap("showPanel");
		Tap("hidePanel");	// shut at once: the game goes on
		Host.Run(0.6f);
		Assert.False(GameManager.gamePaused);
		Assert.NotNull(GameObject.Find("Main Camera"));
		// Shut and reopened within the delay, the overlay camera is still on after 0.6 s: the
		// first close's cleanup does not undo the second open.
		Tap("showPanel");
		Tap("hidePanel");
		Tap("showPanel");	// open again at once: the overlay stays on
		Host.Run(0.6f);
		Assert.True(GameObject.Find("Overlay Camera").GetComponent<Camera>().enabled);
		Tap("hidePanel");

		// The Use button opens the door whose switch the player stands in.
		BoxCollider trigger;
		var doors = DoorSwitch(out trigger);
		Host.Frame();
		Host.Trigger("Enter", trigger, player.GetComponent<CharacterController>());
		// Tapping Use inside the trigger hides the button, clears scriptOpenDoor and plays "Switch
		// On"; both doors play "Open" only after about a second.
		Tap("touchUseButton");
		Assert.Null(GameManager.scriptOpenDoor);
		Assert.False(Shown("Use button Panel"));
		Assert.True(trigger.animation.IsPlaying("Switch On"));
		Host.Run(1.1f);
		Assert.True(doors.doorLeft.IsPlaying("Open") && doors.doorRight.IsPlaying("Open"));
	}

	[Fact]
	public void SpellBookPausesAndDescribesThePressedIconInTheLanguage()
	{
		// Spanish is set before the level starts, so the book's texts come in that language from
		// the start.
		GameManager.Lang = GameManager.Languages.spanish;
		Play();
		Tap("bringBook");
		Assert.True(Shown("Book"));
		Assert.True(GameManager.gamePaused);
		// Before any icon is pressed the title shows entry 16; pressing slot 2 shows entry 1's
		// title and description.
		Assert.Equal("Título 16", Text("Spell Title"));
		Tap("Spell slot 2"); // holy strike
		Assert.Equal("Título 1", Text("Spell Title"));
		Assert.Equal("Sobre 1", Text("Spell Description"));
		Assert.True(Shown("Dialog description"));
		// Closing the book lifts the pause and allows another overlay.
		Tap("closeBook");
		Assert.False(Shown("Book"));
		Assert.False(GameManager.gamePaused);
		Assert.True(GameManager.canOverlayWindow);
	}

	[Fact]
	public void PotionAndChestGiveOnceScoreFloatsStoreOpensAndCloses()
	{
		var player = Play();
		var body = player.GetComponent<CharacterController>();
		// Health is lowered to 50 so the potion's gain can be seen.
		player.GetComponent<MyHealth>().setHealth(50);
		var potion = World.Root("Potion", typeof(SphereCollider), typeof(Potion));
		potion.GetComponent<Potion>().glowParticles = World.Child(potion.transform, "Glow", typeof(ParticleSystem), typeof(MeshRenderer)).GetComponent<ParticleSystem>();
		potion.active = true;
		Host.Frame();
		// The potion is entered twice but heals once: health goes from 50 to 60 and the potion
		// object is turned off.
		Host.Trigger("Enter", potion.GetComponent<SphereCollider>(), body);
		Host.Trigger("Enter", potion.GetComponent<SphereCollider>(), body);
		Assert.Equal(60f, GameManager.health);
		Assert.False(potion.active);
		var bare = World.Root("Mana Potion", typeof(SphereCollider), typeof(Potion)); // no glow
		bare.GetComponent<Potion>().PotionType = Potion.typePotion.mana;
		// Even without glow particles the mana potion gets used and turned off.
		bare.active = true;
		Host.Frame();
		Host.Trigger("Enter", bare.GetComponent<SphereCollider>(), body);
		Assert.False(bare.active);

		var chest = World.Root("Chest", typeof(BoxCollider), typeof(Animation), typeof(Chest));
		chest.animation.AddClip(new AnimationClip(), "ChestAnim");
		var script = chest.GetComponent<Chest>();
		// The chest uses the score prefab the game manager holds, so its text comes from the
		// shared Text pool.
		script.scorePrefab = GameObject.Find("Game Manager").GetComponent<GameManager>().prefabScore;
		script.scorePosition = World.Child(chest.transform, "Score Point").transform;
		script.SFXOpenChest = script.SFXCollectItem = World.Clip();
		chest.active = true;
		Host.Frame();
		// Entered twice, the chest opens once: 50 experience and a single "+50" score text.
		Host.Trigger("Enter", chest.GetComponent<BoxCollider>(), body);
		Host.Trigger("Enter", chest.GetComponent<BoxCollider>(), body);
		Assert.True(chest.animation.IsPlaying("ChestAnim"));
		Assert.Equal(50, GameManager.experience);
		Assert.Equal("+50", Text("Score Text"));
		var score = GameObject.Find("prefabScore(Clone)");
		Assert.True(Shown("Score Panel"));
		// After 2.6 s the score object is inactive; spawning from the Text pool gives back that
		// same transform, and showText sets a new label on it.
		Host.Run(2.6f);
		Assert.False(score.active); // back in the Text pool
		var again = PoolManager.Pools["Text"].Spawn(script.scorePrefab, Vector3.zero, Quaternion.identity);
		Assert.Same(score.transform, again);
		again.GetComponent<Score>().showText("Boss!");
		Assert.Equal("Boss!", Text("Score Text"));

		// The store gets its panel, its click sound and two buttons wired to it before it is
		// activated.
		var store = World.Root("Store", typeof(Store));
		store.GetComponent<Store>().myPanel = World.Panels(store.transform, "Store Manager", "Panel Store");
		store.GetComponent<Store>().SFXClick = World.Clip();
		World.Button(store.transform, "showStore", store.GetComponent<Store>());
		World.Button(store.transform, "closeStore", store.GetComponent<Store>());
		store.active = true;
		Tap("showStore");
		Assert.True(Shown("Panel Store"));
		Tap("bringBook"); // one overlay at a time
		Assert.False(Shown("Book"));
		// Closing the store hides its panel and allows another overlay again.
		Tap("closeStore");
		Assert.False(Shown("Panel Store"));
		Assert.True(GameManager.canOverlayWindow);
	}
}
