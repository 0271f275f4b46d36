/*
 * Drives the story scripts through the test host, one fact per story piece. Small builders lay out
 * each scene the way the level holds it: a floor, cut-scene cameras on a curve, a two-line dialog,
 * the tower intro and the full ending. Every field is set while the objects are still inactive,
 * and the objects are activated only after that. Each fact then steps single frames, runs seconds
 * with Host.Run or taps the screen. It checks which cameras, panels, texts and music are on and
 * whether the player script has control.
 */
using System;
using UnityEngine;
using Xunit;

// Area 6, jobs 2-6: cut scenes, dialog and talk panels, story triggers, the intro and the ending.
public class StoryTests : HostTest
{
	/// <summary>
	/// Near compares by straight-line distance, not axis by axis. With the default 0.05, wanting
	/// (0,0,0) and getting (0.03,0.04,0) passes, because the distance is exactly 0.05.
	/// </summary>
	static void Near(Vector3 want, Vector3 got, float tolerance = 0.05f) =>
		Assert.True(Vector3.Distance(want, got) <= tolerance, "want " + want + ", got " + got);
	/// <summary>
	/// GameObject.Find returns null when no object has that name, so a missing object stops the
	/// test with a null reference rather than a failed assertion.
	/// </summary>
	static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	static Camera Cam(string name) => Find<Camera>(name);
	/// <summary>
	/// GameObject.Find only sees active objects, so a panel that exists but is deactivated counts
	/// as not shown.
	/// </summary>
	static bool Shown(string panel) => GameObject.Find(panel) != null;
	static Transform Point(string name, float x, float y, float z)
	{
		var t = new GameObject(name).transform;
		t.position = new Vector3(x, y, z);
		return t;
	}
	// A finger taps the screen (right half): it goes down one frame and up the next.
	static void Tap()
	{
		// The touch goes down in one frame and up in the next, so a script watching either phase
		// sees it exactly once per Tap.
		Host.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Began, position = new Vector2(1000, 400) });
		Host.Frame();
		Host.SetTouches(new Touch { fingerId = 1, phase = TouchPhase.Ended, position = new Vector2(1000, 400) });
		Host.Frame();
	}
	// Level `level` with a floor (layer 8) under the spawn point (10, 0, 20) and the scene's own objects.
	static PlayerMain Level(int level, Action scene)
	{
		// The scene callback runs inside the level build, so the caller's objects exist alongside
		// the floor before the first frame.
		var player = World.Level(level, () => {
			var floor = new GameObject("Floor") { layer = 8 }.AddComponent<BoxCollider>();
			floor.size = new Vector3(200, 1, 200);
			// The box is 1 high and centred at y -0.5, so its top face lies at y 0, right under
			// the spawn point.
			floor.transform.position = new Vector3(10, -0.5f, 20);
			scene();
		});
		// One frame is stepped before returning, so the level's scripts have run once before the
		// caller checks anything.
		Host.Frame();
		return player;
	}
	// A cut-scene camera (off) flying `path` for 4 s.
	static CutScene CutScene(string name, CameraPathBezier path, DialogManager dialog)
	{
		var go = World.Root(name, typeof(Camera), typeof(CameraPathBezierAnimator), typeof(CutScene));
		// The camera starts disabled, and startCutScene is expected to switch it on.
		go.GetComponent<Camera>().enabled = false;
		var fly = go.GetComponent<CameraPathBezierAnimator>();
		fly.bezier = path;
		fly.pathTime = 4;
		var cut = go.GetComponent<CutScene>();
		cut.cameraPathScript = fly;
		cut.dialogManagerScript = dialog;
		// The object is activated only after the path, its 4 s and the dialog are wired, so the
		// cut scene never sees those fields unset.
		go.active = true;
		return cut;
	}
	// A two-line dialog: its camera and camera spot 1, the text panel, two speakers (hidden), lines in three languages.
	static DialogManager Dialog(params GameObject[] portals)
	{
		// The dialog camera and its spot are found by name. The camera starts off and must be on,
		// at (0,2,5), once the dialog begins.
		new GameObject("Camera dialog").AddComponent<Camera>().enabled = false;
		Point("Camera dialog position 1", 0, 2, 5);
		var d = World.Root("Dialog", typeof(DialogManager)).GetComponent<DialogManager>();
		d.dialogPanelManager = World.Panels(d.transform, "Dialog Panel Manager", "Panel Text Dialog");
		d.dialogSpriteText = World.Child(d.dialogPanelManager.transform.FindChild("Panel Text Dialog"), "Dialog Text", typeof(SpriteText), typeof(EZScreenPlacement)).GetComponent<SpriteText>();
		d.dialogCharacters = World.Many(2, i => {
			var speaker = World.Child<Animation>(d.transform, "Speaker " + i);
			speaker.AddClip(new AnimationClip(), "talk");
			speaker.clip = speaker["talk"].clip;
			speaker.gameObject.active = false;
			return speaker.gameObject;
		});
		// The three arrays run in parallel, one entry per line, and GameManager.Lang picks which
		// one is shown.
		d.dialogTextEng = new[] { "Halt, stranger.", "The gate is open!" };
		d.dialogTextSpa = new[] { "Alto, forastero.", "¡La puerta está abierta!" };
		d.dialogTextGer = new[] { "Halt, Fremder.", "Das Tor ist offen!" };
		// Called with no arguments, params gives an empty array, so the dialog then has no portal
		// to open.
		d.portalNextLevel = portals;
		d.gameObject.active = true;
		return d;
	}

	[Fact]
	public void CutSceneFliesItsPathThenGivesControlBackOrOpensItsDialogAndThreeTapsSkipIt()
	{
		CutScene plain = null, talk = null;
		Transform guard = null;
		var player = Level(4, () => {
			guard = Point("Guard", 10, 0, 10);
			var path = new GameObject("Camera Path").AddComponent<CameraPathBezier>();
			path.points = new[] { Point("P0", 0, 5, 0), Point("P1", 10, 5, 10), Point("P2", 20, 5, 0) };
			path.target = guard;
			plain = CutScene("Cut Scene Camera", path, null);
			talk = CutScene("Dialog Cut Scene Camera", path, Dialog());
		});
		var main = Cam("Main Camera");
		var ui = Cam("UI Camera");
		plain.startCutScene();
		Assert.True(plain.camera.enabled);
		// While the cut scene runs, the main, UI and head cameras and the player script are all
		// expected to be off.
		Assert.False(main.enabled || ui.enabled || Cam("Head Camera").enabled || player.enabled);
		Host.Run(2);
		// For a quadratic curve through these three points, the midpoint is 0.25·P0 + 0.5·P1 +
		// 0.25·P2 = (10,5,5). The looser 0.2 tolerance allows for frame stepping.
		Near(new Vector3(10, 5, 5), plain.transform.position, 0.2f);	// half way along the curve
		Near((guard.position - plain.transform.position).normalized, plain.transform.forward);
		// After 6.9 s in total the camera must still be on, and by 7.1 s it must be off, which
		// brackets the 7 s end.
		Host.Run(4.9f);	// the path's 4 s and 3 s more
		Assert.True(plain.camera.enabled);
		Host.Run(0.2f);
		Assert.False(plain.camera.enabled);
		Assert.True(main.enabled && ui.enabled && player.enabled);

		// This cut scene has a DialogManager, so on ending it is expected to fade into the dialog
		// instead of handing control back.
		talk.startCutScene();
		Tap();
		Tap();
		Assert.True(talk.camera.enabled);
		// Two taps leave it running, and the third ends it at once.
		Tap();
		Assert.False(talk.camera.enabled);
		Assert.True(Shown("Panel Fade"));
		Host.Run(1.1f);	// the dialog starts 0.5 s later and brings its text panel in 0.5 s after that
		Assert.True(Cam("Camera dialog").enabled && Shown("Panel Text Dialog"));
		Assert.False(main.enabled || player.enabled);
	}

	[Fact]
	public void DialogTypesItsLinesInTheLanguageAdvancesOnTapsOrTimeoutThenOpensThePortal()
	{
		// The language is set before the level is built, so the dialog picks the Spanish lines.
		GameManager.Lang = GameManager.Languages.spanish;
		DialogManager dialog = null;
		BoxCollider trigger = null;
		GameObject portal = null;
		var player = Level(4, () => {
			portal = new GameObject("Portal");
			portal.active = false;
			dialog = Dialog(portal);
			trigger = new GameObject("Dialog Trigger").AddComponent<BoxCollider>();
			trigger.isTrigger = true;
			trigger.gameObject.AddComponent<showDialog>().dialogManagerScript = dialog;
		});
		var text = dialog.dialogSpriteText;
		var speakers = dialog.dialogCharacters;
		// Only an Enter from the player's own CharacterController is sent, and the fade panel is
		// expected to appear right away.
		Host.Trigger("Enter", trigger, player.GetComponent<CharacterController>());
		Assert.True(Shown("Panel Fade"));
		Host.Run(0.6f);
		Assert.True(Cam("Camera dialog").enabled);
		Near(new Vector3(0, 2, 5), Cam("Camera dialog").transform.position);
		Assert.False(Cam("Main Camera").enabled || Cam("UI Camera").enabled || player.enabled);
		Assert.True(speakers[0].active && speakers[0].animation.IsPlaying("talk"));
		Host.Run(0.6f);
		// xUnit's StartsWith takes the expected start first, so this checks that the shown text is
		// a beginning of the full Spanish line.
		Assert.StartsWith(text.Text, "Alto, forastero.");	// being typed
		// The full line has 16 characters, so a length of 1 to 15 shows the text is still being
		// typed.
		Assert.InRange(text.Text.Length, 1, 15);
		Tap();	// completes the typing
		Assert.Equal("Alto, forastero.", text.Text);
		Tap();	// next line
		Host.Run(2.5f);
		Assert.Equal("¡La puerta está abierta!", text.Text);
		Assert.False(speakers[0].active);
		Assert.True(speakers[1].active && Shown("Panel Text Dialog"));
		Assert.False(portal.active);

		// No taps come for 45 s, so the dialog's own timeout must end it and switch the portal on.
		Host.Run(45);	// no tap: the timeout ends the dialog
		Assert.True(portal.active);
		// When the dialog closes, its camera and panels are expected to be gone and the main
		// camera, UI camera and player to be back.
		Assert.False(Shown("Panel Text Dialog") || Shown("Panel Fade") || Cam("Camera dialog").enabled);
		Assert.True(Cam("Main Camera").enabled && Cam("UI Camera").enabled && player.enabled);
	}

	[Fact]
	public void ArrestSceneTakesControlOnlyOnceAndTheAmbushWakesItsEnemies()
	{
		BoxCollider arrest = null;
		Transform guard = null;
		Camera arrestCam = null;
		HorrorAI[] enemies = null;
		GameObject ambush = null;
		var player = Level(5, () => {
			guard = Point("Guard", 30, 0, 40);
			arrestCam = World.Root("Arrest Camera", typeof(Camera), typeof(cutSceneCamera)).GetComponent<Camera>();
			arrestCam.GetComponent<cutSceneCamera>().target = guard;
			var scene = World.Root("Arrest Trigger", typeof(BoxCollider), typeof(escenaArresto)).GetComponent<escenaArresto>();
			scene.guardNPC = guard;
			// The arrest scene is expected to move the guard to this start spot as it begins.
			scene.initialGuardPosition = Point("Guard Start", 12, 0, 26);
			scene.camCutScene = arrestCam;
			scene.gameObject.active = true;
			arrest = scene.GetComponent<BoxCollider>();
			// The ambush's enemies wait with their agents on: event1 only enables their scripts.
			enemies = World.Many(2, i => World.Enemy<HorrorAI>(new Vector3(5 + 10 * i, 0, 40), EnemyAI.Enemies.Horror, "Hit", "AttackA,AttackB,Death,Idle,IdleB,Walk"));
			foreach (var e in enemies) e.GetComponent<NavMeshAgent>().enabled = true;
			ambush = World.Root("Ambush Trigger", typeof(BoxCollider), typeof(event1));
			ambush.GetComponent<event1>().objectsToActivate = Array.ConvertAll(enemies, e => e.transform);
			ambush.active = true;
		});
		var body = player.GetComponent<CharacterController>();
		// A collider that is not the player must not start the scene.
		Host.Trigger("Enter", arrest, new GameObject("Rock").AddComponent<BoxCollider>());
		Assert.False(arrestCam.gameObject.active);
		Host.Trigger("Enter", arrest, body);
		Assert.True(arrestCam.gameObject.active);
		Assert.False(player.enabled);
		// The guard is snapped to its start spot in the same call that activates the camera.
		Near(new Vector3(12, 0, 26), guard.position);
		Host.Frame();
		// After one frame, the cutSceneCamera is expected to face the guard.
		Near((guard.position - arrestCam.transform.position).normalized, arrestCam.transform.forward);
		// The guard is moved away, so a second start would show up as a snap back to (12,0,26).
		guard.position = new Vector3(20, 0, 30);
		Host.Trigger("Enter", arrest, body);	// once only
		Near(new Vector3(20, 0, 30), guard.position);

		Host.Frame();
		// Before the ambush trigger is entered, the enemies' scripts must stay disabled even
		// though their agents are on.
		Assert.All(enemies, e => Assert.False(e.enabled));
		Host.Trigger("Enter", ambush.GetComponent<BoxCollider>(), body);
		Host.Frame();
		// Unity's bool operator on a destroyed object gives false, so this checks that the ambush
		// trigger destroyed itself.
		Assert.False(ambush);
		Assert.All(enemies, e => {
			Assert.True(e.enabled && e.animation.IsPlaying("Walk"));
			// Each woken enemy is expected to walk and to head for the player's position at that
			// moment.
			Assert.Equal(player.transform.position, e.GetComponent<NavMeshAgent>().destination);
		});
		var before = Array.ConvertAll(enemies, e => Vector3.Distance(e.transform.position, player.transform.position));
		Host.Run(1);
		// Within one second, each enemy must close at least 2 units of its distance to the player.
		for (int i = 0; i < 2; i++) Assert.True(Vector3.Distance(enemies[i].transform.position, player.transform.position) < before[i] - 2);
	}

	static MusicController Music() => Find<MusicController>("Music Manager");
	// Level 3 with its "Level Name Text" (and the level text panel it finds); the intro (in the GUI) is left to start.
	static IntroScript Tower()
	{
		// levelText holds English, Spanish and German in that order, so GameManager.Lang picks the
		// entry shown.
		Level(3, () => {
			new GameObject("Level Name Text").AddComponent<LevelNameText>().levelText = new[] { "The Tower", "La Torre", "Der Turm" };
			World.Panels(null, "Level Text Panel", "Panel Level Text");
			new GameObject("Level Text").AddComponent<SpriteText>();
		});
		// The intro script comes from the level build and is found by name. The caller enables it
		// to start the intro.
		return Find<IntroScript>("Intro Script");
	}

	[Fact]
	public void IntroShowsTheStoryPanelsThenGivesControlAndTheTalkPanelOpensAndCloses()
	{
		GameManager.Lang = GameManager.Languages.german;
		var intro = Tower();
		var player = GameManager.playerTransform.GetComponent<PlayerMain>();
		intro.enabled = true;
		Host.Frame();
		// Track 10 plays during the intro, and the test expects the level's track 7 once control
		// returns.
		Assert.Same(Music().tracks[10], Music().audio.clip);
		Assert.False(player.enabled || Cam("Main Camera").enabled);
		Assert.True(Shown("Panel Intro"));
		Assert.Equal("Geschichte 0", intro.spriteText.Text);
		Host.Run(0.6f);
		Assert.False(Shown("UI Camera"));
		// The first tap does not move past panel 0; only the second tap turns to panel 1.
		Tap();
		Assert.Equal("Geschichte 0", intro.spriteText.Text);
		Tap();
		Assert.Equal("Geschichte 1", intro.spriteText.Text);
		Host.Run(30);	// no tap: the next panel comes by itself
		Assert.Equal("Geschichte 2", intro.spriteText.Text);
		Tap();
		Tap();
		// Two taps on the last panel end the intro and hand back the player, the main camera and
		// the UI camera.
		Assert.True(player.enabled && Cam("Main Camera").enabled && Shown("UI Camera"));
		Assert.Same(Music().tracks[7], Music().audio.clip);
		Host.Run(1.1f);
		// About a second after the intro ends, its panel and the overlay camera are gone, the
		// intro script is disabled and the key help is up.
		Assert.False(Shown("Panel Intro") || Cam("Overlay Camera").enabled || intro.enabled);
		Assert.True(Shown("Help Panel Keys") && GameManager.canOverlayWindow);

		// Closing the help is expected to show the level's name and then the talk panel.
		Find<UIButton>("helpKeyTouch").Tap();	// the help closes: the level's name, then the talk panel
		Host.Run(1.1f);
		Assert.False(Shown("Help Panel Keys"));
		Assert.True(Shown("Panel Level Text"));
		// The German entry from levelText is shown framed as "- name -".
		Assert.Equal("- Der Turm -", Find<SpriteText>("Level Text").Text);
		Assert.True(Shown("Panel Talking") && Cam("Overlay Camera").enabled);
		Assert.Equal("Finde einen Weg aus dem Turm", Find<SpriteText>("Talking Text").Text);
		// While the talk panel is open, the UI camera, the touch pad and further overlay windows
		// are off.
		Assert.False(Cam("UI Camera").enabled || Find<GUITexture>("LeftTouchPad").enabled || GameManager.canOverlayWindow);
		var close = Find<UIButton>("closePanel");
		close.Tap();
		Assert.True(Shown("Panel Talking"));	// the first call only counts
		close.Tap();
		Assert.False(Shown("Panel Talking"));
		Assert.True(Cam("UI Camera").enabled && Find<GUITexture>("RightTouchPad").enabled && GameManager.canOverlayWindow);
		// A new talk opened within half a second of a close keeps the overlay camera on. After two
		// more close taps and 0.6 s it is off.
		Find<TalkingScript>("Talking Script").showPanel(0);	// the next talk within half a second keeps its camera
		Host.Run(0.6f);
		Assert.True(Cam("Overlay Camera").enabled);
		close.Tap();
		close.Tap();
		Host.Run(0.6f);
		Assert.False(Cam("Overlay Camera").enabled);
	}

	[Fact]
	public void IntroIsSkippedForASavePastTheStartOnly()
	{
		// Each round resets the host and the World statics, so checkpoints 0 and 1 both start from
		// a fresh level.
		foreach (var checkpoint in new[] { 0, 1 }) {
			Host.Reset(dataPath);
			World.ResetStatics();
			var intro = Tower();
			var controller = GameObject.FindGameObjectWithTag("GameController").GetComponent<WhenLevelLoads>();
			controller.setSavedGame(true);	// as the menu's "continue" leaves it
			GameManager.checkpointToLoad = checkpoint;
			intro.enabled = true;
			Host.Frame();
			// In both rounds the saved-game flag is cleared as soon as the intro starts.
			Assert.False(controller.getSavedGame());
			var player = GameManager.playerTransform.GetComponent<PlayerMain>();
			if (checkpoint == 0) {
				Assert.True(Shown("Panel Intro"));
				Assert.False(player.enabled);
				Assert.Same(Music().tracks[10], Music().audio.clip);
				continue;
			}
			// For a save past checkpoint 0, the intro is skipped in its first frame: control, the
			// main camera and track 7 come back at once.
			Assert.False(intro.enabled || Shown("Intro Panel Manager") || Cam("Overlay Camera").enabled);
			Assert.True(player.enabled && Cam("Main Camera").enabled && GameManager.canOverlayWindow);
			Assert.Same(Music().tracks[7], Music().audio.clip);
			Host.Run(1.1f);
			Assert.True(Shown("Panel Level Text"));
		}
	}

	/// <summary>
	/// Each named clip is added as an empty AnimationClip, just enough for IsPlaying checks by
	/// name.
	/// </summary>
	static Animation Actor(string name, float x, float z, params string[] clips)
	{
		var a = World.Root(name, typeof(Animation)).GetComponent<Animation>();
		foreach (var c in clips) a.AddClip(new AnimationClip(), c);
		a.transform.position = new Vector3(x, 0, z);
		return a;
	}
	// The last level's ending as the scene holds it: the dark mage, the crystals, the portal (off), the druid (off), the
	// three mages (off) and the ending camera (CutScene over a path fixed on the mage, endGame) with texts and credits.
	static endGame Ending()
	{
		var mage = Actor("Dark Mage", 10, 45, "idle-1", "emo-4");
		mage.gameObject.active = true;
		var crystals = World.Root("Crystals", typeof(RotateCrystals)).GetComponent<RotateCrystals>();
		crystals.transform.position = new Vector3(10, 1, 25);
		crystals.mesh = World.Many(2, i => World.Child<MeshRenderer>(crystals.transform, "Crystal " + i));
		crystals.emiter = World.Many(2, i => World.Child(crystals.transform, "Glow " + i, typeof(ParticleSystem), typeof(MeshRenderer)).GetComponent<ParticleSystem>());
		crystals.destinationPoint = Point("Crystals End", 10, 3, 30);
		var mages = World.Root("Final Mages");
		var go = World.Root("Ending Camera", typeof(Camera), typeof(CameraPathBezierAnimator), typeof(CutScene), typeof(endGame));
		var end = go.GetComponent<endGame>();
		var path = go.GetComponent<CameraPathBezierAnimator>();
		path.bezier = new GameObject("Ending Path").AddComponent<CameraPathBezier>();
		path.bezier.target = mage.transform;
		path.pathTime = 20;
		go.GetComponent<CutScene>().cameraPathScript = path;
		// With returnControl off, the cut scene keeps the player disabled after its path, and the
		// ending drives what follows.
		go.GetComponent<CutScene>().returnControl = false;
		end.darkMage = mage.transform;
		end.darkMageIniPos = Point("Dark Mage Start", 10, 0, 40);
		end.playerIniPos = Point("Player Start", 10, 0, 22);
		end.endGameMusic = World.Child<AudioSource>(go.transform, "Ending Music");
		end.creditsMusic = World.Child<AudioSource>(go.transform, "Credits Music");
		// Both sources share one clip, so the tests tell them apart only by which source is
		// playing.
		end.endGameMusic.clip = end.creditsMusic.clip = World.Clip();
		end.SFXClip = World.Many(4, i => World.Clip());
		end.smokeEffect = World.Prefab<ParticleEmitter>("Smoke");
		end.manaSource = new GameObject("Mana Source");
		end.crystals = crystals.transform;
		end.portal = Point("Portal", 10, 0, 34).gameObject;
		end.portal.active = false;
		end.druid = Actor("Druid", 14, 30, "WizardFireBallSpell", "WizardCombatReadyA").gameObject;
		end.fireball = World.Prefab("Druid Fireball", typeof(Rigidbody));
		end.cutSceneText = World.Child<SpriteText>(go.transform, "Cut Scene Text");
		end.finalMages = mages;
		end.finalSceneMagesScript = World.Many(3, i => {
			var m = World.Child(mages.transform, "Mage " + i, typeof(Animation), typeof(finalSceneMages)).GetComponent<finalSceneMages>();
			m.animation.AddClip(new AnimationClip(), "walk");
			m.animation.AddClip(new AnimationClip(), "idle-2");
			m.animation["idle-2"].wrapMode = WrapMode.Loop;
			m.transform.position = new Vector3(4 + 6 * i, 0, 55);
			// Each mage has its own end spot, and the test expects it to walk there from z 55 to z
			// 47.
			m.finalPosition = Point("Mage End " + i, 6 + 4 * i, 0, 47);
			return m;
		});
		end.blackWindow = World.Child<MeshRenderer>(go.transform, "Black Window");
		end.blackWindow.enabled = false;
		end.creditsText = World.Child<SpriteText>(go.transform, "Credits Text");
		end.creditsRoll = end.creditsText.transform;
		end.creditsEng = "Made by the team";
		end.creditsSpa = "Hecho por el equipo";
		end.creditsGer = "Gemacht vom Team";
		end.conversationEng = new[] { "I rise again!", "Go, through the portal!", "The end" };
		end.conversationSpa = new[] { "¡Me levanto de nuevo!", "¡Ve, cruza el portal!", "Fin" };
		end.conversationGer = new[] { "Ich erhebe mich wieder!", "Geh, durch das Portal!", "Ende" };
		crystals.endGameScript = end;
		// The crystals and the ending camera are activated only after every field is set.
		crystals.gameObject.active = go.active = true;
		return end;
	}

	[Fact]
	public void EndingFliesTheCrystalsOpensThePortalPlaysTheFinalSceneThenCreditsAndBackToTheMenuFinished()
	{
		endGame end = null;
		var player = Level(8, () => end = Ending());
		var crystals = end.crystals.GetComponent<RotateCrystals>();
		var mages = end.finalSceneMagesScript;
		// The background music is started first, so the check that activate stops it means
		// something.
		Music().playBackgroundMusic();
		end.activate();	// as the dark mage's death does
		Assert.False(Music().audio.isPlaying);
		Assert.True(end.endGameMusic.isPlaying && end.camera.enabled);
		Assert.False(player.enabled || Cam("Main Camera").enabled);
		// activate moves the player to playerIniPos at (10,0,22).
		Near(new Vector3(10, 0, 22), player.transform.position);
		// Times from here on add up from activate: 10.5 s for the first line, 19.5 s for the
		// crystals near their spot, 22.5 s for the portal and 29 s for the druid.
		Host.Run(10.5f);
		Assert.Equal("I rise again!", end.cutSceneText.Text);
		Assert.True(end.darkMage.animation.IsPlaying("emo-4"));
		Host.Run(9);	// the crystals rise and fly to their spot
		Assert.True(crystals.mesh[0].enabled && crystals.emiter[1].enableEmission);
		// Between 1 and 4 units from the end spot, the crystals are still flying toward it.
		Assert.InRange(Vector3.Distance(crystals.destinationPoint.position, crystals.transform.position), 1, 4);
		Host.Run(3);
		Assert.True(end.portal.active);
		Assert.False(crystals.mesh[0].enabled || crystals.emiter[1].enableEmission);
		Host.Run(6.5f);
		Assert.True(end.druid.active);
		Assert.Equal("Go, through the portal!", end.cutSceneText.Text);
		Host.Run(8);
		// By 37 s the druid has been destroyed, so Unity's bool operator gives false.
		Assert.False(end.druid);
		Host.Run(8);	// the player ran to the portal; it closes and the mages walk in
		// By 45 s the player has moved past z 24, toward the portal at z 34.
		Assert.True(player.transform.position.z > 24);
		Assert.False(end.portal.active);
		Assert.True(mages[0].enabled && mages[2].animation.IsPlaying("walk"));
		Host.Run(11);
		Assert.All(mages, m => Near(m.finalPosition.position, m.transform.position, 1));
		Assert.True(mages[1].animation.IsPlaying("idle-2"));
		// By 56 s the mages stand idle at their spots, and the last conversation line shows on the
		// black screen with the credits music.
		Assert.Equal("The end", end.creditsText.Text);
		Assert.True(end.creditsMusic.isPlaying && end.blackWindow.enabled);
		Assert.False(end.endGameMusic.isPlaying);
		Host.Run(4);
		Assert.Equal("Made by the team", end.creditsText.Text);
		var controller = player.gameController;
		// The first tap must not load the menu level 2; only the second tap does.
		Tap();
		Assert.NotEqual(2, Application.loadedLevel);
		Tap();
		Assert.Equal(2, Application.loadedLevel);
		// The controller is expected to leave a finished game that loads level 1 and is not marked
		// as a saved game.
		Assert.True(controller.gameFinished && controller.haveToUpdateWhenLoad());
		Assert.Equal(1, controller.getLevelToLoad());
		Assert.False(controller.getSavedGame());
	}

	[Fact]
	public void CreditsRollWaitsForActivateWrapsPastItsLimitToTheOtherEndAndStops()
	{
		var roll = World.Root("Credits Roll", typeof(CreditsRoll)).GetComponent<CreditsRoll>();
		roll.transform.localPosition = new Vector3(0, 42, 0);
		roll.gameObject.active = true;
		Host.Run(1);
		// Until activate is called, the roll stays at y 42.
		Assert.Equal(42f, roll.transform.localPosition.y);
		roll.activate();
		Host.Run(1.5f);	// up past 43, then from -43 on
		Assert.InRange(roll.transform.localPosition.y, -43f, -42.4f);
		// deactivate freezes the roll where it stands.
		roll.deactivate();
		float y = roll.transform.localPosition.y;
		Host.Run(1);
		Assert.Equal(y, roll.transform.localPosition.y);
		roll.reset();
		// reset puts the roll back at y -25 whatever its state.
		Assert.Equal(-25f, roll.transform.localPosition.y);
	}
}
