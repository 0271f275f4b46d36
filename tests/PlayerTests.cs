/*
 * Exercises the player controller in a hosted level: keys, simulated touches and joystick values
 * drive movement and the head camera; HUD buttons found by tag or name drive melee, blocking and
 * casting; direct calls drive hits, experience, death and revive. Results are read back from the
 * player's state and animations, the static GameManager fields for health, mana, experience and
 * level, and the HUD labels and bars. Host.Frame and Host.Run advance time, so cool-downs, delays
 * and timeouts are checked by running just under or just over them. Several expected values are
 * worked out from the player's stats inside the assertions.
 */
using System;
using UnityEngine;
using Xunit;

// The player (issue 7): movement, melee, spells, spell bar, experience, death and revive.
public class PlayerTests : HostTest
{
	/// <summary>
	/// Builds a touch with the given finger id and phase at a screen position, for Host.SetTouches.
	/// </summary>
	static Touch Finger(int id, TouchPhase phase, float x, float y) => new Touch { fingerId = id, phase = phase, position = new Vector2(x, y) };
	/// <summary>
	/// Finds a HUD button by its tag; the tagged object has to be active.
	/// </summary>
	static UIButton Button(string tag) => GameObject.FindGameObjectWithTag(tag).GetComponent<UIButton>();
	// The level started, with no chance of the random divine strength and ancient power buffs (their slow-motion scenes).
	static PlayerMain Play() { GameManager.playerDexterity = GameManager.playerFaith = -1; var p = World.Level(); Host.Frame(); return p; }

	[Fact]
	public void ArrowKeysAndJoysticksMoveAndTurnThePlayerAndTheHeadCamera()
	{
		var player = Play();
		var t = player.transform;
		// Ten frames with the up arrow held: the expected z, 20 + 10 * 9 * 0.02 = 21.8, adds 9 *
		// 0.02 per frame to the start at 20.
		Host.SetKey(KeyCode.UpArrow, true);
		Host.Frame(10);
		Assert.Equal(PlayerMain.state.running, player.playerState);
		Assert.True(player.animation.IsPlaying("run"));
		Assert.Equal(20 + 10 * 9 * 0.02f, t.position.z, 3);
		Host.SetKey(KeyCode.UpArrow, false);
		// Ten frames of turning left: 360 - 10 * 1.5 * 100 * 0.02 = 330 degrees; releasing the key
		// leaves the player idle.
		Host.SetKey(KeyCode.LeftArrow, true);
		Host.Frame(10);
		Host.SetKey(KeyCode.LeftArrow, false);
		Assert.Equal(360 - 10 * 1.5f * 100 * 0.02f, t.eulerAngles.y, 2);
		Assert.Equal(PlayerMain.state.idle, player.playerState);

		// A finger on the left half brings the floating move pad; pushed up it runs, pushed right it strafes.
		var pad = GameObject.Find("LeftTouchPad").GetComponent<Joystick>();
		// A touch at (200, 200) starts on the left half; the pad's position and tap count are set
		// by hand, since the test drives the joystick values itself.
		Host.SetTouches(Finger(1, TouchPhase.Began, 200, 200));
		pad.position = new Vector2(0, 1);
		pad.tapCount = 1;
		var from = t.position;
		Host.Frame(10);
		Assert.Equal(PlayerMain.state.running, player.playerState);
		// In ten frames the player moves more than 1.5 along its facing.
		Assert.True(Vector3.Dot(t.position - from, t.forward) > 1.5f);
		pad.position = new Vector2(1, 0);
		// The facing is saved before strafing so the sideways check uses the right-hand vector,
		// Cross(up, forward), of the start.
		var forward = t.forward;
		from = t.position;
		Host.Frame(10);
		Assert.Equal(PlayerMain.state.strafeToRight, player.playerState);
		Assert.True(Vector3.Dot(t.position - from, Vector3.Cross(Vector3.up, forward)) > 1.5f);
		// Lifting the finger and clearing the tap count bring the player back to idle within two
		// frames.
		Host.SetTouches(Finger(1, TouchPhase.Ended, 200, 200));
		pad.tapCount = 0;
		Host.Frame(2);
		Assert.Equal(PlayerMain.state.idle, player.playerState);

		// A tap on the right pad switches to the head camera, which its stick turns.
		var head = GameObject.Find("RightTouchPad").GetComponent<Joystick>();
		var headCamera = t.FindChild("Head Camera");
		// A tap at (1000, 300) falls on the right pad; one frame swaps the main camera for the
		// head camera.
		Host.SetTouches(Finger(2, TouchPhase.Began, 1000, 300));
		head.tapCount = 1;
		Host.Frame(1);
		Assert.True(headCamera.GetComponent<Camera>().enabled);
		Assert.False(GameObject.Find("Main Camera").GetComponent<Camera>().enabled);
		// With the finger held and the stick pushed right, ten frames turn the head camera more
		// than 10 degrees.
		head.isFingerDown = true;
		head.position = new Vector2(1, 0);
		Host.Frame(10);
		Assert.True(headCamera.localEulerAngles.y > 10);
	}

