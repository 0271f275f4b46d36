/*
 * Drives the map and minimap, quest item tracking, the level-name banner, portals and the
 * end-portal scene through the test host. Map builds a map object by hand with its camera off and
 * one UIButton per map method. Tap presses a button by its method name, so each test goes through
 * the same button binding the GUI uses. Timed behaviour is checked by running the simulated clock:
 * camera swaps lag half a second, zoom steps run for a second, and the level banner waits one
 * second and stays for five.
 */
using UnityEngine;
using Xunit;

// Issue 11: map, minimap, quests, level names, portals.
public class MapTests : HostTest
{
	// The map as the GUI holds it: showMap + MapScript (off), a top-down orthographic map camera (off), the player's
	// face icon, the "Legend" panel, and one button bound by name to each of the map's methods.
	static showMap Map(out Camera mapCamera)
	{
		// MapScript starts disabled; the map enables it only while it is open.
		var root = World.Root("Map", typeof(showMap), typeof(MapScript));
		var map = root.GetComponent<showMap>();
		root.GetComponent<MapScript>().enabled = false;
		mapCamera = World.Child<Camera>(root.transform, "Map Camera");
		mapCamera.enabled = false;
		mapCamera.orthographic = true;
		mapCamera.orthographicSize = 130;
		mapCamera.transform.position = new Vector3(0, 200, 0);
		mapCamera.transform.eulerAngles = new Vector3(90, 0, 0);
		// The same camera transform is handed to both components, so showMap and MapScript work on
		// one camera.
		map.cameraMap = root.GetComponent<MapScript>().cameraMap = mapCamera.transform;
		map.iconPlayerFace = World.Child(root.transform, "Player Face").transform;
		map.mPanel = World.Panels(root.transform, "Map Panel Manager", "Legend");
		map.SFXClick = map.SFXError = World.Clip();
		// Each button is named after the method it invokes, which is how Tap finds it.
		foreach (var m in new[] { "bringMap", "closeMap", "zoomIn", "zoomOut", "centerMap", "Reset" }) {
			var b = World.Child<UIButton>(root.transform, m);
			b.scriptWithMethodToInvoke = map;
			b.methodToInvoke = m;
		}
		root.active = true;
		return map;
	}
	/// <summary>
	/// Finds the child button named after the method and taps it, so the call goes through
	/// UIButton's method binding rather than straight to showMap.
	/// </summary>
	static void Tap(showMap map, string method) => map.transform.FindChild(method).GetComponent<UIButton>().Tap();
	/// <summary>
	/// Sets the layer and returns the same object, so a collider can be built and layered in one
	/// expression.
	/// </summary>
	static GameObject Layer(GameObject go, int layer) { go.layer = layer; return go; }
	static Camera Cam(string name) => GameObject.Find(name).GetComponent<Camera>();

