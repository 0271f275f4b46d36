// Test fixture: the game's four persistent prefabs (Player, Camera, GUI, Managers) built through the host class with
// the names, tags, layers and inspector fields src/ reads (blank clips, materials and prefabs stand for art); Level()
// boots a gameplay level and lets WhenLevelLoads instantiate and join them; ResetStatics() clears the game's statics.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Cam = UnityEngine.Camera;

public static class World
{
	// Every clip PlayerMain (and the scripts that drive the player) play.
	public static readonly string[] PlayerClips = { "idle1", "idle2", "run", "walkBack", "falling", "combatMode1", "die1", "die2",
		"dodgeToLeft", "dodgeToRight", "duckBelowSwing", "attack1", "attack2", "attack3", "runAttack1", "runAttack2", "runAttack3",
		"takingHit", "staffBlock", "magicLightSpell", "magicShootStright", "drinkingPotion", "spellCast1", "spellCast2", "spellCast3",
		"spellCast4", "fireballSpell", "staffEarthquakeSpell", "buffSpell1", "buffSpell2", "magicHelixSpell" };
	static readonly string[] levelNames = { null, "mainmenu", "", "dungeon", "GothicCastle", "Samples", "new dungeon", "UndergroundPassage", "MoltenChasm" };
	static int prefabs;