	[Fact]
	public void AFallOfSixOrMoreHurtsByDifficulty()
	{
		var player = Play();
		var t = player.transform;
		// The ground box is 1 high with its centre at y = -20.5, so its top is at y = -20.
		var ground = new GameObject("Ground").AddComponent<BoxCollider>();
		ground.gameObject.layer = 8;
		ground.size = new Vector3(100, 1, 100);
		ground.transform.position = new Vector3(10, -20.5f, 20);
		// fall puts the player at y = 0, runs a frame to check it is falling, then moves it down
		// by drop and reports a controller hit with the ground; it returns the health lost.
		Func<float, float> fall = drop => {
			float before = GameManager.health;
			t.position = new Vector3(10, 0, 20);
			Host.Frame();
			Assert.Equal(PlayerMain.state.falling, player.playerState);
			t.position = new Vector3(10, -drop, 20);
			Host.ControllerHit(player.GetComponent<CharacterController>(), ground);
			return before - GameManager.health;
		};
		// A drop of 5 costs nothing and ends the fall; a drop of 10 costs 10 on normal and 20 on
		// hard; on hardcore a drop of 6 kills, and the dead player stays in the falling state.
		Assert.Equal(0f, fall(5));
		Assert.Equal(PlayerMain.state.idle, player.playerState);
		Assert.Equal(10f, fall(10), 3);
		GameManager.difficulty = GameManager.gameDifficulty.hard;
		Assert.Equal(20f, fall(10), 3);
		GameManager.difficulty = GameManager.gameDifficulty.hardcore;
		fall(6);
		Assert.True(player.imDead);
		Assert.Equal(PlayerMain.state.falling, player.playerState);
	}