	[Fact]
	public void MapSwapsCamerasStopsPlayerZoomsDragsCentresAndCloses()
	{
		var player = World.Level();
		Host.Frame();
		var map = Map(out var mapCamera);
		Host.Frame();
		var ui = GameObject.Find("UI Camera");
		Tap(map, "bringMap");
		// At once, the UI camera object goes inactive, the player's component is disabled and the
		// map camera moves above the player to (10, 200, 20). The main camera stays on until half
		// a second later, when it and the minimap camera go off.
		Host.Frame();
		Assert.False(ui.active);
		Assert.True(Cam("Overlay Camera").enabled && mapCamera.enabled && map.GetComponent<MapScript>().enabled);
		Assert.False(player.enabled);
		Assert.True(map.mPanel.transform.FindChild("Legend").gameObject.active);
		Assert.Equal(new Vector3(10, 200, 20), mapCamera.transform.position);
		Assert.True(Cam("Main Camera").enabled);
		Host.Run(0.5f);
		Assert.False(Cam("Main Camera").enabled || Cam("new Minimap Camera").enabled);

		// Each zoom tap gets a full second of simulated time so its steps finish before the size
		// is read.
		Tap(map, "zoomIn");
		Host.Run(1);
		Assert.Equal(109f, mapCamera.orthographicSize); // 130 - 20, in steps of 1.5
		Tap(map, "zoomOut");
		Host.Run(1);
		Assert.Equal(130f, mapCamera.orthographicSize);

		// Two drag frames use the same delta (10, -5), one touch at x 600 and one at x 100.
		// Together they move the camera 1.2 on x and 0.6 on z, opposite to the finger on both
		// axes.
		Host.SetTouches(new Touch { position = new Vector2(600, 400), deltaPosition = new Vector2(10, -5), phase = TouchPhase.Moved });
		Host.Frame();
		Host.SetTouches(new Touch { position = new Vector2(100, 400), deltaPosition = new Vector2(10, -5), phase = TouchPhase.Moved });
		Host.Frame();
		// Clearing the touches keeps later frames from dragging.
		Host.SetTouches();
		Assert.Equal(10 - 1.2f, mapCamera.transform.position.x, 3);
		Assert.Equal(20 + 0.6f, mapCamera.transform.position.z, 3);
		Tap(map, "centerMap");
		Host.Run(1);
		Assert.Equal(new Vector3(10, 200, 20), mapCamera.transform.position);	// on the player, not short of it

		Tap(map, "closeMap");
		Host.Frame();
		Assert.True(ui.active && Cam("Main Camera").enabled && Cam("new Minimap Camera").enabled && player.enabled);
		Assert.False(mapCamera.enabled || map.GetComponent<MapScript>().enabled);
		Assert.False(map.mPanel.transform.FindChild("Legend").gameObject.active);
		// Closing gives back canOverlayWindow at once, but the overlay camera stays on for another
		// half second.
		Assert.True(GameManager.canOverlayWindow && Cam("Overlay Camera").enabled);
		Host.Run(0.5f);
		Assert.False(Cam("Overlay Camera").enabled);

		Tap(map, "bringMap");
		Tap(map, "closeMap");	// shut at once: the game's cameras stay on
		Host.Run(0.6f);
		Assert.True(Cam("Main Camera").enabled && Cam("new Minimap Camera").enabled);
		Tap(map, "bringMap");
		Tap(map, "closeMap");
		Tap(map, "bringMap");	// open again at once: the overlay stays on
		Host.Run(0.6f);
		Assert.True(Cam("Overlay Camera").enabled);
	}

	[Fact]
	public void MapStaysShutWhileAnotherWindowIsOpenZoomStopsAtItsLimitsAndResetGoesBack()
	{
		var player = World.Level();
		Host.Frame();
		var map = Map(out var mapCamera);
		Host.Frame();
		// With canOverlayWindow false the map refuses to open: the player stays enabled, the UI
		// camera stays active and the map camera stays off.
		GameManager.canOverlayWindow = false;
		Tap(map, "bringMap");
		Host.Frame();
		Assert.True(player.enabled && GameObject.Find("UI Camera").active);
		Assert.False(mapCamera.enabled);

		GameManager.canOverlayWindow = true;
		Tap(map, "bringMap");
		for (int i = 0; i < 5; i++) { Tap(map, "zoomIn"); Host.Run(1); }
		Assert.Equal(46f, mapCamera.orthographicSize); // 109, 88, 67, 46; 26 would pass maxZoomIn 30
		Tap(map, "Reset");
		Host.Run(2);
		Assert.Equal(130f, mapCamera.orthographicSize);
		Tap(map, "zoomIn");
		Tap(map, "Reset");	// mid-zoom: the zoom stops, the reset ends
		Host.Run(1);
		// Raising maxZoomOut above 130 lets zoom-out steps continue until the next one would pass
		// the limit.
		map.maxZoomOut = 170;
		for (int i = 0; i < 3; i++) { Tap(map, "zoomOut"); Host.Run(1); }
		Assert.Equal(151f, mapCamera.orthographicSize); // 130 + 20 in steps of 1.5; 171 would pass 170

		// With the player dead, closing the map still gives back canOverlayWindow but leaves the
		// player's component disabled.
		player.imDead = true;
		Tap(map, "closeMap");
		Host.Frame();
		Assert.False(player.enabled);
		Assert.True(GameManager.canOverlayWindow);
	}

