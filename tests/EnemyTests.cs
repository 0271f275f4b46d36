/*
 * Fights plain enemies in a fresh level 4 arena and checks their states, animations, health
 * arithmetic, NavMeshAgent targets and what they spawn or destroy. `Arena` clears the game's
 * statics, so each test starts from known values, and lays a floor under the spawn point before
 * the test's builder adds its enemy. `Weapon`, `Spell` and `TapAttack` give the player the
 * colliders and the attack input that the hit rules read, and `Host` steps frames and fires
 * triggers. Damage figures are traced in the comments from strength, spell level, resistances and
 * defense.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Area 4: plain enemies (EnemyAI and its subclasses), hits both ways, death, goblins.
public class EnemyTests : HostTest
{
	const string HorrorClips = "AttackA,AttackB,Death,Idle,IdleB,Walk";
	const string GoblinClips = "idle break 2,jump complete,sword attack,sword double attack,falling,die soft,die hard,idle,idle fight,run fast,arch attack";

	// Fresh statics, level 4 with a floor (layer 8) under the spawn point (10, 0, 20) and what `build` adds.
	internal static PlayerMain Arena(System.Action build)
	{
		World.ResetStatics();
		return World.Level(4, () => {
			var floor = World.Child<BoxCollider>(null, "Floor");
			floor.gameObject.layer = 8;
			floor.size = new Vector3(200, 1, 200);
			// The 1-unit-thick box centred at y = -1.5 puts its top face at y = -1, below the
			// spawn point's height of 0.
			floor.transform.position = new Vector3(10, -1.5f, 20);
			build();
		});
	}

	static HorrorAI Horror(Vector3 at) { return World.Enemy<HorrorAI>(at, EnemyAI.Enemies.Horror, "Hit", HorrorClips); }
	// A collider on `layer`, as the player's staff (21) or an ally's sword (31) carries it.
	internal static Collider Weapon(Component owner, int layer)
	{
		var weapon = World.Child<BoxCollider>(owner.transform, "Weapon " + layer);
		weapon.gameObject.layer = layer;
		return weapon;
	}
	// A spell projectile as the "Spells" pool spawns it: tagged with its spell key, layer 13.
	internal static Collider Spell(string key, Vector3 at)
	{
		// Spawning through the "Spells" pool lets a test check afterwards with `IsSpawned` whether
		// the spell was used up.
		var prefab = World.Prefab(key, typeof(SphereCollider), typeof(Rigidbody), typeof(MagicCollisions));
		prefab.gameObject.tag = key;
		prefab.gameObject.layer = 13;
		return PoolManager.Pools["Spells"].Spawn(prefab, at, Quaternion.identity).collider;
	}
	internal static void TapAttack() { GameObject.FindGameObjectWithTag("GUIAttackButton").GetComponent<UIButton>().Tap(); }

	[Fact]
	public void EnemyWakesChasesAttacksOncePerRateAndIdles()
	{
		HorrorAI horror = null;
		var player = Arena(() => horror = Horror(new Vector3(10, 0, 30)));
		Host.Frame();
		// Enemies stay disabled until `startBattle`, which moves them to layer 14, starts "Walk"
		// and sends the agent to the player.
		Assert.False(horror.enabled);
		horror.startBattle();
		Host.Frame();
		Assert.Equal(14, horror.gameObject.layer);
		Assert.True(horror.animation.IsPlaying("Walk"));
		Assert.Equal(player.transform.position, horror.GetComponent<NavMeshAgent>().destination);
		var attacks = new List<float>();
		bool idled = false;
		for (int i = 0; i < 400; i++) {	// 8 s
			Host.Frame();
			// The attacking state lasts a single frame per swing, so each entry is one swing: two
			// swings in 8 s, the second attackRate after the first, at most one frame late.
			if (horror.state == EnemyAI.EnemyState.attacking) attacks.Add(Time.time);
			idled |= horror.state == EnemyAI.EnemyState.idleFight && horror.animation.IsPlaying("IdleB");
		}
		Assert.True((horror.transform.position - player.transform.position).sqrMagnitude <= horror.closestDistance);
		Assert.Equal(2, attacks.Count);
		Assert.True(idled);
		Assert.InRange(attacks[1] - attacks[0], horror.attackRate, horror.attackRate + 0.03f);
	}

	[Fact]
	public void PlayerWeaponAndSpellsHurtTheEnemyThroughItsResistances()
	{
		HorrorAI horror = null;
		var player = Arena(() => { horror = Horror(new Vector3(10, 0, 22)); horror.resPhysic = 50; horror.resPiromancy = 40; });
		GameManager.playerDexterity = -1;	// weapon damage = strength 10: no dexterity bonus, no divine strength
		GameManager.piromancyLevel = 2;	// fire resistance 40 - 2 * 5 = 30
		var staff = Weapon(player, 21);
		Host.Frame();
		horror.startBattle();
		Host.Frame();
		var bar = horror.healthTransform.GetComponent<UIProgressBar>();

		// A staff hit counts only while the player is attacking, so this touch leaves the full 60
		// health.
		Host.Trigger("Enter", horror.collider, staff);	// the player isn't attacking
		Assert.Equal(60, horror.health);
		TapAttack();
		Host.Frame();
		Host.Trigger("Enter", horror.collider, staff);
		// Strength 10 through 50 % physical resistance gives 10 × 0.5 = 5, so 60 becomes 55 and
		// the bar reads 55/60.
		Assert.Equal(55, horror.health);
		Assert.True(horror.animation.IsPlaying("Hit"));
		Assert.Equal(55f / 60, bar.Value, 4);
		Host.Run(0.4f);
		Host.Trigger("Enter", horror.collider, staff);	// within the 0.5 s cooldown
		Assert.Equal(55, horror.health);
		// By 0.6 s after the last hit the 0.5 s cooldown is over, so the hit lands again: 55 - 5 =
		// 50.
		Host.Run(0.2f);
		Host.Trigger("Enter", horror.collider, staff);
		Assert.Equal(50, horror.health);

		var fireball = Spell("Fireball", horror.transform.position);
		Host.Trigger("Enter", horror.collider, fireball);
		// 30 % fire resistance turns the fireball's damage into 35, so the fireball deals 50 × 0.7
		// = 35.
		Assert.Equal(50 - 35, horror.health);
		Assert.False(PoolManager.Pools["Spells"].IsSpawned(fireball.transform));	// it exploded on the enemy
		Assert.Equal(EnemyAI.EnemyState.idleFight, horror.state);
	}

	[Fact]
	public void KilledEnemyGivesExperienceScoreAndManaThenGoes()
	{
		HorrorAI horror = null;
		var player = Arena(() => horror = Horror(new Vector3(10, 0, 22)));
		Host.Frame();
		horror.startBattle();
		Host.Frame();
		// At 20 health the fireball kills outright and awards 50 experience, which shows as a
		// "+50" score.
		horror.health = 20;
		Host.Trigger("Enter", horror.collider, Spell("Fireball", horror.transform.position));
		Assert.Equal(50, GameManager.experience);
		var score = Object.FindObjectsOfType(typeof(Score)).Cast<Score>().Single(s => s.gameObject.active);
		Assert.Equal("+50", score.spriteObj.Text);
		Assert.Equal(EnemyAI.EnemyState.death, horror.state);
		// The dead enemy moves to layer 22, plays "Death" and loses its agent.
		Assert.Equal(22, horror.gameObject.layer);
		Assert.True(horror.animation.IsPlaying("Death"));
		Assert.False(horror.GetComponent<NavMeshAgent>().enabled);
		System.Func<int> manas = () => Object.FindObjectsOfType(typeof(ManaFollowPlayer)).Length;
		// The mana orb appears between 0.9 and 1.1 s after the kill.
		Host.Run(0.9f);
		Assert.Equal(0, manas());
		Host.Run(0.2f);
		Assert.Equal(1, manas());
		Host.Run(4.7f);	// 5.8 s after the kill
		// A destroyed Unity object converts to false, so this finds the corpse removed between 5.8
		// and 6.0 s after the kill.
		Assert.True(horror);
		Host.Run(0.2f);
		Assert.False(horror);
	}

	[Fact]
	public void EnemyWeaponHurtsThePlayerOnlyMidAttackAndDeadPlayerStopsIt()
	{
		HorrorAI horror = null;
		var player = Arena(() => horror = Horror(new Vector3(10, 0, 22)));
		Host.Frame();
		horror.startBattle();
		var weapon = horror.GetComponentInChildren<EnemyWeaponHitPlayer>().collider;
		var body = player.collider;
		Host.Trigger("Enter", weapon, body);	// not attacking yet
		Assert.Equal(100, GameManager.health);
		Host.Frame();
		// One frame after `startBattle` the adjacent enemy is already mid-attack, and only now
		// does its weapon hurt.
		Assert.True(horror.imAttacking());
		Host.Trigger("Enter", weapon, body);
		// 5 × 0.65 / 6 ≈ 0.54 of defense comes off the weapon's 6, leaving about 94.54 health.
		Assert.Equal(100 - (6 - 5 * 0.65f / 6), GameManager.health, 3);	// weapon damage less defense 5

		var arrow = World.Prefab("Arrow", typeof(Rigidbody), typeof(ArrowHitPlayer));
		var shot = ((Transform)Object.Instantiate(arrow, new Vector3(10, 1, 25), Quaternion.identity)).collider;
		Host.Run(0.6f);
		Host.Trigger("Enter", shot, body);
		// The arrow's 8 loses the same 0.54, so the two hits together take about 12.92, leaving
		// about 87.08; the arrow is gone one frame later.
		Assert.Equal(100 - (6 + 8 - 2 * 5 * 0.65f / 6), GameManager.health, 3);
		Host.Frame();
		Assert.False(shot);

		horror.health = 10;
		// The player's death resets the enemy to its full 60, puts it in "Idle" and leaves it
		// standing still for at least a second.
		player.instantKill();
		Host.Frame();
		Assert.True(player.imDead);
		Assert.Equal(60, horror.health);
		Assert.True(horror.animation.IsPlaying("Idle"));
		var at = horror.transform.position;
		Host.Run(1f);
		Assert.Equal(at, horror.transform.position);
	}

	[Fact]
	public void GoblinJumpsOnceChasesAndWalksHomeBeyondItsLeash()
	{
		GoblinAI goblin = null;
		var player = Arena(() => goblin = World.Enemy<GoblinAI>(new Vector3(10, 0, 50), EnemyAI.Enemies.GoblinWarrior, "blocking", GoblinClips));
		Host.Frame();
		goblin.startBattle();
		var states = new List<EnemyAI.EnemyState>();
		// Frames are stepped until the goblin attacks, with a cap of 500; it starts running, jumps
		// exactly once, and that jump is neither the first recorded state nor the last.
		for (int i = 0; i < 500 && goblin.state != EnemyAI.EnemyState.attacking; i++) { Host.Frame(); states.Add(goblin.state); }
		Assert.Equal(EnemyAI.EnemyState.attacking, goblin.state);
		Assert.Equal(EnemyAI.EnemyState.running, states[0]);
		Assert.Equal(1, states.Count(s => s == EnemyAI.EnemyState.jumping));
		Assert.InRange(states.IndexOf(EnemyAI.EnemyState.jumping), 1, states.Count - 2);

		// At z = -30 the player is 80 units from the goblin's home at z = 50, past the sqrt(1500)
		// ≈ 38.7 leash, so it turns for home.
		player.transform.position = new Vector3(10, 0, -30);	// more than sqrt(1500) away
		Host.Frame();
		Assert.Equal(EnemyAI.EnemyState.returningHome, goblin.state);
		Assert.Equal(new Vector3(10, 0, 50), goblin.GetComponent<NavMeshAgent>().destination);
		Host.Run(12f);
		Assert.Equal(EnemyAI.EnemyState.idle, goblin.state);
		Assert.True(goblin.animation.IsPlaying("idle"));
		// Within 12 s the goblin is idle again, within sqrt(5) ≈ 2.24 units of home.
		Assert.InRange((goblin.transform.position - new Vector3(10, 0, 50)).sqrMagnitude, 0, 5);

		goblin.health = 10;
		Host.Trigger("Enter", goblin.collider, Spell("Fireball", goblin.transform.position));
		Assert.True(goblin.animation.IsPlaying("die hard"));	// killed by magic
	}

	[Fact]
	public void ArcherShootsArrowsAtThePlayerEveryAttackRate()
	{
		GoblinArcherAI archer = null;
		var player = Arena(() => {
			archer = World.Enemy<GoblinArcherAI>(new Vector3(10, 0, 40), EnemyAI.Enemies.GoblinArcher, "blocking", GoblinClips);
			archer.arrowPosition = World.Child(archer.transform, "Arrow Position").transform;
			archer.arrowPosition.localPosition = new Vector3(0, 1, 0.5f);
			archer.arrowObject = World.Prefab("Arrow", typeof(Rigidbody), typeof(ArrowHitPlayer));
			archer.arrowObject.GetComponent<ArrowHitPlayer>().fireEmitter = World.Child<ParticleSystem>(archer.arrowObject, "Fire");
			archer.typeArrow = GoblinArcherAI.Arrows.fire;
			archer.tornadoAnimation = archer.animation["falling"].clip;
			archer.animation["falling"].wrapMode = WrapMode.Loop;
		});
		Host.Frame();
		archer.startBattle();
		Host.Frame();
		// The archer starts "arch attack" at once, and its first arrow appears between 1.2 and 1.3
		// s.
		Assert.True(archer.animation.IsPlaying("arch attack"));
		System.Func<ArrowHitPlayer[]> arrows = () => Object.FindObjectsOfType(typeof(ArrowHitPlayer)).Cast<ArrowHitPlayer>().ToArray();
		Host.Run(1.2f);
		Assert.Empty(arrows());
		Host.Run(0.1f);
		var arrow = arrows().Single();
		Assert.True(arrow.rigidbody.velocity.z < -9.9f);	// toward the player, at arrowSpeed 10
		Assert.Equal(archer.transform.position, new Vector3(10, 0, 40));	// it never moves
		Host.Trigger("Enter", arrow.collider, player.collider);
		// A fire arrow deals 8 × 1.5 = 12, less the same 0.54 defense, so about 11.46.
		Assert.Equal(100 - (8 * 1.5f - 5 * 0.65f / 6), GameManager.health, 3);	// a fire arrow
		Host.Run(3f);
		Assert.Single(arrows());	// the next shot, attackRate 3 s after the first
		// The player's tornado: a despawnTornado whose child collider carries what it hits.
		var prefab = World.Prefab("Tornado", typeof(Rigidbody), typeof(despawnTornado));
		var funnel = World.Child<SphereCollider>(prefab, "Funnel");
		funnel.tag = "Tornado";
		funnel.gameObject.layer = 13;
		prefab.GetComponent<despawnTornado>().colliderTransform = funnel.transform;
		var tornado = PoolManager.Pools["Spells"].Spawn(prefab, archer.transform.position + Vector3.up * 2, Quaternion.identity);
		// Hit by the tornado's child collider, the archer plays its looping "falling" clip and
		// fires nothing while it is carried.
		Host.Trigger("Enter", archer.collider, tornado.FindChild("Funnel").collider);
		Assert.True(archer.animation.IsPlaying("falling"));
		Host.Run(3f);
		Assert.Single(arrows());	// carried, it draws no more

		archer.health = 5;
		TapAttack();
		Host.Frame();
		// A killing staff hit plays "die soft" and not magic's "die hard", and it detaches the
		// archer from the tornado and puts it back at ground height 0.
		Host.Trigger("Enter", archer.collider, Weapon(player, 21));
		Assert.True(archer.animation.IsPlaying("die soft"));	// killed by the staff
		Assert.Null(archer.transform.parent);	// dropped from the tornado, back on the ground
		Assert.Equal(0, archer.transform.position.y);
	}

	[Fact]
	public void UnderworldWarriorWakesInItsLevelBeforeThePlayerAndRunsAtIt()
	{
		UnderworldWarriorAI warrior = null;
		PlayerMain player = null;
		// Building the warrior inside the arena and loading the level must log no exception before
		// the battle starts.
		var log = World.Capture(() => player = Arena(() => {
			warrior = World.Enemy<UnderworldWarriorAI>(new Vector3(10, 0, 40), EnemyAI.Enemies.UnderworldWarrior, "hit", "attack1,attack2,attack3,recover,dodge,jump,dead,idle,run");
			warrior.slashTransform = warrior.transform;
			warrior.SFXAttack = World.Many(3, i => World.Clip());
		}));
		Assert.DoesNotContain("Exception", log);
		Host.Frame();
		warrior.startBattle();
		Host.Frame();
		Assert.True(warrior.animation.IsPlaying("run"));
		Assert.Equal(player.transform.position, warrior.GetComponent<NavMeshAgent>().destination);
	}

	[Fact]
	public void ImmunityAtFullResistanceHoldsAtAnySchoolLevel()
	{
		HorrorAI horror = null;
		var player = Arena(() => { horror = Horror(new Vector3(10, 0, 22)); horror.resHoly = 100; });
		// Holy level 5 does not breach 100 % resistance: the strike does nothing, plays no "Hit"
		// and shows "immune".
		GameManager.holyLevel = 5;
		Host.Frame();
		Host.Trigger("Enter", horror.collider, Spell("Holystrike", horror.transform.position));
		Assert.Equal(60, horror.health);
		Assert.False(horror.animation.IsPlaying("Hit"));
		Assert.Equal("immune", Object.FindObjectsOfType(typeof(Score)).Cast<Score>().Single().spriteObj.Text);
		Host.Trigger("Enter", horror.collider, Spell("Tornado", horror.transform.position));	// it can't be carried
		Assert.Equal(60, horror.health);
	}

	[Fact]
	public void HardcoreEnemyIsTougherFasterAndSwingsSooner()
	{
		HorrorAI horror = null;
		var player = Arena(() => horror = Horror(new Vector3(10, 0, 40)));
		GameManager.difficulty = GameManager.gameDifficulty.hardcore;
		Host.Frame();
		// Hardcore triples the base health (60 → 180) and the weapon damage (6 → 18) and sets
		// attackRate to 2.
		Assert.Equal(180, horror.health);
		Assert.Equal(18, horror.weaponDamage);
		Assert.Equal(2, horror.attackRate);
		horror.startBattle();
		Host.Run(1f);
		Assert.Equal(40 - 4.5f, horror.transform.position.z, 1);	// the agent's 3.5 units a second, +1
	}
}