	[Fact]
	public void AttackBlockAndDodgeButtonsAndEnemyHitsThroughMyHealth()
	{
		var player = Play();
		var attack = Button("GUIAttackButton");
		// The first tap plays attack1; a second tap within 0.5 s does not start attack2, but one
		// after the cool-down does.
		attack.Tap();
		Host.Frame();
		Assert.True(player.animation.IsPlaying("attack1"));
		attack.Tap(); // within the 0.5 s cool-down: ignored
		Host.Frame();
		Assert.False(player.animation.IsPlaying("attack2"));
		Host.Run(0.5f);
		attack.Tap();
		Host.Frame();
		Assert.True(player.animation.IsPlaying("attack2"));

		// Hits counted by the enemies show the combo text.
		var hits = GameObject.Find("Hit text").GetComponent<SpriteText>();
		// Each call with false adds a hit: "1 hit", then "2 hits"; the panel is gone 3.1 s later.
		player.showHitPoints(false);
		Assert.Equal("1 hit", hits.Text);
		player.showHitPoints(false);
		Assert.Equal("2 hits", hits.Text);
		Assert.NotNull(GameObject.Find("Panel Hit Points"));
		Host.Run(3.1f);
		Assert.Null(GameObject.Find("Panel Hit Points"));

		// Right shift dodges to the right; the second's wait lets the dodge end before blocking
		// starts.
		Host.SetKey(KeyCode.RightShift, true);
		Host.Frame();
		Assert.True(player.animation.IsPlaying("dodgeToRight"));
		Assert.True(player.isDodging());
		Host.Run(1f);

		// Defense 5: a hit loses 5 * 0.65 / 6, or (5 * 4) / 6 = 3 while blocking; hits within 0.5 s count once.
		Button("GUIBlockButton").Tap();
		Assert.True(player.imBlocking());
		// Blocked: 10 - 3 = 7 is lost, leaving 93, and takingHit does not play; the second hit
		// within 0.5 s changes nothing.
		player.getEnemyHit(10, Vector3.zero, Quaternion.identity);
		Assert.Equal(93f, GameManager.health, 3);
		Assert.False(player.animation.IsPlaying("takingHit"));
		player.getEnemyHit(10, Vector3.zero, Quaternion.identity);
		Assert.Equal(93f, GameManager.health, 3);
		Host.Run(1f);
		// A second later the block no longer applies: 10 - 5 * 0.65 / 6 ≈ 9.46 is lost, leaving
		// about 83.54, and the health bar shows health / 100.
		player.getEnemyHit(10, Vector3.zero, Quaternion.identity);
		Assert.Equal(83f + 5 * 0.65f / 6f, GameManager.health, 3);
		Assert.True(player.animation.IsPlaying("takingHit"));
		Assert.Equal(GameManager.health / 100f, GameObject.FindGameObjectWithTag("GUIHealthBar").GetComponent<UIProgressBar>().Value, 3);
		// A shield takes a further 2 + holyProtection off each hit.
		float health = GameManager.health;
		// With the shield up and holyProtection 0 here, the loss is 10 - 2 - 0.54 ≈ 7.46.
		player.GetComponent<MyHealth>().setShield(true);
		Host.Run(1f);
		player.getEnemyHit(10, Vector3.zero, Quaternion.identity);
		Assert.Equal(health - (8 - 5 * 0.65f / 6f), GameManager.health, 3);
	}

	[Fact]
	public void MagicButtonCastsTheSelectedSpellWhenManaAllows()
	{
		var player = Play();
		var t = player.transform;
		var cast = Button("GUICastButton");
		// The fireball in the first slot costs 6 mana, 100 to 94, and the mana bar shows 0.94.
		cast.Tap();
		Host.Frame();
		Assert.Equal(94f, GameManager.mana);
		Assert.Equal(0.94f, GameObject.FindGameObjectWithTag("GUIManaBar").GetComponent<UIProgressBar>().Value, 3);
		Assert.True(player.imCastingSpell());
		// After 1.7 s the fireball is one unit ahead of the player in x and z and flies forward at
		// speed 25.
		Host.Run(1.7f);
		var fireball = GameObject.Find("Spell 0(Clone)").transform;
		Assert.Equal(t.position.x + t.forward.x, fireball.position.x, 3);
		Assert.Equal(t.position.z + t.forward.z, fireball.position.z, 3);
		Assert.Equal(t.forward * 25, fireball.GetComponent<Rigidbody>().velocity);

		// Holy strike (slot 2) falls on the aiming marker, which sits on the enemy ahead.
		var enemy = new GameObject("Enemy").AddComponent<BoxCollider>();
		enemy.gameObject.layer = 14;
		enemy.transform.position = t.position + t.forward * 10;
		GameObject.Find("Slot 2").GetComponent<UIButton>().Tap();
		var marker = t.FindChild("targetSpell");
		Assert.True(marker.renderer.enabled);
		Host.Frame();
		Assert.Equal(enemy.transform.position, marker.position);
		// Holy strike costs 3 mana, 94 to 91; 0.8 s later the spell object stands at the enemy's
		// position.
		cast.Tap();
		Host.Frame();
		Assert.Equal(91f, GameManager.mana);
		Host.Run(0.8f);
		Assert.Equal(enemy.transform.position, GameObject.Find("Spell 1(Clone)").transform.position);

		// Too little mana: nothing is cast, nothing spent.
		Host.Run(1f);
		player.GetComponent<MyHealth>().setMana(2);
		cast.Tap();
		Host.Frame();
		Assert.Equal(2f, GameManager.mana);
		Assert.False(player.imCastingSpell());
	}