	// A root object, inactive so that fields can be set before Awake (activate it, or register it as a prefab).
	public static GameObject Root(string name, params Type[] types)
	{
		var go = new GameObject(name);
		go.active = false;
		foreach (var t in types) go.AddComponent(t);
		return go;
	}
	public static GameObject Child(Transform parent, string name, params Type[] types)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		foreach (var t in types) go.AddComponent(t);
		return go;
	}
	public static T Child<T>(Transform parent, string name) where T : Component => Child(parent, name, typeof(T)).GetComponent<T>();
	// A prefab (out of the scene, as a bundle's asset) with the given components.
	public static Transform Prefab(string name, params Type[] types)
	{
		var go = Root(name, types);
		Host.RegisterBundle("prefab " + name + " " + prefabs++, go);
		return go.transform;
	}
	public static T Prefab<T>(string name) where T : Component => Prefab(name, typeof(T)).GetComponent<T>();
	public static AudioClip Clip() => new AudioClip();
	// An inspector field the scene sets, private ([SerializeField]) ones too; returns o.
	public static T Set<T>(T o, string field, object value)
	{
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);
		return o;
	}
	public static T[] Many<T>(int n, Func<int, T> make) => Enumerable.Range(0, n).Select(make).ToArray();
	// A UIPanelManager with its named panels (children, dismissed).
	public static UIPanelManager Panels(Transform parent, string name, params string[] panels)
	{
		var m = Child<UIPanelManager>(parent, name);
		foreach (var p in panels) Child(m.transform, p).active = false;
		return m;
	}
	static GameObject Tag(GameObject go, string tag) { go.tag = tag; return go; }
	static GameObject Done(GameObject root, bool activate) { if (activate) root.active = true; return root; }

	// The Player prefab: tag Player, layer 10, PlayerMain + MyHealth + CharacterController + Animation, cameras and points.
	public static GameObject Player(bool activate = true)
	{
		var p = Tag(Root("Player", typeof(MyHealth), typeof(PlayerMain), typeof(Animation)), "Player");
		p.layer = 10;
		var t = p.transform;
		var anim = p.GetComponent<Animation>();
		foreach (var c in PlayerClips) anim.AddClip(new AnimationClip(), c);
		anim.clip = anim["idle1"].clip;
		var pm = p.GetComponent<PlayerMain>();
		var ap = Child<CameraAncientPower>(t, "Ancient Power Camera");
		ap.gameObject.AddComponent<Cam>().enabled = ap.enabled = false;
		ap.gameObject.AddComponent<AudioSource>().clip = Clip();
		ap.pivotInitialPosition = Child(t, "Ancient Power Pivot").transform;
		ap.wantedPosition = Child(t, "Ancient Power Position").transform;
		pm.ancientPowerCamera = ap.transform;
		var head = Child<CameraHead>(t, "Head Camera");
		head.gameObject.AddComponent<Cam>().enabled = head.enabled = false;
		pm.headCamera = head.transform;
		foreach (var n in new[] { "Pivot Walking Back", "Head Backward", "Pivot Strafe Left", "Pivot Strafe Right", "Player Arrow Point" }) Child(t, n);
		pm.dodgePoint = Child(t, "Dodge Point").transform;
		pm.slashTransform = Child(t, "Slash Point").transform;
		pm.targetSpell = Child(t, "targetSpell", typeof(rotateTargetSpell), typeof(teleportSpell), typeof(MeshRenderer)).transform;
		pm.weaponTrail = Child<MeleeWeaponTrail>(t, "Weapon Trail");
		pm.divineStrengthEmitter = Child<ParticleEmitter>(t, "Divine Strength Emitter");
		pm.ancientPowerGroundEffect = Child(t, "Ancient Power Ground").transform;
		pm.experienceLevels = Many(20, i => 100 * (i + 1));
		pm.SFXGetHit = Many(3, i => Clip());
		pm.SFXAttackVoice = Many(10, i => Clip());
		pm.SFXMagicSpell = Many(14, i => Clip());
		pm.SFXAttackSwing = pm.SFXAttackBlock = pm.SFXDie = pm.SFXGameOver = pm.levelUpSFX = Clip();
		// Spells hit on layer 13 under the tag SpellManager keys their damage by (the last one is true vision).
		string[] spellKeys = { "Fireball", "Holystrike", "Lightning", "Shield", "Tornado", "Magma", "Untagged" };
		pm.prefabSpell = Many(7, i => Tag(Prefab("Spell " + i, typeof(Rigidbody)).gameObject, spellKeys[i]).transform);
		foreach (var spell in pm.prefabSpell.Take(6)) spell.gameObject.layer = 13;
		pm.prefabHeal = Many(5, i => Prefab<ParticleEmitter>("Heal " + i));
		pm.prefabAncientPower = Many(7, i => Prefab<ParticleEmitter>("Ancient Power " + i));
		pm.prefabBlessedGlyph = Many(6, i => Prefab<ParticleEmitter>("Blessed Glyph " + i));
		pm.prefabRuneGlyph = Many(6, i => Prefab<ParticleEmitter>("Rune Glyph " + i));
		pm.prefabArcaneCircle = Prefab("Arcane Circle");
		pm.prefabLevelUp = Prefab("Level Up Effect");
		pm.teleportEffect = Prefab("Teleport Effect");
		pm.smokeEffect = Prefab<ParticleEmitter>("Smoke Effect");
		return Done(p, activate);
	}

	// The Camera prefab: "Main Camera" (MainCamera; CameraCollisions, CameraDeath off), "UI Camera", "Overlay Camera"
	// (off), "new Minimap Camera", "Player icon".
	public static GameObject Camera(bool activate = true)
	{
		var root = Root("Camera", typeof(DontDestroy));
		var t = root.transform;
		var main = Tag(Child(t, "Main Camera", typeof(Cam), typeof(CameraCollisions), typeof(CameraDeath), typeof(AudioListener)), "MainCamera");
		main.GetComponent<CameraDeath>().enabled = false;
		Child(t, "UI Camera", typeof(Cam));
		Child<Cam>(t, "Overlay Camera").enabled = false;
		Child(t, "new Minimap Camera", typeof(Cam), typeof(newMinimapCamera));
		Child(t, "Player icon", typeof(MinimapIconRotate)).transform.eulerAngles = new Vector3(90, 0, 0); // flat, seen from above
		return Done(root, activate);
	}

	// The GUI prefab: joysticks, HUD buttons and bars, panel managers, spell slots, pause menu, fade/death panels.
	public static GameObject Gui(bool activate = true)
	{
		var root = Root("GUI", typeof(DontDestroy));
		var g = root.transform;
		foreach (var side in new[] { "Left", "Right" }) Child(Child(g, side + " Joystick").transform, side + "TouchPad", typeof(Joystick));
		Child(g.FindChild("Left Joystick"), "Left Background Joystick", typeof(EZScreenPlacement), typeof(MeshRenderer));
		Tag(Child(g, "Attack button", typeof(UIButton)), "GUIAttackButton");
		Tag(Child(g, "Block button", typeof(UIButton)), "GUIBlockButton");
		Tag(Child(g, "Cast button", typeof(UIButton)), "GUICastButton");
		foreach (var n in new[] { "Dodge Left", "Dodge Right", "Target button" }) Child(g, n, typeof(UIButton), typeof(BoxCollider)).layer = 18;
		Tag(Child(g, "Health Bar", typeof(UIProgressBar)), "GUIHealthBar");
		Tag(Child(g, "Mana Bar", typeof(UIProgressBar)), "GUIManaBar");
		foreach (var n in new[] { "Player Level HUD", "Level Number", "Hit text", "Title Modal", "Description Modal", "New Spell Text" }) Child<SpriteText>(g, n);
		foreach (var n in new[] { "New Spell Icon", "Arrow Icon" }) Child<UIButton>(g, n);
		for (int i = 1; i <= 5; i++) Child(g, "Slot " + i, typeof(UIButton), typeof(MeshRenderer));
		var icons = Child(g, "Spell Icons").transform;
		for (int i = 1; i <= 16; i++) Child(icons, "Spell slot " + i, typeof(UIButton), typeof(MeshRenderer));
		foreach (var n in new[] { "Ancient Power", "Divine Strength", "True Vision" }) Panels(g, n + " Manager", n);
		Panels(g, "PText", "Text Panel");
		Panels(g, "Level Up Text", "Level Up Panel");
		Panels(g, "Hit points", "Panel Hit Points");
		Panels(g, "Panel Background", "Black background");
		Panels(g, "Help Panel Manager", "Help Panel", "Magic Legend");
		Panels(g, "Dialog Manager", "Panel Talking");
		Panels(g, "Use button Panel Manager", "Use button Panel");
		Panels(g, "Help Panel Keys Manager", "Help Panel Keys");
		Child(g, "Spanish Translations", typeof(languageButtons));
		var pause = Child<pauseMenuFunctions>(g, "PauseFunctions");
		pause.myPanel = Panels(g, "Pause Panel Manager", "PauseInGame", "OptionsPanel");
		pause.panelToActivate = Child(g, "Pause Menu");
		pause.rotationSense = Child<UISlider>(g, "Rotation Slider");
		pause.checkBloodButton = Child<UIButton>(g, "Blood button");
		pause.checkControls = Child<UIButton>(g, "Controls button");
		pause.checkTexture = new Texture2D();
		pause.uncheckTexture = new Texture2D();
		pause.SFXClick = pause.SFXSelect = Clip();
		// The pause and options panels' buttons and the options' switches, bound by name.
		foreach (var m in new[] { "showOptions", "openHelpTouch", "quitMainMenu", "back" }) Button(pause.myPanel.transform.FindChild("PauseInGame"), m, pause);
		Button(pause.myPanel.transform.FindChild("OptionsPanel"), "back", pause);
		pause.checkBloodButton.scriptWithMethodToInvoke = pause.checkControls.scriptWithMethodToInvoke = pause;
		pause.checkBloodButton.methodToInvoke = "switchBlood";
		pause.checkControls.methodToInvoke = "switchControls";
		var fade = Child<FadeScript>(g, "Fade Script");
		fade.panelManager = Panels(g, "Fade Camera Panel Manager", "Panel Fade", "Panel Death");
		var death = fade.panelManager.transform.FindChild("Panel Death");
		fade.continueButton = Child<UIButton>(death, "Continue button");
		fade.continueButton.methodToInvoke = "resetLevel";
		fade.exitButton = Child<UIButton>(death, "Exit button");
		fade.exitButton.methodToInvoke = "quitMainMenu";
		// Off: its Start would run the intro (it needs the level's "Level Name Text"); enable it to test that.
		var intro = Child<IntroScript>(g, "Intro Script");
		intro.enabled = false;
		intro.panelManager = Panels(g, "Intro Panel Manager", "Panel Intro");
		intro.spriteText = Child<SpriteText>(g, "Intro Text");
		intro.background = Child<UIButton>(g, "Intro Background");
		intro.objectIntro = intro.panelManager.gameObject;
		intro.englishText = Texts("Story", 3); intro.spanishText = Texts("Historia", 3); intro.germanText = Texts("Geschichte", 3);
		Button(g.FindChild("Help Panel Keys Manager").FindChild("Help Panel Keys"), "helpKeyTouch", pause);
		// "Talking Script": its panel "Panel Talking" of "Dialog Manager" (closed by a button there) and the joysticks it hides.
		var talk = Child<TalkingScript>(g, "Talking Script");
		talk.panelManager = g.FindChild("Dialog Manager").GetComponent<UIPanelManager>();
		var talking = talk.panelManager.transform.FindChild("Panel Talking");
		talk.text = Child<SpriteText>(talking, "Talking Text");
		Button(talking, "closePanel", talk);
		talk.leftJoystick = g.FindChild("Left Joystick").FindChild("LeftTouchPad").guiTexture;
		talk.rightJoystick = g.FindChild("Right Joystick").FindChild("RightTouchPad").guiTexture;
		talk.conversationEng = new[] { "Find a way out of the tower" };
		talk.conversationSpa = new[] { "Encuentra la salida de la torre" };
		talk.conversationGer = new[] { "Finde einen Weg aus dem Turm" };
		Screens(g);
		return Done(root, activate);
	}

	// The spell book ("showBook" over "Spell Icons") and the stats screen ("Stats Script"), worked by buttons named after
	// the method they call; their texts are "<what> <index>" in English, Spanish and German.
	static void Screens(Transform g)
	{
		var book = Child<showBook>(g, "showBook");
		book.spellIcons = g.FindChild("Spell Icons");
		book.mPanel = Panels(g, "Book Manager", "Book");
		book.spellDescriptionPanel = Panels(g, "Spell Description Manager", "Dialog description");
		book.spellDescriptionTitle = Child(g, "Spell Title", typeof(SpriteText), typeof(MeshRenderer)).GetComponent<SpriteText>();
		book.spellDescriptionBody = Child(g, "Spell Description", typeof(SpriteText), typeof(MeshRenderer)).GetComponent<SpriteText>();
		book.spellTitleEng = Texts("Title", 17); book.spellTitleSpa = Texts("Título", 17); book.spellTitleGer = Texts("Titel", 17);
		book.spellDescEng = Texts("About", 17); book.spellDescSpa = Texts("Sobre", 17); book.spellDescGer = Texts("Über", 17);
		book.SFXClick = book.SFXSelect = Clip();
		var stats = Child<showStats>(g, "Stats Script");
		stats.mPanel = Panels(g, "Stats Manager", "Stats");
		stats.blackBackgroundPanel = g.FindChild("Panel Background").GetComponent<UIPanelManager>();
		stats.helpPanel = g.FindChild("Help Panel Manager").GetComponent<UIPanelManager>();
		stats.helpTitle = g.FindChild("Title Modal").GetComponent<SpriteText>();
		stats.helpDescription = g.FindChild("Description Modal").GetComponent<SpriteText>();
		stats.helpIcon = g.FindChild("New Spell Icon").GetComponent<UIButton>();
		stats.helpIconText = g.FindChild("New Spell Text").GetComponent<SpriteText>();
		stats.arrowIcon = g.FindChild("Arrow Icon").GetComponent<UIButton>();
		stats.experienceProgressbar = Child<UIProgressBar>(g, "Experience Bar");
		stats.statButton = Many(8, i => Child<UIButton>(g, "Stat help " + i));
		stats.physicPointsButtons = Many(4, i => Child<UIButton>(g, "Physic up " + i));
		stats.magicPointsButtons = Many(4, i => Child<UIButton>(g, "Magic up " + i));
		stats.physicPointsValue = Many(4, i => Child<SpriteText>(g, "Physic value " + i));
		stats.magicPointsValue = Many(4, i => Child<SpriteText>(g, "Magic value " + i));
		stats.physicPoints = Child<SpriteText>(g, "Physic points");
		stats.magicPoints = Child<SpriteText>(g, "Magic points");
		stats.helpTitleEng = Texts("Help", 8); stats.helpTitleSpa = Texts("Ayuda", 8); stats.helpTitleGer = Texts("Hilfe", 8);
		stats.helpDescriptionEng = Texts("Explained", 8); stats.helpDescriptionSpa = Texts("Explicado", 8); stats.helpDescriptionGer = Texts("Erklärt", 8);
		stats.textEng = Texts("Upgrade", 5); stats.textSpa = Texts("Mejora", 5); stats.textGer = Texts("Verbesserung", 5);
		stats.legendTexture = Many(12, i => new Texture2D { name = "Legend " + i });
		stats.legendMaterial = new Material();
		stats.normalButton = new Material();
		stats.normalButtonPressed = new Material();
		stats.SFXClick = stats.SFXAttributeUp = Clip();
		foreach (var m in new[] { "bringBook", "closeBook" }) Button(g, m, book);
		foreach (var m in new[] { "showPanel", "hidePanel", "closeHelpPanel", "touchUseButton" }) Button(g, m, stats);
	}
	static string[] Texts(string what, int n) => Many(n, i => what + " " + i);
	public static void Button(Transform parent, string method, MonoBehaviour target)
	{
		var b = Child<UIButton>(parent, method);
		b.scriptWithMethodToInvoke = target;
		b.methodToInvoke = method;
	}

	// The Managers prefab: "Game Manager" (GameManager with small prefabs), "Spell Manager" (tag SpellManager),
	// "Music Manager" (MusicController, tracks 0-10).
	public static GameObject Managers(bool activate = true)
	{
		var root = Root("Managers", typeof(DontDestroy));
		var t = root.transform;
		var gm = Child<GameManager>(t, "Game Manager");
		foreach (var f in typeof(GameManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (f.FieldType == typeof(Transform)) f.SetValue(gm, Prefab(f.Name));
			else if (f.FieldType == typeof(Transform[])) f.SetValue(gm, Many(3, i => Prefab(f.Name + " " + i)));
		gm.prefabHit = Many(2, i => Prefab<ParticleEmitter>("prefabHit " + i));
		var score = gm.prefabScore.gameObject;
		score.AddComponent<UIPanelManager>();
		score.AddComponent<Score>().spriteObj = Child<SpriteText>(Child(score.transform, "Score Panel").transform, "Score Text");
		score.transform.FindChild("Score Panel").gameObject.active = false;
		var mana = gm.prefabMana.gameObject.AddComponent<ManaFollowPlayer>();
		gm.prefabMana.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		mana.glowPrefab = Prefab("Mana Glow");
		mana.SFXPickUp = Clip();
		var spells = Tag(Child(t, "Spell Manager", typeof(SpellManager)), "SpellManager").GetComponent<SpellManager>();
		spells.slot = new UIButton[5];
		// Named as the book's texture names, in the order SpellManager.Start gives spellIcon.
		string[] icons = { "arcanemissile", "fireball deselected", "heal deselected", "healhigh", "holystrike deselected", "icestorm",
			"lightning deselected", "lightningball", "magma", "rotatingaxes", "shield deselected", "shield2", "teleport", "tornado", "zombiearms", "storm" };
		spells.spellIcon = Many(16, i => new Material { name = icons[i], mainTexture = new Texture2D { name = icons[i] } });
		spells.spellNameEng = icons;
		spells.SFXClick = spells.SFXDroppedSpell = spells.SFXCannotDropSpell = Clip();
		Child<MusicController>(t, "Music Manager").tracks = Many(11, i => Clip());
		return Done(root, activate);
	}

	// Boots gameplay level `level` as the game does: the GameController (WhenLevelLoads), the four prefabs as the
	// bundles Player.obb, Camera.obb, GUI.obb, Managers.obb, the level loaded as loadLevel loads it; its
	// OnLevelWasLoaded runs loadAssets, which instantiates and joins them. `scene` adds the level's own objects
	// (besides "Spawn Point" at (10,0,20) and "Spawn Camera Point"). Returns after the load frame: Starts run in the next.
	public static PlayerMain Level(int level = 4, Action scene = null)
	{
		var gc = Tag(Root("Game Controller", typeof(WhenLevelLoads), typeof(AudioSource)), "GameController");
		var controller = gc.GetComponent<WhenLevelLoads>();
		controller.gcSound = gc.GetComponent<AudioSource>();
		gc.active = true;
		string[] names = { "Player", "Camera", "GUI", "Managers" };
		GameObject[] prefabs = { Player(false), Camera(false), Gui(false), Managers(false) };
		for (int i = 0; i < 4; i++) Host.RegisterBundle(names[i] + ".obb", prefabs[i]);
		string path = "file://" + Application.persistentDataPath + "/";
		WhenLevelLoads.PlayerAsset = WWW.LoadFromCacheOrDownload(path + "Player.obb", PreLoad.gameVersion);
		WhenLevelLoads.CameraAsset = WWW.LoadFromCacheOrDownload(path + "Camera.obb", PreLoad.gameVersion);
		WhenLevelLoads.GUIAsset = WWW.LoadFromCacheOrDownload(path + "GUI.obb", PreLoad.gameVersion);
		WhenLevelLoads.ManagersAsset = WWW.LoadFromCacheOrDownload(path + "Managers.obb", PreLoad.gameVersion);
		controller.setLevelToLoad(level);
		WhenLevelLoads.levelLoaded = level;
		Host.RegisterLevel(level, levelNames[level], () => {
			new GameObject("Spawn Point").transform.position = new Vector3(10, 0, 20);
			new GameObject("Spawn Camera Point").transform.position = new Vector3(10, 3, 15);
			scene?.Invoke();
		});
		Application.LoadLevel(level);
		Host.Frame();
		return GameManager.playerTransform.GetComponent<PlayerMain>();
	}

	// What run prints (Debug.Log, SpriteText, the engine's reports of exceptions thrown in callbacks).
	public static string Capture(Action run)
	{
		var old = Console.Out;
		var log = new System.IO.StringWriter();
		Console.SetOut(log);
		try { run(); } finally { Console.SetOut(old); }
		return log.ToString();
	}

	// An enemy as a level holds it: T (with BoxCollider, Rigidbody, NavMeshAgent off until the battle) of `type`, an
	// Animation holding `hit` (its hit clip) and `clips` (comma-separated), sounds, a "Health Bar" child and a "Weapon"
	// child (layer 23). Set any other field before Awake: build it in a level's action.
	public static T Enemy<T>(Vector3 at, EnemyAI.Enemies type, string hit, string clips) where T : EnemyAI
	{
		var go = Root(typeof(T).Name, typeof(Animation), typeof(T));
		var anim = go.GetComponent<Animation>();
		foreach (var c in (hit + "," + clips).Split(',')) anim.AddClip(new AnimationClip { name = c }, c);
		var e = go.GetComponent<T>();
		e.enemyType = type;
		e.getHitAnimation = new[] { anim[hit].clip };
		e.healthTransform = Child<UIProgressBar>(go.transform, "Health Bar").transform;
		e.SFXYell = e.SFXPresence = e.SFXSwing = e.SFXFootStep = Many(2, i => Clip());
		e.SFXDeath = e.SFXWeaponHit = Clip();
		var weapon = Child<EnemyWeaponHitPlayer>(go.transform, "Weapon");
		weapon.gameObject.layer = 23;
		weapon.enemyObject = go.transform;
		go.GetComponent<NavMeshAgent>().enabled = false;
		go.transform.position = at;
		return Done(go, true).GetComponent<T>();
	}

	// Every static field of the game's classes back to its starting value: zero/null, then the class's initializers.
	public static void ResetStatics()
	{
		foreach (var t in typeof(GameManager).Assembly.GetTypes()) {
			var fields = t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
			if (fields.Length == 0 || t.IsGenericTypeDefinition || t.FullName.Contains("<")) continue;
			foreach (var f in fields) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
			t.TypeInitializer?.Invoke(null, null);
		}
	}
}