	[Fact]
	public void MinimapFollowsThePlayerItsIconTurnsWithHimAndTheArrowPointsAtItsTargetUntilNear()
	{
		var player = World.Level().transform;
		var minimap = GameObject.Find("new Minimap Camera").transform;
		// The minimap camera must keep this height of 100 while it follows the player on x and z.
		minimap.position = new Vector3(0, 100, 0);
		var icon = GameObject.Find("Player icon").transform;
		var arrow = World.Root("GPS Arrow", typeof(GPSMinimap));
		World.Child<MeshRenderer>(arrow.transform, "Arrow Mesh");
		arrow.transform.position = new Vector3(10, 50, 20);
		var gps = arrow.GetComponent<GPSMinimap>();
		gps.target = new GameObject("Quest Target").transform;
		gps.target.position = new Vector3(40, 0, 60);
		arrow.active = true;
		var questIcon = new GameObject("Quest Icon").AddComponent<rotateIconQuest>().transform;

		// Holding up and right together for a second moves the player more than 3 units from (10,
		// 0, 20) and turns him. The player icon copies his yaw and keeps an x angle of 90, and the
		// quest icon reads a local yaw of 180 after that second.
		Host.SetKey(KeyCode.UpArrow, true);
		Host.SetKey(KeyCode.RightArrow, true);
		Host.Run(1);
		Host.SetKey(KeyCode.UpArrow, false);
		Host.SetKey(KeyCode.RightArrow, false);
		Assert.True((player.position - new Vector3(10, 0, 20)).magnitude > 3);
		Assert.Equal(new Vector3(player.position.x, 100, player.position.z), minimap.position);
		Assert.Equal(150, player.eulerAngles.y, 0); // 1.5 * rotateSpeed 100 a second
		Assert.Equal(player.eulerAngles.y, icon.eulerAngles.y, 3);
		Assert.Equal(90, icon.eulerAngles.x, 0);
		Assert.Equal(180, questIcon.localEulerAngles.y, 0);

		var arrowMesh = arrow.GetComponentInChildren<MeshRenderer>();
		Assert.True(arrowMesh.enabled);
		// The arrow at (10, 50, 20) aims at the target (40, 0, 60) on the flat plane only. The
		// offset (30, 40) normalises to (0.6, 0, 0.8), and the 50 units of height are ignored.
		Assert.Equal(new Vector3(0.6f, 0, 0.8f), arrow.transform.forward);
		// Moving the target to within 15 and 10 units of the arrow on x and z hides the arrow's
		// mesh within a frame.
		gps.target.position = new Vector3(25, 0, 30);
		Host.Frame();
		Assert.False(arrowMesh.enabled);
	}

	[Fact]
	public void QuestCollectsItsItemsAndFindsTheClosestPendingOne()
	{
		var quest = new Quests();
		quest.setTotalItemsToCollect(3);
		var items = World.Many(3, i => new GameObject("Relic " + i));
		for (int i = 0; i < 3; i++) {
			// The items sit on the x axis at 10, 20 and 30, so distance from the origin orders
			// them 0, 1, 2.
			items[i].transform.position = new Vector3(10 * (i + 1), 0, 0);
			quest.setItem(i, items[i], items[i].transform);
		}
		Assert.True(quest.isMultiTargetQuest());
		Assert.Same(items[0].transform, quest.getClosestItem(Vector3.zero));
		quest.addItemCollected(items[0]);
		quest.addItemCollected(null);
		quest.addItemCollected(items[0]);	// twice, or a stranger: no count
		quest.addItemCollected(new GameObject("Rock"));
		Assert.Same(items[1].transform, quest.getClosestItem(Vector3.zero));
		// Once items[0] is collected it is no longer a candidate. From x = 40 the nearest pending
		// item is the one at 30, 10 units away.
		Assert.Same(items[2].transform, quest.getClosestItem(new Vector3(40, 0, 0)));
		Assert.Equal(1, quest.getCurrentItemsCollected());
		quest.addItemCollected(items[2]);
		quest.addItemCollected(items[1]);
		Assert.True(quest.allItemsCollected());
		// Collecting does not move the quest state: with all three items in, getState still
		// reports Pending.
		Assert.Equal(Quests.State.Pending, quest.getState());
	}