	[Fact]
	public void HealShieldTeleportAndTrueVisionDoTheirPart()
	{
		var player = Play();
		var t = player.transform;
		var cast = Button("GUICastButton");
		// Taps the bar's "Slot n" button, so select(4) picks the fourth spell in bar order.
		Action<int> select = n => GameObject.Find("Slot " + n).GetComponent<UIButton>().Tap();

		select(4); // heal: refused at full health
		cast.Tap();
		Host.Frame();
		Assert.Equal(100f, GameManager.mana);
		// At 50 health, heal costs 8 mana, 100 to 92, and adds 20 health within 0.9 s.
		player.GetComponent<MyHealth>().setHealth(50);
		cast.Tap();
		Host.Frame();
		Assert.Equal(92f, GameManager.mana);
		Host.Run(0.9f);
		Assert.Equal(70f, GameManager.health);
		Assert.NotNull(GameObject.Find("Heal 4(Clone)"));

		select(5); // shield: one at a time
		// Each second's wait lets the previous cast finish; shield costs 6, 92 to 86, and its
		// object is parented to the player, and a second cast while it is up spends nothing.
		Host.Run(1f);
		cast.Tap();
		Host.Run(0.8f);
		Assert.Equal(86f, GameManager.mana);
		Assert.True(player.GetComponent<MyHealth>().iveShield());
		Assert.Same(t, GameObject.Find("Spell 3(Clone)").transform.parent);
		Host.Run(1f);
		cast.Tap();
		Host.Frame();
		Assert.Equal(86f, GameManager.mana);

		select(3); // teleport: to the marker 20 ahead
		var marker = t.FindChild("targetSpell");
		// Selecting teleport turns on the marker's teleportSpell script and turns off the rotating
		// one.
		Assert.True(marker.GetComponent<teleportSpell>().enabled);
		Assert.False(marker.GetComponent<rotateTargetSpell>().enabled);
		Host.Run(1f);
		// The target 20 ahead is taken before the cast; teleport costs 5, 86 to 81, and lands on
		// it in x and z.
		var to = t.position + t.forward * 20;
		cast.Tap();
		Host.Run(0.8f);
		Assert.Equal(81f, GameManager.mana);
		Assert.Equal(to.x, t.position.x, 3);
		Assert.Equal(to.z, t.position.z, 3);

		// True vision: its panel for 20 s, and teleports free and at once.
		player.activateTrueVision(true);
		Assert.NotNull(GameObject.Find("True Vision"));
		to = t.position + t.forward * 20;
		Host.Run(1f);
		cast.Tap();
		Host.Run(0.15f);
		Assert.Equal(81f, GameManager.mana);
		Assert.Equal(to.z, t.position.z, 3);
		Host.Run(20f);
		Assert.Null(GameObject.Find("True Vision"));
	}

