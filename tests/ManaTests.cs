/*
 * Exercises the mana features through the test host: fountains that refill GameManager.mana while
 * the player stands in their trigger, pooled pickups that home in and leave a timed glow, the boss
 * fight's fountain that hops between spots, and a zone that shows meshes only around the player.
 * Each test builds its objects inactive, wires their fields and then activates them, so their
 * start-up code sees a complete setup. Time moves only through Host.Run and Host.Frame, and
 * triggers are fired directly with Host.Trigger, so every assertion is tied to a simulated moment.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Issue 11: mana fountains, pickups, the boss fight's moving fountain, culling.
public class ManaTests : HostTest
{
	// A fountain as the level holds it: trigger, ManaSource, two emitters (off), the charge and full sounds.
	static ManaSource Fountain(Transform parent, string name, Transform camera = null)
	{
		// The object stays inactive while its fields are filled and is activated only at the end,
		// so ManaSource wakes with its emitters and sounds already set.
		var go = World.Child(parent, name, typeof(SphereCollider));
		go.active = false;
		go.GetComponent<SphereCollider>().isTrigger = true;
		var source = go.AddComponent<ManaSource>();
		source.objectsToActivate = World.Many(2, i => World.Child<ParticleEmitter>(go.transform, "Mana Particles " + i));
		// Emitters start off; the fountain switches them on only while the player is inside and
		// mana is below full.
		foreach (var e in source.objectsToActivate) e.emit = false;
		source.SFXMana = World.Child<AudioSource>(go.transform, "SFX Mana");
		source.SFXFull = World.Child<AudioSource>(go.transform, "SFX Full");
		source.SFXMana.clip = World.Clip();
		source.SFXFull.clip = World.Clip();
		source.myCamera = camera;
		go.active = true;
		return source;
	}
	static Collider Body(PlayerMain player) => player.GetComponent<CharacterController>();

	[Fact]
	public void FountainFillsManaWhileThePlayerStandsInItAndTurnsTheCameraAroundHim()
	{
		var player = World.Level();
		Host.Frame();
		var camera = GameObject.Find("Main Camera");
		// cameraMana is added disabled so the test can watch the fountain switch it on and switch
		// CameraCollisions off.
		camera.AddComponent<cameraMana>().enabled = false;
		var fountain = Fountain(null, "Mana Fountain", camera.transform);
		var zone = fountain.GetComponent<Collider>();
		Host.Frame();
		GameManager.mana = 50;
		Host.Trigger("Enter", zone, Body(player));
		Assert.True(fountain.objectsToActivate[0].emit && fountain.SFXMana.isPlaying);
		Assert.True(camera.GetComponent<cameraMana>().enabled);
		Assert.False(camera.GetComponent<CameraCollisions>().enabled);
		float yaw = camera.transform.eulerAngles.y;
		// The run is 1.01 s rather than 1 s so the second half-second tick falls inside it: 50 + 2
		// × 2.5 = 55, and the bar reads 55 / 100 = 0.55.
		Host.Run(1.01f);
		Assert.Equal(55f, GameManager.mana); // 2.5 every half second
		Assert.Equal(0.55f, GameObject.Find("Mana Bar").GetComponent<UIProgressBar>().Value, 3);
		Assert.Equal(350, (camera.transform.eulerAngles.y - yaw + 360) % 360, 0); // -10 degrees a second

		Host.Trigger("Exit", zone, Body(player));
		Assert.False(fountain.objectsToActivate[1].emit || fountain.SFXMana.isPlaying);
		Assert.True(fountain.SFXFull.isPlaying && camera.GetComponent<CameraCollisions>().enabled);
		Assert.False(camera.GetComponent<cameraMana>().enabled);
		// After the player leaves, another second must add nothing.
		Host.Run(1);
		Assert.Equal(55f, GameManager.mana);

		Host.Trigger("Enter", zone, Body(player));
		// Ten seconds from 55 runs well past the cap of 100. Once full, the fountain stops
		// emitting, and re-entering while full starts neither the emitters nor the sound.
		Host.Run(10);
		Assert.Equal(100f, GameManager.mana);
		Assert.False(fountain.objectsToActivate[0].emit);
		Host.Trigger("Exit", zone, Body(player));
		Host.Trigger("Enter", zone, Body(player));
		Assert.False(fountain.objectsToActivate[0].emit || fountain.SFXMana.isPlaying);
	}

	[Fact]
	public void ManaPickupHomesInGivesManaOnceAndItsGlowGoesAfterThreeSeconds()
	{
		var player = World.Level().transform;
		Host.Frame();
		GameManager.mana = 20;
		var gm = GameObject.Find("Game Manager").GetComponent<GameManager>();
		// The pickup starts 20 units away on x and 1.5 above the player.
		var start = player.position + new Vector3(20, 1.5f, 0);
		var pickup = PoolManager.Pools["Effects"].Spawn(gm.prefabMana, start, Quaternion.identity);
		pickup.GetComponent<ManaFollowPlayer>().setHowManyMana(15);
		Host.Run(4.9f);
		// For the first 4.9 s the pickup does not move. Within the next second it has homed to
		// between 2 and 19 units of the player, at the player's height plus 1.5.
		Assert.Equal(start, pickup.position);
		Host.Run(1);
		Assert.InRange((pickup.position - player.position).magnitude, 2, 19);
		Assert.Equal(player.position.y + 1.5f, pickup.position.y, 3);

		Host.Trigger("Enter", pickup.GetComponent<Collider>(), player.GetComponent<CharacterController>());
		var ally = World.Child(null, "Ally", typeof(BoxCollider));
		ally.layer = 21;
		// A collider on layer 21 entering after the player adds nothing more: 20 + 15 = 35, given
		// once.
		Host.Trigger("Enter", pickup.GetComponent<Collider>(), ally.GetComponent<BoxCollider>());
		Assert.Equal(35f, GameManager.mana);
		Assert.False(PoolManager.Pools["Effects"].IsSpawned(pickup));
		// The glow is created as a child of the player under its clone name.
		var glow = player.FindChild("Mana Glow(Clone)");
		Assert.True(glow.gameObject.active);
		Host.Run(1f);
		// The pool hands the same pickup out again and it is taken within the first glow's 3 s.
		Assert.Same(pickup, PoolManager.Pools["Effects"].Spawn(gm.prefabMana, player.position, Quaternion.identity));
		Host.Trigger("Enter", pickup.GetComponent<Collider>(), player.GetComponent<CharacterController>());
		// The second glow is a separate child with the same name, picked out by excluding the
		// first.
		var second = player.Cast<Transform>().Single(t => t.name == glow.name && t != glow);
		Host.Run(2.1f);
		// The first glow started at 0 s and is off at 3.1 s. The second started at 1 s and stays
		// on until its own 3 s are up, which the next run checks at 4.1 s.
		Assert.False(glow.gameObject.active);
		Assert.True(second.gameObject.active);
		Host.Run(1f);
		Assert.False(second.gameObject.active);
	}

	[Fact]
	public void BossFightStartedByTheDebugTriggerMovesTheFountainSoonerOnHarderDifficultiesUntilItEnds()
	{
		World.Level();
		// The difficulty is set before the first frame so the level and the boss fight start on
		// hardcore.
		GameManager.difficulty = GameManager.gameDifficulty.hardcore;
		Host.Frame();
		var root = World.Root("Dynamic Mana");
		var fountain = Fountain(root.transform, "ManaSource");
		fountain.transform.position = new Vector3(0, 0, 5);
		var spots = World.Child(root.transform, "ManaPosition").transform;
		// The spots lie at x = 0, 10 and 20. Spot 0 is the fountain's own starting place, and a
		// hop is expected to land on x = 10 or 20.
		for (int i = 0; i < 3; i++) World.Child(spots, "Spot " + i).transform.position = new Vector3(10 * i, 0, 5);
		var dynamic = root.AddComponent<DynamicMana>();
		dynamic.teleportEffect = World.Prefab("Teleport Effect");
		dynamic.teleportSFX = World.Clip();
		var otherFountain = World.Child(null, "Other Fountain");
		dynamic.destroyOtherMana = new[] { otherFountain };
		root.active = true;
		var boss = World.Root("Boss", typeof(Animation), typeof(Rigidbody), typeof(NavMeshAgent), typeof(EnemyAI));
		foreach (var clip in new[] { "attack", "gethit", "die" }) boss.GetComponent<Animation>().AddClip(new AnimationClip(), clip);
		var ai = boss.GetComponent<EnemyAI>();
		ai.enemyType = EnemyAI.Enemies.SkeletonWarrior;
		ai.healthTransform = World.Child<UIProgressBar>(boss.transform, "Boss Health").transform;
		ai.dynamicMana = new[] { dynamic };
		boss.active = true;
		var debugTrigger = World.Child(null, "Debug Boss Trigger", typeof(BoxCollider), typeof(debugScript1));
		debugTrigger.GetComponent<debugScript1>().enemyObject = ai;
		Host.Frame();

		Host.Trigger("Enter", debugTrigger.GetComponent<Collider>(), GameManager.playerTransform.GetComponent<CharacterController>());
		Host.Frame();
		// Once the player enters, the debug trigger is destroyed, so the Unity object compares
		// false.
		Assert.False(debugTrigger);
		Assert.Equal(14, boss.layer);
		// Just before 10 s the fountain in destroyOtherMana is already gone, but this fountain has
		// not moved. By 10.1 s it has hopped, playing its full sound and spawning the teleport
		// effect.
		Host.Run(9.9f);
		Assert.False(otherFountain);
		Assert.Equal(new Vector3(0, 0, 5), fountain.transform.position);
		Host.Run(0.2f);
		var moved = fountain.transform.position;
		Assert.True(moved == new Vector3(10, 0, 5) || moved == new Vector3(20, 0, 5));
		Assert.True(fountain.SFXFull.isPlaying);
		Assert.NotNull(GameObject.Find("Teleport Effect(Clone)"));
		Host.Run(10);
		Assert.NotEqual(moved, fountain.transform.position);
		// stopRandomize ends the hopping: over the next 20 s the position stays fixed.
		dynamic.stopRandomize();
		moved = fountain.transform.position;
		Host.Run(20);
		Assert.Equal(moved, fountain.transform.position);
	}

	[Fact]
	public void CullingShowsTheFountainOnlyWhileThePlayerIsInside()
	{
		var shown = World.Many(2, i => World.Child<MeshRenderer>(null, "Fountain Mesh " + i));
		var zone = World.Root("Culling Zone", typeof(BoxCollider), typeof(ManaCulling));
		// The null entry in objectToHide is passed over while the two meshes are shown and hidden.
		zone.GetComponent<ManaCulling>().objectToHide = new[] { shown[0].gameObject, null, shown[1].gameObject };
		zone.active = true;
		var player = World.Child(null, "Player", typeof(CharacterController));
		player.layer = 10;
		var enemy = World.Child(null, "Goblin", typeof(BoxCollider));
		enemy.layer = 14;
		Host.Frame();
		// The meshes are hidden after the zone's first frame.
		Assert.False(shown[0].enabled || shown[1].enabled);
		Host.Trigger("Enter", zone.GetComponent<Collider>(), enemy.GetComponent<Collider>());
		Assert.False(shown[0].enabled);
		Host.Trigger("Enter", zone.GetComponent<Collider>(), player.GetComponent<Collider>());
		Assert.True(shown[0].enabled && shown[1].enabled);
		// Only the player's enter and exit switch the meshes; the goblin's enter and exit change
		// nothing.
		Host.Trigger("Exit", zone.GetComponent<Collider>(), enemy.GetComponent<Collider>());
		Assert.True(shown[1].enabled);
		Host.Trigger("Exit", zone.GetComponent<Collider>(), player.GetComponent<Collider>());
		Assert.False(shown[0].enabled || shown[1].enabled);
	}
}
