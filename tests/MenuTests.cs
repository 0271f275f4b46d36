/*
 * Covers the game's flow around its levels through the test host: the main menu in level 1, the
 * save store reached through dbAccess, the loading screen in level 2, level bring-up from the
 * downloaded bundles, checkpoints, options kept in prefs, pause, death and continues. Scene
 * builders register levels with the host. Boot loads the menu and runs its first frames, and
 * Restart imitates the next launch on a copy of the data folder, so persistence is checked across
 * a fresh engine. Rows and Sql read and write the store directly between runs, letting a test
 * plant a save or check what the game wrote.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Issue 6: the menu (level 1), the save store, the loading screen (level 2), level bring-up, checkpoints, options, pause and death.
public class MenuTests : HostTest
{
	/// <summary>
	/// Indexed by level number, so levelNames[n] is the name of level n; entry 0 is unused.
	/// </summary>
	static readonly string[] levelNames = { null, "mainmenu", "loading", "dungeon", "GothicCastle", "Samples", "new dungeon", "UndergroundPassage", "MoltenChasm" };

	// Level 1 "mainmenu" as the scene holds it: "Game Controller" (tag GameController; WhenLevelLoads, gcSound) and "Controller"
	// (MainMenu) with its camera, panels, buttons bound by name, texts in three languages, credits and the easter egg.
	static void MenuScene() => Host.RegisterLevel(1, "mainmenu", () => {
		var gc = new GameObject("Game Controller") { tag = "GameController" };
		gc.AddComponent<WhenLevelLoads>().gcSound = gc.AddComponent<AudioSource>();
		var menu = new GameObject("Controller").AddComponent<MainMenu>();
		var t = menu.transform;
		// Buttons are bound to menu methods by name. Hard, Hardcore and Heroic start on
		// errorSelect, and the menu rebinds each one to its own method once it is unlocked.
		UIButton Button(string name, string text, string method) {
			var b = World.Child<UIButton>(t, name);
			b.Text = text; b.scriptWithMethodToInvoke = menu; b.methodToInvoke = method;
			return b;
		}
		SpriteText Text(string name, string text = "") { var s = World.Child<SpriteText>(t, name); s.Text = text; return s; }
		AudioSource Sound(string name) { var a = World.Child<AudioSource>(t, name); a.clip = World.Clip(); return a; }
		Animation Anim(Transform parent, string name, params string[] clips) {
			var a = World.Child<Animation>(parent, name);
			foreach (var c in clips) a.AddClip(new AnimationClip(), c);
			return a;
		}
		menu.gameControllerObj = gc;
		menu.mainCamera = World.Child<Camera>(t, "Main Camera");
		menu.panelManager = World.Panels(t, "Panel Manager", "Main Menu", "Difficulty", "Fade");
		menu.clickSFX = Sound("Click");
		menu.errorSFX = Sound("Error");
		menu.difNormal = Button("Normal", "Normal", "difficultyNormal");
		menu.difHard = Button("Hard", "Hard", "errorSelect");
		menu.difHardcore = Button("Hardcore", "Hardcore", "errorSelect");
		menu.difHeroic = Button("Heroic", "Heroic", "errorSelect");
		menu.difNormalText = Text("Normal Text"); menu.difHardText = Text("Hard Text");
		menu.difHardcoreText = Text("Hardcore Text"); menu.difHeroicText = Text("Heroic Text");
		// Locked difficulties are shown gray; the menu turns them white when the diff table
		// unlocks them.
		menu.difHardText.color = menu.difHardcoreText.color = menu.difHeroicText.color = Color.gray;
		menu.difDescription = Text("Difficulty Description");
		menu.difDescEng = new[] { "5 continues", "3 continues", "1 continue", "No continues, no checkpoints" };
		menu.difDescSpa = new[] { "5 continuaciones", "3 continuaciones", "1 continuacion", "Sin continuaciones" };
		menu.difDescGer = new[] { "5 Fortsetzungen", "3 Fortsetzungen", "1 Fortsetzung", "Keine Fortsetzungen" };
		menu.bContinue = Button("Continue", "Continue", "continueGame");
		// buttonEnglish matches buttonSpanish and buttonGerman entry by entry, which is how a
		// translation finds its button: New Game takes "Nueva partida".
		menu.buttonEnglish = new[] { Button("New Game", "New game", "chooseDifficulty"), menu.bContinue, Button("Start", "Start", "startNewGame"),
			Button("Credits", "Credits", "showCredits"), Button("Back", "Back", "backFromCredits"), Button("Help", "Help", "showHelp"), Button("Quit", "Quit", "quitGame") };
		menu.buttonSpanish = new[] { "Nueva partida", "Continuar", "Empezar", "Creditos", "Volver", "Ayuda", "Salir" };
		menu.buttonGerman = new[] { "Neues Spiel", "Fortsetzen", "Starten", "Mitwirkende", "Zurück", "Hilfe", "Beenden" };
		menu.labelEnglish = new[] { Text("Choose Label", "Choose the difficulty") };
		menu.labelSpanish = new[] { "Elige la dificultad" };
		menu.labelGerman = new[] { "Wähle die Schwierigkeit" };
		menu.creditsText = Text("Credits Text");
		menu.creditsEng = "Made by the team"; menu.creditsSpa = "Hecho por el equipo"; menu.creditsGer = "Gemacht vom Team";
		menu.creditsScript = World.Child<CreditsRoll>(t, "Credits Roll");
		// The credits roll starts at y -25, the value Escape brings it back to.
		menu.creditsScript.transform.localPosition = new Vector3(0, -25, 0);
		menu.easterEggTransform = World.Child(t, "Easter Egg").transform;
		menu.easterEggDagger = World.Child(menu.easterEggTransform, "Dagger", typeof(MeshRenderer));
		menu.easterWizard = Anim(menu.easterEggTransform, "Wizard", "idle1", "kiss", "combatMode1").gameObject;
		menu.easterSkeleton = Anim(menu.easterEggTransform, "Skeleton", "waitingforbattle", "dance").gameObject;
		// The easter egg's characters begin inactive, and the credits screen's taps wake them.
		menu.easterWizard.active = menu.easterSkeleton.active = false;
		menu.congratsText = Text("Congrats");
		menu.congratsText.Hide(true);
		menu.congratsText.Text = "Congratulations!";
	});

	// Level 2, the loading screen: "Loading" (loadLevel, AudioListener) with its texts, progress bar and tips.
	static void LoaderScene() => Host.RegisterLevel(2, levelNames[2], () => {
		var l = new GameObject("Loading").AddComponent<loadLevel>();
		l.gameObject.AddComponent<AudioListener>();
		l.tLoading = World.Child<SpriteText>(l.transform, "Loading Text");
		l.tip = World.Child<SpriteText>(l.transform, "Tip");
		l.progressBar = World.Child<UIProgressBar>(l.transform, "Progress Bar");
		l.tipEnglish = new[] { "Block with the staff", "Mana heals" };
		l.tipSpanish = new[] { "Bloquea con el baston", "El mana cura" };
		l.tipGerman = new[] { "Blocke mit dem Stab", "Mana heilt" };
		l.loadingEng = "Loading..."; l.loadingSpa = "Cargando..."; l.loadingGer = "Wird geladen...";
	});

	// The level's "Checkpoints": children with a trigger, a Checkpoint (ids 1, 2) and a first child, the camera spot.
	static void Checkpoints()
	{
		var root = new GameObject("Checkpoints").transform;
		for (int id = 1; id <= 2; id++) {
			var c = World.Child(root, "Checkpoint " + id, typeof(BoxCollider), typeof(Checkpoint));
			// Checkpoint n sits at x = 100n. Its camera spot, at (100n, 3, -5), is its first child
			// and becomes lastCameraCheckpoint.
			c.transform.position = new Vector3(100 * id, 0, 0);
			c.GetComponent<BoxCollider>().isTrigger = true;
			c.GetComponent<Checkpoint>().checkpointId = id;
			World.Child(c.transform, "Camera Spot").transform.position = new Vector3(100 * id, 3, -5);
		}
	}

	// What the boot download leaves in the data folder (level3-8.obb and the four prefab bundles, World's prefabs) and
	// levels 3-8 with their spawn points and checkpoints.
	static void Content()
	{
		string[] names = { "Player", "Camera", "GUI", "Managers" };
		GameObject[] prefabs = { World.Player(false), World.Camera(false), World.Gui(false), World.Managers(false) };
		// Each bundle name is registered with the host against its prefab.
		for (int i = 0; i < 4; i++) Host.RegisterBundle(names[i] + ".obb", prefabs[i]);
		// Range(3, 6) yields 3 to 8, so the data folder gets the four bundle files plus level3.obb
		// to level8.obb, all empty.
		foreach (var file in names.Select(n => n + ".obb").Concat(Enumerable.Range(3, 6).Select(n => "level" + n + ".obb")))
			File.WriteAllText(Path.Combine(Application.persistentDataPath, file), "");
		// Every level from 3 to 8 has its spawn at (10, 0, 20), the camera spawn at (10, 3, 15)
		// and both checkpoints.
		for (int n = 3; n <= 8; n++) Host.RegisterLevel(n, levelNames[n], () => {
			new GameObject("Spawn Point").transform.position = new Vector3(10, 0, 20);
			new GameObject("Spawn Camera Point").transform.position = new Vector3(10, 3, 15);
			Checkpoints();
		});
	}

	// Boots the game into the menu (as the boot scene does) and runs its first frame.
	static MainMenu Boot()
	{
		MenuScene();
		LoaderScene();
		Application.LoadLevel(1);
		// Two frames let the menu run its start-up, including the first-run store setup that the
		// first test checks.
		Host.Frame(2);
		return GameObject.Find("Controller").GetComponent<MainMenu>();
	}

	// Frames (the bundles load in the background) until `level` is loaded.
	static void RunUntilLevel(int level)
	{
		// Up to 2000 frames, each with a millisecond's sleep, give the background bundle loads
		// real time to finish. The assert then fails the test if the level never arrived.
		for (int i = 0; i < 2000 && Application.loadedLevel != level; i++) { Host.Frame(); Thread.Sleep(1); }
		Assert.Equal(level, Application.loadedLevel);
	}

	/// <summary>
	/// The controller is found by its GameController tag, so this works in whichever level is
	/// loaded.
	/// </summary>
	static WhenLevelLoads Controller() => GameObject.FindGameObjectWithTag("GameController").GetComponent<WhenLevelLoads>();
	static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

	// The rows of a table of the save store (the saves' date, column 4, as the game leaves it unread).
	static string[][] Rows(string table)
	{
		var db = new dbAccess();
		db.openDatabase();
		var r = db.selectAllFrom(table);
		var rows = new List<string[]>();
		while (r.Read())
			rows.Add(Enumerable.Range(0, r.FieldCount).Select(i => i == 4 && table == "saves" ? "" : Convert.ToString(r.GetValue(i), CultureInfo.InvariantCulture)).ToArray());
		db.closeDatabase();
		return rows.ToArray();
	}

	// SQL on the save store, with its values as parameters @0, @1, ...
	static void Sql(string query, params object[] values) => new Store().Sql(query, values);
	/// <summary>
	/// Subclassing dbAccess gives access to its dbConn for arbitrary statements.
	/// </summary>
	class Store : dbAccess
	{
		public void Sql(string query, object[] values)
		{
			openDatabase();
			// Each value becomes parameter @i in order, so Sql("... @0, @1", a, b) binds a to @0
			// and b to @1.
			using (var command = dbConn.CreateCommand()) {
				command.CommandText = query;
				for (int i = 0; i < values.Length; i++) {
					var value = command.CreateParameter();
					value.ParameterName = "@" + i;
					value.Value = values[i];
					command.Parameters.Add(value);
				}
				command.ExecuteNonQuery();
			}
			// Each call opens and closes the database itself, so it can run between frames with no
			// connection left open.
			closeDatabase();
		}
	}

	// A later run of the game on the same device: a fresh engine and fresh statics over a copy of the last run's files
	// (in a new folder, so that nothing of the last run is kept in memory).
	int runs;
	void Restart()
	{
		var next = Path.Combine(dataPath, "run " + ++runs);
		Directory.CreateDirectory(next);
		// The files are copied before Host.Reset so the new run starts from the old run's database
		// and other saved files.
		foreach (var f in Directory.GetFiles(Application.persistentDataPath)) File.Copy(f, Path.Combine(next, Path.GetFileName(f)));
		Host.Reset(next);
		// Statics are cleared too, so values such as GameManager.blood read their defaults until a
		// level loads the prefs.
		World.ResetStatics();
	}

	// The controller as endGame leaves it at the game's end, then the loading screen.
	static void EndGame()
	{
		var gc = Controller();
		// Marks the game finished and points the loader at level 1 with the carried objects
		// destroyed. Loading level 2 then records the difficulty and wipes the saves, as the tests
		// below check.
		gc.setUpdateWhenLoading(true);
		gc.gameFinished = true;
		gc.setLevelToLoad(1);
		gc.setSavedGame(false);
		gc.setLoadFromMainMenu(false);
		gc.setDestroyObjects(true);
		Application.LoadLevel(2);
	}

	static void Press(KeyCode key)
	{
		// Holding the key for one frame and releasing it on the next makes each Press a single,
		// separate press.
		Host.SetKey(key, true);
		Host.Frame();
		Host.SetKey(key, false);
		Host.Frame();
	}

	[Fact]
	public void SaveStoreFirstRunCreatesTablesThenALaterRunReadsTheSaveAndUnlocksDifficulties()
	{
		var menu = Boot();
		Assert.False(Controller().getSavedGame());
		Assert.True(menu.bContinue.IsHidden());
		// A first run creates both tables and one default save row: scene 3, checkpoint 0 and
		// difficulty 1 in columns 1 to 3, with no completed difficulties.
		Assert.Single(Rows("saves"));
		Assert.Equal(new[] { "3", "0", "1" }, Rows("saves")[0].Skip(1).Take(3));
		Assert.Empty(Rows("diff"));
		Assert.Equal(Color.gray, menu.difHardText.color);

		// Plants a save on level 5 at checkpoint 2 and records difficulties 1 and 2 as completed,
		// for the next run to read.
		Sql("UPDATE saves SET scene = @0, checkpoint = @1, difficulty = @2, experience = @3, health = @4, continues = @5", 5, 2, 3, 1200, 87.5, 1);
		Sql("INSERT INTO diff VALUES (@0)", 1);
		Sql("INSERT INTO diff VALUES (@0)", 2);
		Restart();
		menu = Boot();
		var gc = Controller();
		Assert.True(gc.getSavedGame());
		Assert.Equal(5, gc.getLevelToLoad());
		Assert.Equal(2, gc.checkpointToLoad);
		Assert.Equal(3, gc.difficultyToLoad);
		Assert.Equal(1200, gc.experienceToLoad);
		Assert.Equal(87.5f, gc.healthToLoad);
		Assert.Equal(1, gc.continuesToLoad);
		// Completing difficulty 1 unlocks Hard and completing 2 unlocks Hardcore: both turn white
		// and Hard is rebound to difficultyHard. Heroic, with 3 not recorded, stays gray on
		// errorSelect.
		Assert.Equal(Color.white, menu.difHardText.color);
		Assert.Equal(Color.white, menu.difHardcoreText.color);
		Assert.Equal(Color.gray, menu.difHeroicText.color);
		Assert.Equal("difficultyHard", menu.difHard.methodToInvoke);
		Assert.Equal("errorSelect", menu.difHeroic.methodToInvoke);
	}

	[Fact]
	public void MainMenuPicksADifficultyStartsANewGameContinuesAndPlaysCredits()
	{
		// A menu with no save (the saves of a finished game were wiped) and Hard unlocked.
		var db = new dbAccess();
		db.openDatabase();
		db.createTable(db.tableSavesName, db.tableSavesFields, db.tableSavesTypes);
		db.createTable(db.tableDiffName, db.tableDiffFields, db.tableDiffTypes);
		db.closeDatabase();
		Sql("INSERT INTO diff VALUES (@0)", 1);
		var menu = Boot();
		Assert.True(menu.bContinue.IsHidden());
		Host.Run(0.3f);
		Assert.NotNull(GameObject.Find("Main Menu"));

		Find<UIButton>("New Game").Tap();
		// Fifty frames let the swap from the main menu panel to the difficulty panel finish.
		Host.Frame(50);
		Assert.NotNull(GameObject.Find("Difficulty"));
		Assert.Null(GameObject.Find("Main Menu"));
		menu.difHeroic.Tap();
		// A locked difficulty only plays the error sound and leaves the description empty.
		Assert.True(menu.errorSFX.isPlaying);
		Assert.Equal("", menu.difDescription.Text);
		menu.difHard.Tap();
		// Hard is entry 1 of the descriptions and is highlighted in (225, 200, 70), while the
		// others go back to white or stay gray.
		Assert.Equal("3 continues", menu.difDescription.Text);
		Assert.Equal(new Color(225 / 255f, 200 / 255f, 70 / 255f, 1), menu.difHardText.color);
		Assert.Equal(Color.white, menu.difNormalText.color);
		Assert.Equal(Color.gray, menu.difHeroicText.color);

		Find<UIButton>("Start").Tap();
		// Start writes the chosen difficulty, 2, into column 3 of the save before any frame runs,
		// then fades. The loading screen comes half a second later with a new, unsaved game at
		// level 3.
		Assert.Equal("2", Rows("saves").Single()[3]);
		Assert.NotNull(GameObject.Find("Fade"));
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
		Host.Run(0.5f);
		Assert.Equal(2, Application.loadedLevel);
		Assert.False(Controller().getSavedGame());
		Assert.Equal(3, Controller().getLevelToLoad());
		Assert.Equal(2, Controller().difficultyToLoad);

		// The next run has that save: Continue shows; credits, the easter egg, help, quit, then Continue.
		Restart();
		menu = Boot();
		Assert.False(menu.bContinue.IsHidden());
		Find<UIButton>("Credits").Tap();
		Host.Run(1);
		// After a second of credits the menu camera has pitched to 90 degrees and the roll has
		// moved up from -25.
		Assert.Equal(90f, GameObject.Find("Main Camera").transform.eulerAngles.x, 1);
		Assert.True(menu.creditsScript.transform.localPosition.y > -25);
		// Twenty single-frame taps wake the easter egg. Twelve seconds later its wizard is gone,
		// the congratulations text shows and the dagger's renderer is off.
		for (int i = 0; i < 20; i++) { Host.SetTouches(new Touch { phase = TouchPhase.Began }); Host.Frame(); }
		Host.SetTouches();
		Assert.True(menu.easterSkeleton.active);
		Host.Run(12);
		Assert.False(menu.easterWizard.active);
		Assert.False(menu.congratsText.IsHidden());
		Assert.False(menu.easterEggDagger.renderer.enabled);
		// Escape leaves the credits: fifty frames bring the camera back to level and the roll back
		// to -25.
		Press(KeyCode.Escape);
		Host.Frame(50);
		Assert.InRange(GameObject.Find("Main Camera").transform.eulerAngles.x, 0f, 2f);
		Assert.Equal(-25f, menu.creditsScript.transform.localPosition.y);
		Assert.False(Host.quitRequested);
		Find<UIButton>("Help").Tap();
		Assert.Equal("http://www.game-help.example/help.php", Host.openedUrl);
		Find<UIButton>("Quit").Tap();
		Assert.True(Host.quitRequested);

		// Continue loads the loading screen in the same frame, as a saved game at level 3 on
		// difficulty 2.
		menu.bContinue.Tap();
		Host.Frame();
		Assert.Equal(2, Application.loadedLevel);
		Assert.True(Controller().getSavedGame());
		Assert.Equal(3, Controller().getLevelToLoad());
		Assert.Equal(2, Controller().difficultyToLoad);
	}

	[Fact]
	public void LanguageComesFromTheSystemAndTranslatesTheMenuAndTheGameButtons()
	{
		var cases = new[] { (SystemLanguage.German, GameManager.Languages.german), (SystemLanguage.Catalan, GameManager.Languages.spanish),
			(SystemLanguage.Spanish, GameManager.Languages.spanish), ((SystemLanguage)14 /* French */, GameManager.Languages.english) };
		foreach (var (system, lang) in cases) {
			Host.language = system;
			Assert.Equal(lang, GameManager.checkLanguage());
		}
		Host.language = SystemLanguage.Spanish;
		GameManager.Lang = GameManager.checkLanguage();
		var menu = Boot();
		Assert.Equal("Nueva partida", Find<UIButton>("New Game").Text);
		// The label and the credits follow the language picked before Boot, replacing the English
		// text set in the scene.
		Assert.Equal("Elige la dificultad", menu.labelEnglish[0].Text);
		Assert.Equal("Hecho por el equipo", menu.creditsText.Text);

		GameManager.Lang = GameManager.Languages.german;
		var go = World.Root("Spanish Translations", typeof(languageButtons));
		var lb = go.GetComponent<languageButtons>();
		// The null button entry is passed over; entries pair by index with the translation arrays.
		lb.buttons = new[] { World.Child<UIButton>(go.transform, "Options"), null };
		lb.buttons[0].Text = "Options";
		lb.buttonsTranslation = new[] { "Opciones", "Nada" };
		lb.buttonsTranslationGer = new[] { "Optionen", "Nichts" };
		lb.sliders = new[] { World.Child<UISlider>(go.transform, "Sensitivity") };
		lb.slidersTranslation = new[] { "Sensibilidad" };
		lb.slidersTranslationGer = new[] { "Empfindlichkeit" };
		lb.englishLiteralText = new[] { World.Child<SpriteText>(go.transform, "Blood Label") };
		lb.spanishLiteralText = new[] { "Sangre" };
		lb.germanLiteralText = new[] { "Blut" };
		go.active = true;
		Host.Frame();
		Assert.Equal("Optionen", lb.buttons[0].Text);
		Assert.Equal("Empfindlichkeit", lb.sliders[0].Text);
		Assert.Equal("Blut", lb.englishLiteralText[0].Text);
		GameManager.Lang = GameManager.Languages.english;
		// With English selected, doTranslations writes nothing, so the German text stays.
		lb.doTranslations();
		Assert.Equal("Optionen", lb.buttons[0].Text);
	}

	[Fact]
	public void LoadingScreenLoadsTheBundlesAndLevelsSavesWhenAskedAndRecordsTheFinishedGame()
	{
		Content();
		var menu = Boot();
		Find<UIButton>("Start").Tap();
		Host.Run(0.6f);
		Assert.Equal(2, Application.loadedLevel);
		var loader = Find<loadLevel>("Loading");
		Assert.Equal("Loading...", loader.tLoading.Text);
		// The loading text and the tip both come from the English arrays.
		Assert.Contains(loader.tip.Text, loader.tipEnglish);
		var progress = new List<float>();
		for (int i = 0; i < 2000 && Application.loadedLevel == 2; i++) { progress.Add(loader.progressBar.Value); Host.Frame(); Thread.Sleep(1); }
		Assert.Equal("dungeon", Application.loadedLevelName);
		Assert.Equal(3, WhenLevelLoads.levelLoaded);
		Assert.Equal(3, loadLevel.thisLevelWasLoaded);
		// The progress bar never goes down, and it reads 0.75 once level 3 is up.
		Assert.Equal(progress.OrderBy(v => v), progress);
		Assert.Equal(0.75f, loader.progressBar.Value);
		Assert.Equal(new Vector3(10, 0, 20), GameManager.playerTransform.position);

		// As a portal leaves the controller: save level 4, then load it; the loader keeps the prefabs.
		Host.Frame();
		GameManager.experience = 300;
		GameManager.health = 87.5f;
		var culture = Thread.CurrentThread.CurrentCulture;
		Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");	// a comma decimal separator
		var gc = Controller();
		gc.setUpdateWhenLoading(true);
		gc.setSceneToSave(4);
		gc.setCheckpointToSave(0);
		gc.setLevelToLoad(4);
		gc.setSavedGame(false);
		gc.setLoadFromMainMenu(false);
		// setDestroyObjects(false) keeps the player and managers from level 3. After level 4 there
		// is still exactly one PlayerMain and one GameManager, and the player is back on the spawn
		// point.
		gc.setDestroyObjects(false);
		Application.LoadLevel(2);
		RunUntilLevel(4);
		// The culture is restored only after the load, since the save is written during it.
		Thread.CurrentThread.CurrentCulture = culture;
		Assert.Equal("GothicCastle", Application.loadedLevelName);
		Assert.Equal(new[] { "4", "0", "1" }, Rows("saves").Single().Skip(1).Take(3));
		// Column 5 holds experience and column 21 health. Reading back 87.5 after a save made
		// under de-DE shows the value came through the comma separator intact.
		Assert.Equal(new[] { "300", "87.5" }, Rows("saves").Single().Where((v, i) => i == 5 || i == 21));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(PlayerMain)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(GameManager)));
		Assert.Equal(new Vector3(10, 0, 20), GameManager.playerTransform.position);

		// The game's end (as endGame leaves the controller): the difficulty goes to diff, the saves go, back to the menu.
		Host.Frame();
		GameManager.difficulty = GameManager.gameDifficulty.hard;
		EndGame();
		RunUntilLevel(1);
		Host.Frame();
		// Finishing on hard records 2 in diff and empties saves. Back at the menu the statics are
		// cleared, Continue is hidden and Hardcore is bound to difficultyHardcore.
		Assert.Equal(new[] { "2" }, Rows("diff").Single());
		Assert.Empty(Rows("saves"));
		Assert.True(GameManager.playerTransform == null);
		Assert.Equal(0, GameManager.experience);
		Assert.Null(GameManager.lastCheckpoint);
		menu = Find<MainMenu>("Controller");
		Assert.True(menu.bContinue.IsHidden());
		Assert.Equal("difficultyHardcore", menu.difHardcore.methodToInvoke);
	}

	[Fact]
	public void ContinueBringsTheSavedGameUpAtItsCheckpoint()
	{
		Boot();
		// Plants a save at level 6, checkpoint 2, difficulty 2, with 700 experience, strength 14,
		// health 60 of 120, player level 3 and 2 continues.
		Sql("UPDATE saves SET scene = @0, checkpoint = @1, difficulty = @2, experience = @3, strength = @4, health = @5, maxhealth = @6, playerlevel = @7, continues = @8", 6, 2, 2, 700, 14, 60, 120, 3, 2);
		Restart();
		Content();
		// Boot returns the menu, whose Continue starts the planted game through the loading
		// screen.
		Boot().bContinue.Tap();
		RunUntilLevel(6);
		Assert.Equal("new dungeon", Application.loadedLevelName);
		var player = GameManager.playerTransform;
		var checkpoint = GameObject.Find("Checkpoint 2").transform;
		Assert.Same(checkpoint, GameManager.lastCheckpoint);
		// The player stands on checkpoint 2 at (200, 0, 0) and the camera on its spot, and health
		// 60 of 120 shows as 0.5 on the bar.
		Assert.Equal(checkpoint.position, player.position);
		Assert.Equal(new Vector3(200, 3, -5), GameObject.Find("Main Camera").transform.position);
		Assert.Equal(GameManager.gameDifficulty.hard, GameManager.difficulty);
		Assert.Equal(2, GameManager.continues);
		Assert.Equal(700, GameManager.experience);
		Assert.Equal(14, GameManager.playerStrength);
		Assert.Equal(0.5f, GameObject.FindGameObjectWithTag("GUIHealthBar").GetComponent<UIProgressBar>().Value);
		Assert.Equal("3", Find<SpriteText>("Player Level HUD").Text);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(PlayerMain)));
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(pauseMenuFunctions)));
	}

	[Fact]
	public void CheckpointsRecordThePlayersLastOneAndTheRevivePutsThePlayerThere()
	{
		var player = World.Level(4, Checkpoints);
		Host.Frame();
		var body = player.GetComponent<CharacterController>();
		var first = Find<BoxCollider>("Checkpoint 1");
		var second = Find<BoxCollider>("Checkpoint 2");
		// A checkpoint's own collider entering another checkpoint records nothing.
		Host.Trigger("Enter", second, first);
		Assert.Equal(0, GameManager.checkpointToLoad);
		Host.Trigger("Enter", second, body);
		Assert.Same(second.transform, GameManager.lastCheckpoint);
		Assert.Same(second.transform.GetChild(0), GameManager.lastCameraCheckpoint);
		Assert.Equal(2, GameManager.checkpointToLoad);
		GameManager.difficulty = GameManager.gameDifficulty.heroic;
		// With heroic set, entering checkpoint 1 leaves checkpointToLoad at 2.
		Host.Trigger("Enter", first, body);
		Assert.Equal(2, GameManager.checkpointToLoad);

		player.transform.position = new Vector3(50, 0, 50);
		player.instantKill();
		// The revive moves the player from (50, 0, 50) back to checkpoint 2 and the camera to its
		// spot at (200, 3, -5). It also restores full health and closes the death panel.
		Find<UIButton>("Continue button").Tap();
		Assert.Equal(second.transform.position, player.transform.position);
		Assert.Equal(new Vector3(200, 3, -5), GameObject.Find("Main Camera").transform.position);
		Assert.False(player.imDead);
		Assert.True(player.enabled);
		Assert.Equal(GameManager.maxHealth, GameManager.health);
		Assert.Null(GameObject.Find("Panel Death"));
	}

	[Fact]
	public void OptionsAreKeptInThePrefsAndReadBackOnTheNextRun()
	{
		World.Level(4);
		Host.Frame();
		// Escape opens the pause menu, whose showOptions button opens the options panel.
		Press(KeyCode.Escape);
		Find<UIButton>("showOptions").Tap();
		Assert.NotNull(GameObject.Find("OptionsPanel"));
		var pause = Find<pauseMenuFunctions>("PauseFunctions");
		Assert.Equal(0.2f, pause.rotationSense.Value, 3);
		pause.checkBloodButton.Tap();
		pause.checkControls.Tap();
		// The sensitivity slider starts at 0.2, and sliding it to 0.5 sets rotateSpeed to 130.
		pause.rotationSense.Slide(0.5f);
		Assert.False(GameManager.blood);
		Assert.True(GameManager.hideControls);
		Assert.Equal(130f, GameManager.rotateSpeed);
		Assert.True(GameObject.FindGameObjectWithTag("GUIAttackButton").GetComponent<UIButton>().IsHidden());
		Find<UIButton>("back").Tap();
		Assert.Null(GameObject.Find("OptionsPanel"));

		Restart();
		// After Restart the statics are back to their defaults, with blood on, until loading a
		// level reads the prefs the previous run wrote.
		Assert.True(GameManager.blood);
		World.Level(5);
		Assert.False(GameManager.blood);
		Assert.True(GameManager.hideControls);
		Assert.Equal(130f, GameManager.rotateSpeed);
		Assert.True(GameObject.FindGameObjectWithTag("GUIAttackButton").GetComponent<UIButton>().IsHidden());
	}

	[Fact]
	public void PauseHelpAndResumeThenDeathInSpanishAndExitSavesAndGoesBackToTheMenu()
	{
		MenuScene();
		LoaderScene();
		// The menu and the loader are registered so that exiting from the death panel can reach
		// level 1 through level 2.
		var player = World.Level(5, Checkpoints);
		Host.Frame();
		Press(KeyCode.Escape);
		Assert.NotNull(GameObject.Find("PauseInGame"));
		// Opening help from the pause menu closes the pause menu, and closing help gives back
		// canOverlayWindow.
		Find<UIButton>("openHelpTouch").Tap();
		Assert.Null(GameObject.Find("PauseInGame"));
		Assert.NotNull(GameObject.Find("Help Panel Keys"));
		Find<UIButton>("helpKeyTouch").Tap();
		Assert.Null(GameObject.Find("Help Panel Keys"));
		Assert.True(GameManager.canOverlayWindow);
		// Escape toggles the pause menu: the first press opens it and the second closes it,
		// leaving the window flag free.
		Press(KeyCode.Escape);
		Assert.NotNull(GameObject.Find("PauseInGame"));
		Press(KeyCode.Escape);
		Assert.Null(GameObject.Find("PauseInGame"));
		Assert.True(GameManager.canOverlayWindow);

		GameManager.Lang = GameManager.Languages.spanish;
		GameManager.continues = 3;
		Host.Trigger("Enter", Find<BoxCollider>("Checkpoint 1"), player.GetComponent<CharacterController>());
		player.instantKill();
		Assert.NotNull(GameObject.Find("Panel Death"));
		// With 3 continues the death panel offers 2 remaining, in Spanish.
		Assert.Equal("Continuar  (2 restantes)", Find<UIButton>("Continue button").Text);
		Assert.Equal("Salir", Find<UIButton>("Exit button").Text);
		Find<UIButton>("Exit button").Tap();
		RunUntilLevel(1);
		Host.Frame();
		var save = Rows("saves").Single();
		// Exit saves level 5 at checkpoint 1 on difficulty 1, with health 100 in column 21 and
		// continues 2 in column 26. Then the menu shows Continue, and the continues are back at 5.
		Assert.Equal(new[] { "5", "1", "1" }, save.Skip(1).Take(3));
		Assert.Equal("100", save[21]);
		Assert.Equal("2", save[26]);
		Assert.False(Find<MainMenu>("Controller").bContinue.IsHidden());
		Assert.Equal(5, GameManager.continues);
	}

	[Fact]
	public void ASavedDifficultyOutOfRangeOrMoreThanFiveContinuesFallBackToTheDifficultysOwn()
	{
		World.Level(4);
		// Each case is (saved difficulty, saved continues, expected difficulty, expected
		// continues). Difficulty 2 with 7 continues keeps hard but falls back to its 3. Difficulty
		// 9 is out of range and gives normal with 5. Difficulty 4 gives heroic with 0.
		var cases = new[] { (2, 7, GameManager.gameDifficulty.hard, 3), (9, 9, GameManager.gameDifficulty.normal, 5), (4, 0, GameManager.gameDifficulty.heroic, 0) };
		foreach (var (difficulty, continues, expected, left) in cases) {
			Sql("UPDATE saves SET difficulty = @0, continues = @1", difficulty, continues);
			Restart();
			GameManager.difficulty = GameManager.gameDifficulty.hardcore; // as a game before in the session leaves it
			World.Level(4);
			Assert.Equal(expected, GameManager.difficulty);
			Assert.Equal(left, GameManager.continues);
		}
	}

	[Fact]
	public void EachDeathSpendsAContinueUntilNoneAreLeftAndThenExitLeavesTheSaveAsItWas()
	{
		MenuScene();
		LoaderScene();
		var player = World.Level(5);
		Host.Frame();
		GameManager.continues = 2;
		var shown = new List<string>();
		// The continue button is the one FadeScript holds, so its text and hidden state are read
		// from the death panel itself.
		var button = Find<FadeScript>("Fade Script").continueButton;
		for (int i = 0; i < 3; i++) {
			player.instantKill();
			shown.Add(button.IsHidden() ? "hidden" : button.Text);
			button.Tap();
		}
		// With 2 continues, the first death offers 1 remaining and the second the last try. The
		// third hides the button, leaving the player dead with 0.
		Assert.Equal(new[] { "Continue  (1 remaining)", "Continue  (last try)", "hidden" }, shown);
		Assert.True(player.imDead);
		Assert.Equal(0, GameManager.continues);
		Find<UIButton>("Exit button").Tap();
		RunUntilLevel(1);
		// Exiting with no continues left writes nothing: the save still reads scene 3, the
		// first-run default.
		Assert.Equal("3", Rows("saves").Single()[1]);
	}

	[Fact]
	public void FinishingTheGameAgainOnARecordedDifficultyLogsTheRepeatAndStillWipesTheSaves()
	{
		MenuScene();
		LoaderScene();
		World.Level(8);
		// The diff table is created ahead of the game with a primary key and already holds the row
		// that finishing will try to write again.
		Sql("CREATE TABLE diff(completed INT PRIMARY KEY)");
		Sql("INSERT INTO diff VALUES (@0)", 1);
		EndGame();
		// World.Capture collects the log while the loader runs. The duplicate is reported as an
		// Sqlite exception, diff keeps its single row and the saves are still wiped.
		var log = World.Capture(() => RunUntilLevel(1));
		Assert.Contains("Sqlite exception", log);
		Assert.Single(Rows("diff"));
		Assert.Empty(Rows("saves"));
	}
}