	[Fact]
	public void SpellBarHoldsTheLevelZeroSpellsUnlocksBySchoolAndTakesADroppedSpell()
	{
		// Holy level 1, set before the level starts, unlocks the tornado in the book.
		GameManager.holyLevel = 1;
		Play();
		var spells = GameObject.Find("Spell Manager").GetComponent<SpellManager>();
		Func<int, UIButton> slot = n => GameObject.Find("Slot " + n).GetComponent<UIButton>();
		Func<int, UIButton> book = n => GameObject.Find("Spell slot " + n).GetComponent<UIButton>();
		// Bar indexes 0 to 4, shown as Slot 1 to Slot 5, start with these five spells.
		var start = new[] { SpellManager.Spells.Fireball, SpellManager.Spells.HolyStrike, SpellManager.Spells.Teleport, SpellManager.Spells.Heal, SpellManager.Spells.Shield };
		for (int i = 0; i < 5; i++) Assert.Equal(start[i], spells.getTypeSpellOnSlot(i));
		Assert.Same(spells.spellIcon[1], slot(1).renderer.material);
		// The selected slot shows at full alpha and the others at 0.35.
		Assert.Equal(1f, slot(1).color.a);
		Assert.Equal(0.35f, slot(2).color.a, 3);
		// Holy level 1 unlocked the tornado into the book's sixth place.
		Assert.Same(spells.spellIcon[13], book(6).renderer.material);
		Assert.Null(book(7).renderer.material);

		// Slot 3's button selects index 2, and the highlight moves with it.
		slot(3).Tap();
		Assert.Equal(2, spells.currentSlot);
		Assert.Equal(1f, slot(3).color.a);
		Assert.Equal(0.35f, slot(1).color.a, 3);

		// The tornado dragged from the book onto the first slot (its spell manager set as in the scene) takes it.
		var drop = slot(1).gameObject.AddComponent<dragDropSpells>();
		drop.spellManager = spells;
		Host.Frame();
		var tornado = book(6);
		// Dropping on the first bar slot replaces its spell with the tornado and its icon with
		// spellIcon[13].
		tornado.DropOn(slot(1).gameObject);
		Assert.True(tornado.DropHandled);
		Assert.Equal(SpellManager.Spells.Tornado, spells.getTypeSpellOnSlot(0));
		Assert.Same(spells.spellIcon[13], slot(1).renderer.material);
		// After a frame the book holds a new object in its sixth place.
		Host.Frame();
		// The book keeps a working copy of the dragged icon: pressed, it shows its description.
		var copy = book(6);
		Assert.NotSame(tornado, copy);
		copy.Tap();
		Assert.Equal("Title 5", GameObject.Find("Spell Title").GetComponent<SpriteText>().Text);
		// The same spell again is refused.
		copy.DropOn(slot(1).gameObject);
		Assert.False(copy.DropHandled);
		// The refused drop leaves the book's icon where it is, so the same object is still found.
		Host.Frame();
		Assert.Same(copy, book(6));
	}

	[Fact]
	public void ExperienceRaisesTheLevelWithPointsPanelAndMaxima()
	{
		var player = Play();
		// 60 experience keeps level 1; 110 reaches level 2, giving 2 physic and 1 magic point,
		// raising max health by 4 to 104 and max mana by 5 to 105, and filling both.
		player.addExperience(60);
		Assert.Equal(60, GameManager.experience);
		Assert.Equal(1, GameManager.playerLevel);
		player.addExperience(50);
		Assert.Equal(110, GameManager.experience);
		Assert.Equal(2, GameManager.playerLevel);
		Assert.Equal(2, GameManager.physicPoints);
		Assert.Equal(1, GameManager.magicPoints);
		Assert.Equal("-2-", GameObject.Find("Level Number").GetComponent<SpriteText>().Text);
		Assert.Equal("2", GameObject.Find("Player Level HUD").GetComponent<SpriteText>().Text);
		Assert.NotNull(GameObject.Find("Level Up Panel"));
		Assert.NotNull(GameObject.Find("Level Up Effect(Clone)"));
		Assert.Equal(104f, GameManager.maxHealth);
		Assert.Equal(104f, GameManager.health);
		Assert.Equal(105f, GameManager.maxMana);
		Assert.Equal(105f, GameManager.mana);

		// The first level-up on normal hints at the skill points in a modal window that pauses the game.
		Host.Run(2.1f);
		Assert.Equal("Hint", GameObject.Find("Title Modal").GetComponent<SpriteText>().Text);
		Assert.NotNull(GameObject.Find("Help Panel"));
		Assert.Equal(0f, Time.timeScale);
		GameObject.Find("closeHelpPanel").GetComponent<UIButton>().Tap();
		Assert.Equal(1f, Time.timeScale);
		Host.Run(2.5f); // 4 s of play after the level-up
		Assert.Null(GameObject.Find("Level Up Panel"));
		Assert.Null(GameObject.Find("Level Up Effect(Clone)"));
	}