	// "Level Name Text" (LevelNameText), "Level Text Panel" (UIPanelManager, "Panel Level Text") and "Level Text".
	static void LevelNameScene()
	{
		// The names are read by language, so german takes the third entry.
		new GameObject("Level Name Text").AddComponent<LevelNameText>().levelText = new[] { "Gothic Castle", "Castillo Gotico", "Gotische Burg" };
		World.Panels(null, "Level Text Panel", "Panel Level Text");
		new GameObject("Level Text").AddComponent<SpriteText>();
	}

	[Fact]
	public void LevelNameShowsAfterASecondForFiveSecondsInTheGamesLanguage()
	{
		GameManager.Lang = GameManager.Languages.german;
		World.Level(4, LevelNameScene);
		var text = GameObject.Find("Level Text").GetComponent<SpriteText>();
		var panel = GameObject.Find("Level Text Panel").transform.FindChild("Panel Level Text").gameObject;
		Host.Run(0.9f);
		// The text is already set, wrapped in "- ... -" and rendered by the UI camera before the
		// panel appears. The panel shows between 0.9 and 1.1 s and hides again five seconds later.
		Assert.Equal("- Gotische Burg -", text.Text);
		Assert.Same(GameObject.Find("UI Camera").GetComponent<Camera>(), text.renderCamera);
		Assert.False(panel.active);
		Host.Run(0.2f);
		Assert.True(panel.active);
		Host.Run(5);
		Assert.False(panel.active);
	}

	[Fact]
	public void LevelNameWaitsForTheIntroOnTheFirstLevelAndShowsOnlyOnce()
	{
		// On level 3 the banner does not show on its own, even after two seconds. It waits for
		// startToShowLevelText, and a second call after it has shown once does not bring it back.
		World.Level(3, LevelNameScene);
		var panel = GameObject.Find("Level Text Panel").transform.FindChild("Panel Level Text").gameObject;
		Host.Run(2);
		Assert.False(panel.active);
		var names = GameObject.Find("Level Name Text").GetComponent<LevelNameText>();
		names.startToShowLevelText();
		Host.Run(1.1f);
		Assert.True(panel.active);
		Host.Run(5);
		names.startToShowLevelText();
		Host.Run(1.1f);
		Assert.False(panel.active);
	}

	[Fact]
	public void LevelNameTextFadesInHoldsFadesOutAndHides()
	{
		var name = new GameObject("Level Name").AddComponent<SpriteText>();
		var show = name.gameObject.AddComponent<showLevelName>();
		// The sprite starts hidden, and showText keeps it hidden past 0.9 s. Its alpha is about
		// 0.5 by 1.75 s and 1 by 4.75 s. It is back to 0 by 8.75 s while still shown, and hidden
		// by 10.25 s.
		name.Hide(true);
		show.setText("Molten Chasm");
		show.showText();
		Host.Run(0.9f);
		Assert.True(name.IsHidden());
		Host.Run(0.85f);
		Assert.False(name.IsHidden());
		Assert.Equal(0.5f, name.color.a, 1);
		Host.Run(3);
		Assert.Equal(1f, name.color.a);
		Host.Run(4);
		Assert.Equal(0f, name.color.a);
		Assert.False(name.IsHidden());
		Host.Run(1.5f);
		Assert.True(name.IsHidden());
		// setText's string stays on the sprite after the sequence ends.
		Assert.Equal("Molten Chasm", name.Text);
	}

