/*
 * Exercises the boss fights through the simulated host. Each test hands EnemyTests.Arena a setup
 * callback that builds the boss and wires its fields. The callback's assignments to captured
 * locals give the test its handles once Arena returns the player. The helpers below build the
 * shared pieces: a mana with two spots, a one-line dialog, a cut scene camera and two-tap dialog
 * input. Tests run a frame before any trigger, fire trigger and collision messages by hand, and
 * advance time with Host.Frame and Host.Run. They check music tracks, layers, animations, cameras
 * and dialogs at set times.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Area 4: the bosses, their triggers, cut scenes and dialogs, the training wizard and the ally knights.
public class BossTests : HostTest
{
	/// <summary>
	/// Looked up by name on every use; tests compare its playing clip with entries of its tracks
	/// array.
	/// </summary>
	static MusicController Music { get { return GameObject.Find("Music Manager").GetComponent<MusicController>(); } }
	/// <summary>
	/// Adds a child named "Trigger" with a BoxCollider and a T under the boss and returns that T,
	/// whose collider the tests fire trigger messages at.
	/// </summary>
	static T Trigger<T>(Component boss) where T : Component { return World.Child(boss.transform, "Trigger", typeof(BoxCollider), typeof(T)).GetComponent<T>(); }
	/// <summary>
	/// A Fireball spell collider placed at the target, used as the other side of a trigger enter to
	/// hit it.
	/// </summary>
	static Collider Fireball(Component at) { return EnemyTests.Spell("Fireball", at.transform.position); }

	// A DynamicMana with its "ManaSource" at the origin and two "ManaPosition" spots.
	static DynamicMana Mana()
	{
		var mana = World.Child<DynamicMana>(null, "Dynamic Mana");
		var source = World.Child<ManaSource>(mana.transform, "ManaSource");
		// One AudioSource stands for both mana sounds.
		source.SFXMana = source.SFXFull = source.gameObject.AddComponent<AudioSource>();
		var spots = World.Child(mana.transform, "ManaPosition").transform;
		// Spot 0 lands at (0, 0, 60) and Spot 1 at (5, 0, 60), the two places the barbarian test
		// accepts for a moved source.
		for (int i = 0; i < 2; i++) World.Child(spots, "Spot " + i).transform.position = new Vector3(5 * i, 0, 60);
		mana.teleportEffect = World.Prefab("Teleport Effect");
		return mana;
	}
	// A level's dialog: its cameras, panel, text and one speaker saying `line`.
	static DialogManager Dialog(string line)
	{
		// The dialog cameras are created by name only, and the dialog camera is switched off.
		World.Child<Camera>(null, "Camera dialog").enabled = false;
		World.Child(null, "Camera dialog position 1");
		var dialog = World.Child<DialogManager>(null, "Dialog " + line);
		// Wires in a panel set holding "Panel Text Dialog" and a SpriteText with an
		// EZScreenPlacement for the typed line.
		dialog.dialogPanelManager = World.Panels(dialog.transform, "Dialog Panels", "Panel Text Dialog");
		dialog.dialogSpriteText = World.Child(dialog.transform, "Dialog Text", typeof(SpriteText), typeof(EZScreenPlacement)).GetComponent<SpriteText>();
		dialog.dialogCharacters = new[] { World.Child(dialog.transform, "Speaker", typeof(Animation)) };
		// All three languages share the one-line array, so the same line is typed whatever the
		// language.
		dialog.dialogTextEng = dialog.dialogTextSpa = dialog.dialogTextGer = new[] { line };
		return dialog;
	}
	// A cut scene camera flying 2 s, then `dialog` if any.
	static CutScene Scene(string name, DialogManager dialog)
	{
		// Camera, path animator and CutScene share one object; the camera starts off so a test can
		// see the scene turn it on.
		var scene = World.Child(null, name, typeof(Camera), typeof(CameraPathBezierAnimator), typeof(CutScene)).GetComponent<CutScene>();
		scene.camera.enabled = false;
		scene.cameraPathScript = scene.GetComponent<CameraPathBezierAnimator>();
		// A 2 s path, the flight the dark knight test counts in its 5.6 s wait.
		scene.cameraPathScript.pathTime = 2;
		scene.dialogManagerScript = dialog;
		return scene;
	}
	// The player taps twice: the first finishes the typing, the second moves the dialog on.
	static void TapTwice()
	{
		for (int i = 0; i < 2; i++) {
			// A touch beginning at (900, 400) for one frame, then a frame with no touches, so each
			// round is a separate tap.
			Host.SetTouches(new Touch { phase = TouchPhase.Began, position = new Vector2(900, 400) });
			Host.Frame();
			Host.SetTouches();
			Host.Frame();
		}
	}

	[Fact]
	public void BarbarianAndBersekerFightToBossMusicWhileTheManaMoves()
	{
		BarbarianAI barbarian = null;
		BersekerAI berseker = null;
		DynamicMana mana = null;
		TouchBell[] bells = null;
		triggerActivateEnemyGeneric gate = null;
		// Arena runs the callback to build the scene, so these locals are set by the time it
		// returns the player.
		var player = EnemyTests.Arena(() => {
			mana = Mana();
			barbarian = World.Enemy<BarbarianAI>(new Vector3(10, 0, 30), EnemyAI.Enemies.Barbarian, "hit", "idle,walk,attack_idle,death,attack01,attack02,attack03,attack04,attack05,jump,recover,taunt,run");
			barbarian.dynamicMana = new[] { mana };
			// One bell per side, each pointing at the barbarian as the boss it wakes.
			bells = new[] { TouchBell.typeBells.bellLeftSide, TouchBell.typeBells.bellRightSide }.Select(side => {
				var bell = World.Child(null, "Bell " + side, typeof(BoxCollider), typeof(Animation), typeof(TouchBell)).GetComponent<TouchBell>();
				bell.typeBell = side;
				bell.activateBoss = barbarian;
				bell.bellAnim = bell.animation;
				return bell;
			}).ToArray();
			berseker = World.Enemy<BersekerAI>(new Vector3(30, 0, 20), EnemyAI.Enemies.Berseker, "hit", "idle,walk,attack_idle,death,attack1,attack2,attack3,attack4,attack5,jump,recover,taunt,run");
			gate = Trigger<triggerActivateEnemyGeneric>(berseker);
		});
		Host.Frame();
		// One bell alone does not start the fight.
		Host.Trigger("Enter", bells[0].collider, player.collider);
		Host.Frame();
		Assert.False(GameManager.bossFight);
		// After the second bell and the Berseker's gate, bossFight holds and the music has
		// switched to track 5 and is playing.
		Host.Trigger("Enter", bells[1].collider, player.collider);
		Host.Trigger("Enter", gate.collider, player.collider);
		Assert.True(GameManager.bossFight);
		Assert.Equal(Music.tracks[5], Music.audio.clip);
		Assert.True(Music.audio.isPlaying);
		Host.Frame();
		// One frame into the fight both bosses are on layer 14, as every boss here is once battle
		// starts, and both are running.
		foreach (EnemyAI boss in new EnemyAI[] { barbarian, berseker }) {
			Assert.Equal(14, boss.gameObject.layer);
			Assert.True(boss.animation.IsPlaying("run"));
		}
		var source = mana.transform.FindChild("ManaSource");
		bool barbarianSwung = false, bersekerSwung = false;
		// 1005 frames make 20.1 s, so a frame is 0.02 s here.
		for (int i = 0; i < 1005; i++) {	// 20.1 s: the mana's delay on normal
			Host.Frame();
			// Swings are momentary, so each flag is OR-ed over every frame instead of being
			// checked at the end.
			barbarianSwung |= barbarian.imAttacking();
			bersekerSwung |= berseker.imAttacking();
		}
		Assert.True(barbarianSwung && bersekerSwung);
		// By then the source has moved to one of the two ManaPosition spots.
		Assert.Contains(source.position, new[] { new Vector3(0, 0, 60), new Vector3(5, 0, 60) });

		// Health 1 means the single Fireball kills, and the fight ends at once.
		barbarian.health = 1;
		Host.Trigger("Enter", barbarian.collider, Fireball(barbarian));
		Assert.False(GameManager.bossFight);
		Assert.True(barbarian.animation.IsPlaying("death"));
		// The source's spot at the moment of death, compared again after another full 20.1 s
		// delay.
		var spot = source.position;
		Host.Run(20.1f);
		Assert.Equal(spot, source.position);	// the mana stopped moving
	}

	[Fact]
	public void WerewolfRoarsThenSlashes()
	{
		WerewolfAI wolf = null;
		var player = EnemyTests.Arena(() => {
			wolf = World.Enemy<WerewolfAI>(new Vector3(10, 0, 22), EnemyAI.Enemies.Werewolf, "Beaten", "Attack1,Attack2,Attack20,Attack3,recover,Roar,Jump,Death,Standby,run");
			// The slashes are placed at the werewolf itself.
			wolf.slashTransform = wolf.transform;
			wolf.SFXAttack = World.Many(4, i => World.Clip());
			Trigger<triggerActivateEnemyGeneric>(wolf);
		});
		Host.Frame();
		Host.Trigger("Enter", wolf.GetComponentInChildren<triggerActivateEnemyGeneric>().collider, player.collider);
		// Triggering makes it roar at once and puts it on layer 14.
		Assert.True(wolf.animation.IsPlaying("Roar"));
		Assert.Equal(14, wolf.gameObject.layer);
		// Timing from the trigger: no swing at 0.9 s, a swing by 1.1 s with no slash object yet,
		// and by 2.2 s the first slash instance, named with Unity's "(Clone)" suffix, exists.
		Host.Run(0.9f);
		Assert.False(wolf.imAttacking());	// no swing while it roars
		Host.Run(0.2f);
		Assert.True(wolf.imAttacking());
		Assert.Null(GameObject.Find("slashes 0(Clone)"));
		Host.Run(1.1f);
		Assert.NotNull(GameObject.Find("slashes 0(Clone)"));
	}

	[Fact]
	public void KimeraIntroThenRangedSpellAndADialogAfterItsDeath()
	{
		KimeraAI kimera = null;
		DialogManager dialog = null;
		var player = EnemyTests.Arena(() => {
			// The Kimera is parented to a barrier with a BoxCollider and a Rigidbody, and the
			// fight is expected to remove that BoxCollider.
			var barrier = World.Child(null, "Kimera barrier", typeof(BoxCollider), typeof(Rigidbody));
			kimera = World.Enemy<KimeraAI>(new Vector3(10, 0, 30), EnemyAI.Enemies.Kimera, "damage", "attack1,attack2,skill,dead,idle1,idle2,run");
			kimera.transform.parent = barrier.transform;
			// Its own camera, off at the start and switched on for the intro.
			kimera.cameraKimera = World.Child<Camera>(null, "Kimera Camera");
			kimera.cameraKimera.enabled = false;
			kimera.cameraKimeraScript = kimera.cameraKimera.gameObject.AddComponent<rotateAroundKimera>();
			kimera.cameraKimeraScript.target = kimera.transform;
			kimera.cameraKimeraScript.enabled = false;
			kimera.crowStormEffect = World.Prefab("Crows");
			kimera.skinnedMesh = World.Child<SkinnedMeshRenderer>(kimera.transform, "Body");
			// One material, which must be back on the mesh by the intro's end.
			kimera.realMaterials = new[] { new Material() };
			kimera.kimeraArm = kimera.specialAttackStartPoint = kimera.transform;
			var spell = World.Prefab("Kimera Fireball", typeof(SphereCollider), typeof(Rigidbody), typeof(MagicCollisions));
			kimera.specialAttackPrefabs = new[] { spell };
			// At 100 the special attack is taken whenever it can be, so the ranged spell is sure
			// to be cast.
			kimera.specialAttackPercent = 100;
			kimera.dialogManagerScript = dialog = Dialog("You... beat me.");
			Trigger<triggerActivateEnemyGeneric>(kimera);
		});
		Host.Frame();
		// The barrier is read back through the parent, since the setup's local is not in scope
		// here.
		var barrier = kimera.transform.parent;
		var main = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		Host.Trigger("Enter", kimera.GetComponentInChildren<triggerActivateEnemyGeneric>().collider, player.collider);
		Host.Frame();
		// On the trigger frame the barrier's BoxCollider is gone, and the boss fight and track 5
		// are on.
		Assert.Null(barrier.GetComponent<BoxCollider>());
		Assert.True(GameManager.bossFight);
		Assert.Equal(Music.tracks[5], Music.audio.clip);
		// Intro timeline from the trigger: by 0.5 s its camera replaces the main one, and by 4.5 s
		// the crows are out. By 7 s the real material is back but the Kimera is not yet on layer
		// 14. By 11 s it is, and the main camera is back.
		Host.Run(0.5f);
		Assert.False(main.enabled);
		Assert.True(kimera.cameraKimera.enabled);
		Host.Run(4f);
		Assert.NotNull(GameObject.Find("Crows(Clone)"));
		Host.Run(2.5f);
		Assert.Same(kimera.realMaterials[0], kimera.skinnedMesh.materials[0]);
		Assert.NotEqual(14, kimera.gameObject.layer);
		Host.Run(4f);
		Assert.Equal(14, kimera.gameObject.layer);
		Assert.True(main.enabled);
		Assert.False(kimera.cameraKimera.enabled);

		Host.Frame();	// the player is in spell range, out of reach
		Assert.True(kimera.animation.IsPlaying("skill"));
		// 0.8 s after the skill starts, the shot exists and can hurt the player.
		Host.Run(0.8f);
		var shot = GameObject.Find("Kimera Fireball(Clone)").GetComponent<MagicCollisions>();
		Assert.True(shot.canDamagePlayer);
		Assert.True(shot.rigidbody.velocity.z < -24);	// at the player, specialAttackSpeed 25
		// A collision, not a trigger, delivers the hit.
		Host.Collide("Enter", shot.collider, player.collider);
		// The expected health is checked to three decimal places.
		Assert.Equal(100 - (25 - 5 * 0.65f / 6), GameManager.health, 3);

		// One Fireball finishes it: the dead clip plays and the fight is over.
		kimera.health = 1;
		Host.Trigger("Enter", kimera.collider, Fireball(kimera));
		Assert.True(kimera.animation.IsPlaying("dead"));
		Assert.False(GameManager.bossFight);
		// The dialog turns on between 4.4 and 4.6 s after the death, and 3 s later the whole line
		// has been typed.
		Host.Run(4.4f);
		Assert.False(dialog.enabled);
		Host.Run(0.2f);
		Assert.True(dialog.enabled);
		Host.Run(3f);
		Assert.Equal("You... beat me.", dialog.dialogSpriteText.Text);
	}

	[Fact]
	public void DarkKnightCutSceneDialogBattleThenAlliesComeAfterItsDeath()
	{
		DarkKnightAI knight = null;
		triggerActivateDarkKnight trigger = null;
		DialogManager dialog = null;
		MoveCrusader crusader = null;
		var player = EnemyTests.Arena(() => {
			knight = World.Enemy<DarkKnightAI>(new Vector3(10, 0, 30), EnemyAI.Enemies.DarkKnight, "hit1", "jump,attack1,attack2,attack3,attack4,attack5,attack6,hit2,hit3,emotion1,emotion2,death1,death2,idle1,run");
			knight.SFXFootStep = World.Many(2, i => World.Clip());
			trigger = Trigger<triggerActivateDarkKnight>(knight);
			trigger.enemyScript = knight;
			// The armour starts inactive, and the trigger is expected to show it.
			trigger.meshesToShow = new[] { World.Child(knight.transform, "Armour") };
			trigger.meshesToShow[0].active = false;
			dialog = Dialog("Kneel.");
			dialog.triggerDarkKnight = trigger;
			trigger.cutSceneScript = Scene("Dark Knight Scene", dialog);
			// The death scene has no dialog.
			knight.cutSceneScript = Scene("Dark Knight Death Scene", null);
			knight.activateAlliesScript = World.Child<activateAllies>(null, "Allies");
			crusader = World.Child(null, "Crusader", typeof(Animation), typeof(MoveCrusader)).GetComponent<MoveCrusader>();
			crusader.finalPosition = World.Child(null, "Crusader Mark").transform;
			crusader.finalPosition.position = new Vector3(0, 0, 25);
			// One crusader ally, whose target spot is the mark at (0, 0, 25).
			knight.activateAlliesScript.crusaders = new[] { crusader };
		});
		Host.Frame();
		// Triggering starts the fight, freezes the player, shows the armour and plays track 6.
		Host.Trigger("Enter", trigger.collider, player.collider);
		Assert.True(GameManager.bossFight);
		Assert.False(player.enabled);
		Assert.True(trigger.meshesToShow[0].active);
		Assert.Equal(Music.tracks[6], Music.audio.clip);
		// By 0.6 s the cut scene camera is on.
		Host.Run(0.6f);
		Assert.True(trigger.cutSceneScript.camera.enabled);
		Host.Run(5.6f);	// the 2 s flight, 3 s, 0.5 s to the dialog
		// While the dialog shows, the knight stays disabled.
		Assert.True(dialog.enabled);
		Assert.False(knight.enabled);
		Host.Run(1f);
		TapTwice();
		Assert.False(dialog.enabled);
		Assert.True(player.enabled);
		Assert.True(knight.enabled);
		Assert.Equal(14, knight.gameObject.layer);
		// The trigger object tests false the way a destroyed Unity object does: it is gone once
		// the dialog ends.
		Assert.False(trigger);
		Host.Frame();
		// A frame later the knight runs at the player.
		Assert.True(knight.animation.IsPlaying("run"));

		knight.health = 1;
		Host.Trigger("Enter", knight.collider, Fireball(knight));
		// Either of the two death clips may be chosen.
		Assert.True(knight.animation.IsPlaying("death1") || knight.animation.IsPlaying("death2"));
		Assert.False(GameManager.bossFight);
		// 0.6 s after the death, the death scene camera is on and the crusader is walking to its
		// mark.
		Host.Run(0.6f);
		Assert.True(knight.cutSceneScript.camera.enabled);
		Assert.True(crusader.enabled);
		Assert.Equal(crusader.finalPosition.position, crusader.GetComponent<NavMeshAgent>().destination);
	}

	[Fact]
	public void DarkMageCutSceneDialogBattleThenTheEndingOnItsDeath()
	{
		DarkMageAI mage = null;
		activateDarkmage trigger = null;
		DialogManager dialog = null;
		endGame ending = null;
		var player = EnemyTests.Arena(() => {
			// Its clips include "once death-1" and "once death-2", the names the death assert uses
			// as they stand.
			mage = World.Enemy<DarkMageAI>(new Vector3(10, 0, 32), EnemyAI.Enemies.DarkMage, "hit-1", "attack-1,attack-2,attack-3,attack-4,attack-5,spell-1,spell-2,spell-5,hit-2,hit-3,once death-1,once death-2,emo-1,emo-2,emo-3,emo-4,idle-1,idle-2,run");
			mage.specialAttackStartPoint = mage.transform;
			mage.specialAttackPrefabs = new[] { World.Prefab("Dark Spell", typeof(SphereCollider), typeof(Rigidbody), typeof(MagicCollisions)) };
			// At 100 the spell is sure to be chosen, as with the Kimera.
			mage.specialAttackPercent = 100;
			trigger = Trigger<activateDarkmage>(mage);
			dialog = Dialog("At last.");
			dialog.triggerActivateDarkMage = trigger;
			trigger.cutSceneScript = Scene("Dark Mage Scene", dialog);
			// The ending is a camera with a path animator and CutScene plus endGame, given the
			// start spots, music, mana source, crystals and a druid with its two clips.
			ending = World.Child(null, "End Game", typeof(Camera), typeof(CameraPathBezierAnimator), typeof(CutScene), typeof(endGame)).GetComponent<endGame>();
			ending.GetComponent<CutScene>().cameraPathScript = ending.GetComponent<CameraPathBezierAnimator>();
			ending.darkMage = mage.transform;
			ending.darkMageIniPos = World.Child(null, "Dark Mage Start").transform;
			ending.playerIniPos = World.Child(null, "Player Start").transform;
			// The player's start spot at (0, 0, 5), where the ending is expected to put the
			// player.
			ending.playerIniPos.position = new Vector3(0, 0, 5);
			// One AudioSource for both end musics, holding a clip so that it can play.
			ending.endGameMusic = ending.creditsMusic = ending.gameObject.AddComponent<AudioSource>();
			ending.endGameMusic.clip = World.Clip();
			ending.manaSource = World.Child(null, "Mana Source");
			ending.crystals = World.Child<RotateCrystals>(null, "Crystals").transform;
			ending.druid = World.Child(null, "Druid", typeof(Animation));
			foreach (var clip in new[] { "WizardFireBallSpell", "WizardCombatReadyA" }) ending.druid.animation.AddClip(new AnimationClip(), clip);
			mage.endGameScript = ending;
		});
		Host.Frame();
		// Unlike the knight's, the mage's cut scene camera is on at the trigger itself, with track
		// 8 playing.
		Host.Trigger("Enter", trigger.collider, player.collider);
		Assert.True(GameManager.bossFight);
		Assert.False(player.enabled);
		Assert.Equal(Music.tracks[8], Music.audio.clip);
		Assert.True(trigger.cutSceneScript.camera.enabled);
		// 5.6 s brings the dialog, as with the knight's 2 s path.
		Host.Run(5.6f);
		Assert.True(dialog.enabled);
		Host.Run(1f);
		TapTwice();
		Assert.True(player.enabled);
		Assert.True(mage.enabled);
		Assert.Equal(14, mage.gameObject.layer);
		Host.Frame();	// out of reach, in spell range
		// At least one of the three spell clips is playing.
		Assert.Contains(new[] { "spell-1", "spell-2", "spell-5" }, mage.animation.IsPlaying);
		Host.Run(1.3f);
		// 1.3 s later the spell exists and can hurt the player.
		Assert.True(GameObject.Find("Dark Spell(Clone)").GetComponent<MagicCollisions>().canDamagePlayer);

		mage.health = 1;
		Host.Trigger("Enter", mage.collider, Fireball(mage));
		Assert.True(mage.animation.IsPlaying("once death-1") || mage.animation.IsPlaying("once death-2"));
		Assert.False(GameManager.bossFight);
		// 0.6 s after the death the ending camera and music run, the level music has stopped, and
		// the player stands at the ending's start spot.
		Host.Run(0.6f);
		Assert.True(ending.camera.enabled);
		Assert.True(ending.endGameMusic.isPlaying);
		Assert.False(Music.audio.isPlaying);
		Assert.Equal(new Vector3(0, 0, 5), player.transform.position);
	}

	[Fact]
	public void TrainingWizardChasesBlocksTeleportsAndEndsTheTraining()
	{
		phase1Wizard wizard = null;
		UIButton start = null;
		var player = EnemyTests.Arena(() => {
			// A root object rather than a child, with agent, collider, animation and the wizard
			// script.
			var go = World.Root("Wizard", typeof(NavMeshAgent), typeof(BoxCollider), typeof(Animation), typeof(phase1Wizard));
			go.transform.position = new Vector3(10, 0, 35);
			foreach (var clip in new[] { "thinking", "staffBlock", "staffHit", "run", "combatModeA", "idle", "die1" }) go.animation.AddClip(new AnimationClip(), clip);
			wizard = go.GetComponent<phase1Wizard>();
			wizard.talkingCamera = World.Child<Camera>(null, "Talking Camera");
			wizard.cameraWizard = World.Child<Camera>(null, "Wizard Camera");
			wizard.talkingCamera.enabled = wizard.cameraWizard.enabled = false;
			wizard.dialogPanelManager = World.Panels(null, "Wizard Panels", "End battle");
			wizard.door = World.Child(null, "Door");
			wizard.teleportEffect = World.Prefab("Wizard Teleport");
			// Activated only once its fields are set.
			go.active = true;
			start = World.Child<UIButton>(null, "Fight button");
			// The Fight button calls startBattle on the wizard by name.
			start.scriptWithMethodToInvoke = wizard;
			start.methodToInvoke = "startBattle";
		});
		var go = wizard.gameObject;
		var body = go.GetComponent<Collider>();
		Host.Frame();
		// Tapping Fight puts the wizard on layer 14 and sets it running at the player.
		start.Tap();
		Host.Frame();
		Assert.Equal(14, go.layer);
		Assert.True(go.animation.IsPlaying("run"));
		Host.Run(5f);
		// After 5 s it is close, its squared distance within closestDistance, and it stands in
		// combat stance.
		Assert.True((go.transform.position - player.transform.position).sqrMagnitude <= wizard.closestDistance);
		Assert.True(go.animation.IsPlaying("combatModeA"));

		// A tapped attack followed by the player's weapon touching it makes it block with the
		// staff.
		EnemyTests.TapAttack();
		Host.Frame();
		Host.Trigger("Enter", body, EnemyTests.Weapon(player, 21));
		Assert.True(go.animation.IsPlaying("staffBlock"));
		player.transform.eulerAngles = new Vector3(0, 90, 0);	// facing +X
		// Six Fireballs: after each one it stands at the player's position plus (-3, 0, 1.5),
		// which is behind the player facing +X. The door stays active through the fifth and goes
		// off with the sixth.
		for (int i = 1; i <= 6; i++) {
			Host.Trigger("Enter", body, EnemyTests.Spell("Fireball", go.transform.position));
			Assert.Equal(i < 6, wizard.door.active);
			Assert.Equal(player.transform.position + new Vector3(-3, 0, 1.5f), go.transform.position);	// behind the player
		}
		// Training is over: layer 12, the player frozen, the talking camera on and the "End
		// battle" panel shown.
		Assert.Equal(12, go.layer);
		Assert.False(player.enabled);
		Assert.True(wizard.talkingCamera.enabled);
		Assert.True(wizard.dialogPanelManager.transform.FindChild("End battle").gameObject.active);
	}

	[Fact]
	public void AllyKnightFollowsFightsTheNearestEnemyAndDies()
	{
		HorrorAI horror = null;
		CrusaderAI ally = null;
		Collider sword = null;
		var player = EnemyTests.Arena(() => {
			horror = World.Enemy<HorrorAI>(new Vector3(10, 0, 36), EnemyAI.Enemies.Horror, "Hit", "AttackA,AttackB,Death,Idle,IdleB,Walk");
			ally = World.Child(null, "Crusader", typeof(BoxCollider), typeof(Animation), typeof(CrusaderAI)).GetComponent<CrusaderAI>();
			foreach (var clip in "SwordCombatReady,GENRun,Charge,SwordSwingMidLeft,SwordSwingMidRight,SwordThrustHigh,SwordThrustMid,SwordHighSwordStraightDown,SwordSwingHightLeft,SwordSwingHighRight,SwordParryMidFront,GENHitFromFront,SwordDying".Split(','))
				ally.animation.AddClip(new AnimationClip(), clip);
			// 30 life: three unparried hits of 10 kill it.
			ally.life = 30;
			sword = EnemyTests.Weapon(ally, 31);
			// AllieWeapon links the sword back to its ally.
			sword.gameObject.AddComponent<AllieWeapon>().allieScript = ally;
			// Placed at (25, 0, 20), away from the player.
			ally.transform.position = new Vector3(25, 0, 20);
		});
		var agent = ally.GetComponent<NavMeshAgent>();
		// Two frames in, it runs with the player as its agent's destination.
		Host.Frame(2);
		Assert.True(ally.animation.IsPlaying("GENRun"));
		Assert.Equal(player.transform.position, agent.destination);
		Host.Run(5f);
		Assert.True(ally.animation.IsPlaying("SwordCombatReady"));	// beside the player, no enemy in battle
		// The battle is started directly, not through a trigger.
		horror.startBattle();
		// Allows up to 400 frames for the ally to pick and start an attack.
		for (int i = 0; i < 400 && !ally.imAttacking(); i++) Host.Frame();
		Assert.True(ally.imAttacking());
		Assert.Equal(AllieAI.availableActions.attack, ally.action);
		Host.Trigger("Enter", horror.collider, sword);
		Host.Trigger("Enter", horror.collider, sword);	// no cooldown on ally hits
		// Both hits land: 60 less two hits of 10 leaves 40.
		Assert.Equal(60 - 2 * 10, horror.health);

		// The horror's blade collider, used to hit the ally.
		var blade = horror.GetComponentInChildren<EnemyWeaponHitPlayer>().collider;
		// The ally tests false once destroyed, which also ends the loop; there are at most 100
		// rounds.
		for (int hits = 0; hits < 100 && ally; hits++) {
			// Waits up to 200 frames for a horror swing before each hit.
			for (int f = 0; f < 200 && !horror.imAttacking(); f++) Host.Frame();
			float life = ally.life;
			Host.Trigger("Enter", ally.collider, blade);
			// Each hit is either parried, leaving life unchanged with the parry clip playing, or
			// costs exactly 10.
			Assert.True(ally.life == life ? ally.animation.IsPlaying("SwordParryMidFront") : ally.life == life - 10);
			// Leaves at once at 0, so the death state is checked before any more time passes.
			if (ally.life == 0) break;
			Host.Run(0.6f);
		}
		Assert.Equal(AllieAI.availableStates.death, ally.state);
		Assert.True(ally.animation.IsPlaying("SwordDying"));
		Assert.False(ally.enabled);
		// 6.1 s after its death the ally object has been destroyed.
		Host.Run(6.1f);
		Assert.False(ally);
	}
}