	[Fact]
	public void DeathShowsTheDeathCameraAndPanelAndContinueRevivesAtTheLastCheckpoint()
	{
		var player = Play();
		var t = player.transform;
		// The checkpoint is given a child camera named after it; entering its trigger makes
		// checkpoint 1 the one to load.
		var checkpoint = World.Root("Checkpoint 1", typeof(BoxCollider));
		World.Child(checkpoint.transform, "Checkpoint 1 camera");
		checkpoint.AddComponent<Checkpoint>();
		checkpoint.transform.position = new Vector3(50, 0, 60);
		checkpoint.active = true;
		Host.Trigger("Enter", checkpoint.GetComponent<BoxCollider>(), player.GetComponent<CharacterController>());
		Assert.Equal(1, GameManager.checkpointToLoad);
		// The player is moved away so the revive position can be checked.
		t.position = new Vector3(80, 0, 90);

		// 150 damage kills: the script is disabled, a die animation plays, the main camera
		// switches to its death mode and the music to track 3.
		player.delHealth(150);
		Assert.True(player.imDead);
		Assert.False(player.enabled);
		Assert.True(player.animation.IsPlaying("die1") || player.animation.IsPlaying("die2"));
		var main = GameObject.Find("Main Camera");
		Assert.True(main.GetComponent<CameraDeath>().enabled);
		Assert.True(main.GetComponent<Camera>().enabled);
		var music = GameObject.Find("Music Manager").GetComponent<MusicController>();
		Assert.Same(music.tracks[3], music.audio.clip);
		var before = main.transform.position;
		Host.Run(1f);
		Assert.NotEqual(before, main.transform.position); // circles the body
		// Dead: further damage is ignored and the death path does not run twice.
		player.SendMessage("OnDamage", 10f);
		player.getEnemyHit(10, t.position, Quaternion.identity);
		player.instantKill();
		// Health stays at 0 and the continue count at 4 after the extra damage and kill.
		Assert.Equal(0f, GameManager.health);
		Assert.Equal(4, GameManager.continues);

		// Continue removes the death panel, restores full health and mana, puts the player idle at
		// the checkpoint at (50, 0, 60), plays track 9, and lets hits count again.
		GameObject.Find("Continue button").GetComponent<UIButton>().Tap();
		Assert.Null(GameObject.Find("Panel Death"));
		Assert.False(player.imDead);
		Assert.True(player.enabled);
		Assert.False(main.GetComponent<CameraDeath>().enabled);
		Assert.Equal(100f, GameManager.health);
		Assert.Equal(100f, GameManager.mana);
		Assert.Equal(new Vector3(50, 0, 60), t.position);
		Assert.True(player.animation.IsPlaying("idle1"));
		Assert.Same(music.tracks[9], music.audio.clip);
		player.getEnemyHit(10, t.position, Quaternion.identity);
		Assert.True(GameManager.health < 100f);
	}

	[Fact]
	public void ComboCountsHitsWithinOneAndAHalfSecondsAndKillsUseAllEightWords()
	{
		var player = Play();
		var text = GameObject.Find("Hit text").GetComponent<SpriteText>();
		// Ten hits within the window give "Master!", and the eleventh shows "11 hits".
		for (int i = 1; i <= 10; i++) player.showHitPoints(false);
		Assert.Equal("Master!", text.Text);
		player.showHitPoints(false);
		Assert.Equal("11 hits", text.Text);
		// After 1.6 s, past the 1.5 s window, the count starts over at 1.
		Host.Run(1.6f);
		player.showHitPoints(false);
		Assert.Equal("1 hit", text.Text);
		var words = new System.Collections.Generic.HashSet<string>();
		// Each kill call picks one of eight words; 400 calls collect all eight.
		for (int i = 0; i < 400; i++) { player.showHitPoints(true); words.Add(text.Text); }
		Assert.Equal(new[] { "Awesome!", "Fuck yeah!", "Good!", "Killer!", "Nice!", "Superb!", "Yeah!", "Yes!" }, new System.Collections.Generic.SortedSet<string>(words));
	}