	[Fact]
	public void PortalSavesTheNextLevelAndGoesThroughTheLoadingScreen()
	{
		BoxCollider portal = null;
		var player = World.Level(4, () => {
			var go = new GameObject("Portal");
			portal = go.AddComponent<BoxCollider>();
			portal.isTrigger = true;
			go.AddComponent<portalTeleport>().SFX = World.Clip();
		});
		// The loading level registered as level 2 has a loader with its texts, progress bar and a
		// single English tip.
		Host.RegisterLevel(2, "loading", () => {
			var l = World.Child(null, "Loader", typeof(AudioListener)).AddComponent<loadLevel>();
			l.tLoading = l.tip = l.gameObject.AddComponent<SpriteText>();
			l.progressBar = l.gameObject.AddComponent<UIProgressBar>();
			l.tipEnglish = new[] { "Mana fountains refill your mana." };
		});
		// Level 5 holds only the spawn point and the spawn camera point.
		Host.RegisterLevel(5, "Samples", () => { new GameObject("Spawn Point"); new GameObject("Spawn Camera Point"); });
		Host.Frame();
		// checkpointToLoad is set to 3 so the portal can be seen resetting it.
		GameManager.checkpointToLoad = 3;
		var enemy = Layer(World.Child(null, "Goblin", typeof(BoxCollider)), 14);
		// A goblin entering the portal changes nothing: a second later the level and the
		// checkpoint are unchanged.
		Host.Trigger("Enter", portal, enemy.GetComponent<BoxCollider>());
		Host.Run(1);
		Assert.Equal(4, Application.loadedLevel);
		Assert.Equal(3, GameManager.checkpointToLoad);

		Host.Trigger("Enter", portal, player.GetComponent<CharacterController>());
		Host.Frame();
		Assert.True(GameObject.Find("Panel Fade").active);
		// When the player enters, the fade panel shows and the checkpoint resets to 0 in the same
		// frame. The loading screen follows half a second later, and level 5 one second after
		// that.
		Assert.Equal(0, GameManager.checkpointToLoad);
		Host.Run(0.5f);
		Assert.Equal(2, Application.loadedLevel);
		Host.Run(1);
		Assert.Equal(5, Application.loadedLevel);
		Assert.Equal(5, WhenLevelLoads.levelLoaded);
		var db = new dbAccess();
		db.openDatabase();
		var row = db.selectAllFrom(db.tableSavesName);
		Assert.True(row.Read());
		// The save row holds the next level, 5, in column 1 and checkpoint 0 in column 2.
		Assert.Equal(5, (int) row.GetValue(1));
		Assert.Equal(0, (int) row.GetValue(2));
		db.closeDatabase();
	}

	[Fact]
	public void EndPortalHidesTheWizardAndHisStaffWhenThePlayerEnters()
	{
		// Nothing wires these into endPortalScene, so it must reach them by these names: one
		// skinned renderer and one plain renderer.
		var wizard = new GameObject("Bip01 Pelvis").AddComponent<SkinnedMeshRenderer>();
		var staff = new GameObject("staff").AddComponent<MeshRenderer>();
		var trigger = World.Child(null, "End Portal", typeof(BoxCollider), typeof(endPortalScene)).GetComponent<BoxCollider>();
		Host.Frame();
		// Only the player's entry hides them; a goblin's entry leaves both renderers on.
		Host.Trigger("Enter", trigger, Layer(World.Child(null, "Goblin", typeof(BoxCollider)), 14).GetComponent<BoxCollider>());
		Assert.True(wizard.enabled && staff.enabled);
		Host.Trigger("Enter", trigger, Layer(World.Child(null, "Player", typeof(CharacterController)), 10).GetComponent<CharacterController>());
		Assert.False(wizard.enabled || staff.enabled);
	}
}