	[Fact]
	public void ExperienceGivesOneLevelACallAndNoneWhenDeadOrAtTheTop()
	{
		var player = Play();
		player.addExperience(350); // past three thresholds: one level
		Assert.Equal(2, GameManager.playerLevel);
		Assert.Equal(350, GameManager.experience);
		// A call with 0 experience still grants the next pending level.
		player.addExperience(0);
		Assert.Equal(3, GameManager.playerLevel);
		// From level 19, 2000 more lifts the player to 20 and gives 2 magic points; at level 20
		// further experience is not added, so the total stays 2350.
		GameManager.playerLevel = 19;
		GameManager.magicPoints = 0;
		player.addExperience(2000);
		Assert.Equal(20, GameManager.playerLevel);
		Assert.Equal(2, GameManager.magicPoints); // one more at level 20
		player.addExperience(10);
		Assert.Equal(2350, GameManager.experience);
		// While dead, the player gains neither experience nor a level.
		GameManager.playerLevel = 5;
		player.delHealth(500);
		player.addExperience(10);
		Assert.Equal(2350, GameManager.experience);
		Assert.Equal(5, GameManager.playerLevel);
	}

	[Fact]
	public void ALightningBallStartedDuringTheAncientPowerSceneLeavesAPendingArcaneMissile()
	{
		var player = Play();
		var gm = GameObject.Find("Game Manager").GetComponent<GameManager>();
		// Both spell prefabs held by the game manager get a Rigidbody before use, so their clones
		// carry one.
		gm.arcaneMissile.gameObject.AddComponent<Rigidbody>();
		gm.lightningBall.gameObject.AddComponent<Rigidbody>();
		// The first slot is switched to arcane missile, which costs 6 mana.
		GameObject.Find("Spell Manager").GetComponent<SpellManager>().changeSpellSlot(0, SpellManager.Spells.ArcaneMissile);
		Button("GUICastButton").Tap();
		Host.Frame();
		Assert.Equal(94f, GameManager.mana);
		// The ancient power camera is on while MakeLightningBall starts and off 0.5 s later; 1.5 s
		// after that, both the lightning ball and the arcane missile clones exist.
		var scene = player.transform.FindChild("Ancient Power Camera").GetComponent<Camera>();
		scene.enabled = true;
		player.StartCoroutine("MakeLightningBall");
		Host.Run(0.5f);
		scene.enabled = false;
		Host.Run(1.5f);
		Assert.NotNull(GameObject.Find("lightningBall(Clone)"));
		Assert.NotNull(GameObject.Find("arcaneMissile(Clone)"));
	}

	[Fact]
	public void AimingMarkersStopShortOfAWallAndTakeTheNearestEnemyInFront()
	{
		var player = Play();
		var t = player.transform;
		var marker = t.FindChild("targetSpell");
		GameObject.Find("Slot 2").GetComponent<UIButton>().Tap(); // holy strike: the rotating marker
		Host.Frame();
		// With nothing ahead, the marker sits 15 in front of the player.
		Assert.Equal(t.position.z + 15, marker.position.z, 3);
		var wall = new GameObject("Wall").AddComponent<BoxCollider>();
		wall.gameObject.layer = 8;
		wall.size = new Vector3(20, 20, 1);
		// The wall's near face is at z + 10 (centre 10.5, depth 1), and the marker stops 2 short
		// of it, at z + 8.
		wall.transform.position = t.position + new Vector3(0, 0, 10.5f);
		Host.Frame();
		Assert.Equal(t.position.z + 8, marker.position.z, 3);
		Func<float, BoxCollider> enemy = z => {
			var e = new GameObject("Enemy").AddComponent<BoxCollider>();
			e.gameObject.layer = 14;
			e.transform.position = t.position + new Vector3(0, 0, z);
			return e;
		};
		enemy(-3); // behind: ignored
		Host.Frame();
		Assert.Equal(t.position.z + 8, marker.position.z, 3);
		// Of the enemies at 12 and 6 ahead, the nearer one takes the marker.
		enemy(12);
		var near = enemy(6);
		Host.Frame();
		Assert.Equal(near.transform.position, marker.position);
		GameObject.Find("Slot 3").GetComponent<UIButton>().Tap(); // teleport: its own marker, short of the wall
		Host.Frame();
		Assert.Equal(t.position.z + 8, marker.position.z, 3);
		// The teleport marker also stays at the player's height.
		Assert.Equal(t.position.y, marker.position.y, 3);
	}
}
