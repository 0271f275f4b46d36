/*
 * Checks each trap script by building it as the scene holds it and then sending it collision,
 * trigger or damage messages through the test host. The damage traps, blades, switches and
 * projectiles are asserted on health, the player's death flag, animation time, emitters, lights
 * and sounds. Private fields are set through World.Set before activation, and World.Set returns
 * the object it set, so the calls nest. Blade and Running are internal so other tests can reuse
 * the Bun Bun blade. A switch's _follow traps run while it is on, and its _reverse traps run while
 * it is off.
 */
using System;
using UnityEngine;
using Xunit;

// Traps and their switches: the damage traps, the Bun Bun trap parts, the trap door, the lever and the pressure switch.
public class TrapTests : HostTest
{
	/// <summary>
	/// This is the player's CharacterController, the collider the traps must react to.
	/// </summary>
	static CharacterController Body() => GameManager.playerTransform.GetComponent<CharacterController>();
	/// <summary>
	/// A frame is stepped after the level is built, so the player's scripts are awake before any
	/// trap message arrives.
	/// </summary>
	static PlayerMain Level() { var p = World.Level(); Host.Frame(); return p; }
	// A trap as the scene holds it: a trigger box with its script, the fields set before Awake.
	static T Trap<T>(string name, Action<T> set = null) where T : Component
	{
		// The box is made a trigger before activation, so trigger traps get their Enter, Stay and
		// Exit messages.
		var go = World.Root(name, typeof(BoxCollider), typeof(T));
		go.GetComponent<BoxCollider>().isTrigger = true;
		set?.Invoke(go.GetComponent<T>());
		go.active = true;
		return go.GetComponent<T>();
	}
	/// <summary>
	/// Other colliders are not triggers. The tests use layer 14 for "Skeleton", 10 for "Player" and
	/// 0 for walls.
	/// </summary>
	static BoxCollider Other(string name, int layer, Vector3 at = default)
	{
		var c = new GameObject(name).AddComponent<BoxCollider>();
		c.gameObject.layer = layer;
		c.transform.position = at;
		return c;
	}

	[Fact]
	public void CollisionAndContactTrapsSendOnDamageToWhatTouchesThem()
	{
		var player = Level();
		// Full health is 100, as the exact checks below assume, so a collision costs the player 2
		// to 5 points.
		Host.Collide("Enter", Trap<CollisionTrap>("Rolling Rock").collider, Body());
		Assert.InRange(GameManager.health, 95f, 98f);
		float before = GameManager.health;
		// A ContactTrap hurts on Stay, so each physics step inside it costs 2 to 5 more.
		Host.Trigger("Stay", Trap<ContactTrap>("Spikes").collider, Body());
		Assert.InRange(before - GameManager.health, 2f, 5f);
		Assert.True(player.animation.IsPlaying("takingHit"));
	}

	[Fact]
	public void SpearTrapAndTrapCrusherKillThePlayerAtOnce()
	{
		var player = Level();
		var spear = Trap<SpearTrap>("Spear Trap", s => s.SFXTrap = World.Clip()).collider;
		var crusher = Trap<TrapCrusher>("Crusher").collider;
		Host.Frame();
		// The skeleton must neither die nor hurt the player on either trap.
		var skeleton = Other("Skeleton", 14);
		Host.Trigger("Enter", spear, skeleton);
		Host.Trigger("Enter", crusher, skeleton);
		Assert.False(player.imDead);
		Host.Trigger("Enter", crusher, Body());
		Assert.True(player.imDead);
		Assert.Equal(0f, GameManager.health);
		// Reset brings the player back, so the spear is checked on a living player.
		player.Reset();
		Host.Trigger("Enter", spear, Body());
		Assert.True(player.imDead);
	}

	[Fact]
	public void TrapAxeHitsThePlayerFor40()
	{
		var player = Level();
		var axe = Trap<TrapAxe>("Axe").collider;
		Host.Frame();
		// Here the axe is the entering collider and the skeleton is the trigger. The health check
		// below requires that this costs the player nothing.
		Host.Trigger("Enter", Other("Skeleton", 14), axe);
		Host.Trigger("Enter", axe, Body());
		// The hit is 40 less the player's defense times 0.65/6. A defense of 6 would give 40 -
		// 0.65 = 39.35, leaving 60.65.
		Assert.Equal(100f - (40f - GameManager.playerDefense * 0.65f / 6f), GameManager.health, 3);
		Assert.True(player.animation.IsPlaying("takingHit"));
	}

	[Fact]
	public void RotatingAxesExplodeOnEnemiesAndWallsButPassThePlayer()
	{
		var root = World.Root("Rotating Axes", typeof(Rigidbody));
		var axe = World.Child(root.transform, "Axe", typeof(BoxCollider), typeof(RotatingAxeCollisions)).GetComponent<RotatingAxeCollisions>();
		axe.parentTransform = root.transform;
		axe.prefabExplosion = World.Prefab("Axe Explosion");
		axe.SFXHit = World.Clip();
		// Registering the root as a bundle lets the "Spells" pool spawn copies of it.
		Host.RegisterBundle("Rotating Axes", root);
		var pool = PoolManager.Pools["Spells"];
		var spell = pool.Spawn(root.transform, new Vector3(0, 1, 0), Quaternion.identity);
		var blade = spell.GetComponentInChildren<BoxCollider>();
		Host.Frame();
		// A hit on a "Player" collider must leave the spell spawned.
		Host.Collide("Enter", blade, Other("Player", 10));
		Assert.True(pool.IsSpawned(spell));
		Host.Trigger("Enter", blade, Other("Skeleton", 14, new Vector3(3, 1, 0)));
		Assert.False(pool.IsSpawned(spell));
		// With the spell at x 0 and the skeleton at x 3, the explosion is expected at x 2.5.
		Assert.Equal(new Vector3(2.5f, 1, 0), GameObject.Find("Axe Explosion(Clone)").transform.position);
		spell = pool.Spawn(root.transform, new Vector3(0, 1, 0), Quaternion.identity);
		// A wall on layer 0 despawns the spell just as an enemy does.
		Host.Collide("Enter", blade, Other("Wall", 0));
		Assert.False(pool.IsSpawned(spell));
	}

	[Fact]
	public void MagmaSplashesWhileThePlayerStandsInIt()
	{
		Level();
		var magma = Trap<MagmaSplash>("Magma", m => {
			m.splashEffect = World.Prefab("Magma Splash");
			m.SFX = World.Clip();
			// The splash point is a child of the magma, and splashes are expected to spawn exactly
			// there.
			World.Child(m.transform, "Splash Point").transform.position = new Vector3(3, 0, 3);
		}).collider;
		Host.Trigger("Enter", magma, Body());
		// While the player stands inside, a splash has appeared within 6.1 s.
		Host.Run(6.1f);
		Assert.Equal(new Vector3(3, 0, 3), GameObject.Find("Magma Splash(Clone)").transform.position);
		Host.Trigger("Exit", magma, Body());
		// After the player leaves, no splash clone remains 12 s later.
		Host.Run(12f);
		Assert.Null(GameObject.Find("Magma Splash(Clone)"));
	}

	[Fact]
	public void FlamethrowerAndSawRunOnlyWhileThePlayerIsInside()
	{
		Level();
		var fire = World.Many(2, i => new GameObject("Flame " + i).AddComponent<ParticleEmitter>());
		foreach (var e in fire) e.emit = false;
		var flames = Trap<activateFlamethrower>("Flamethrower Trigger", f => f.fireEmitter = fire).collider;
		var saw = World.Root("Saw", typeof(AudioSource), typeof(Animation));
		saw.GetComponent<AudioSource>().clip = World.Clip();
		var anim = saw.animation;
		anim.AddClip(anim.clip = new AnimationClip { name = "spin" }, "spin");
		anim.playAutomatically = false;
		var sawTrigger = World.Child(saw.transform, "Saw Trigger", typeof(BoxCollider), typeof(triggerActivateSaw)).GetComponent<BoxCollider>();
		saw.active = true;
		Host.Frame();
		var skeleton = Other("Skeleton", 14);
		// Neither trap starts for a collider that is not the player.
		Host.Trigger("Enter", flames, skeleton);
		Host.Trigger("Enter", sawTrigger, skeleton);
		Assert.False(fire[0].emit || anim.IsPlaying("spin"));

		Host.Trigger("Enter", flames, Body());
		Host.Trigger("Enter", sawTrigger, Body());
		Assert.True(fire[0].emit && fire[1].emit);
		Assert.True(saw.GetComponent<AudioSource>().isPlaying && anim.IsPlaying("spin"));
		Host.Trigger("Exit", flames, Body());
		Host.Trigger("Exit", sawTrigger, Body());
		// Leaving stops every emitter, the saw's sound and its spin.
		Assert.False(fire[0].emit || fire[1].emit);
		Assert.False(saw.GetComponent<AudioSource>().isPlaying || anim.IsPlaying("spin"));
	}

	[Fact]
	public void ParticleTrapFadesItsFlameInAndOutAndTheSprayBurnsByDistance()
	{
		Level();
		var trap = World.Root("Flame Trap", typeof(BoxCollider), typeof(ParticleTrap));
		// The mask has only bit 10 set, so the trap reacts only to colliders on that layer.
		World.Set(trap.GetComponent<ParticleTrap>(), "_attackLayer", (LayerMask)(1 << 10));
		var flame = World.Child(trap.transform, "Flame", typeof(ParticleEmitter), typeof(Light), typeof(AudioSource), typeof(ParticleBlast), typeof(ParticleSpray));
		var emitter = flame.GetComponent<ParticleEmitter>();
		var light = flame.GetComponent<Light>();
		var sound = flame.GetComponent<AudioSource>();
		emitter.maxEnergy = 2;
		light.intensity = 3;
		sound.clip = World.Clip();
		sound.loop = true;
		var blast = flame.GetComponent<ParticleBlast>();
		World.Set(blast, "_activateTime", 0.5f);
		World.Set(blast, "_deactivateTime", 1f);
		World.Set(blast, "_emitters", new[] { emitter });
		World.Set(blast, "_lights", new[] { light });
		World.Set(flame.GetComponent<ParticleSpray>(), "_range", 4f);
		trap.active = true;
		Host.Frame();
		// Awake is expected to dim the flame, so both the energy and the light start at 0.
		Assert.Equal(0f, emitter.maxEnergy + light.intensity);
		Host.Trigger("Enter", trap.GetComponent<BoxCollider>(), Other("Skeleton", 14));
		Host.Run(1);
		Assert.False(sound.isPlaying);

		Host.Trigger("Enter", trap.GetComponent<BoxCollider>(), Body());
		// The fade-in takes 0.5 s toward intensity 3, so at 0.3 s the light should be near 3 ×
		// 0.3/0.5 = 1.8.
		Host.Run(0.3f);
		Assert.InRange(light.intensity, 1f, 2.5f);
		Host.Run(0.3f);
		Assert.Equal(2f, emitter.maxEnergy, 3);
		Assert.Equal(3f, light.intensity, 3);
		Assert.True(sound.isPlaying);
		Assert.Equal(0.96f, sound.volume, 3); // faded in from 0; no step at the fade's last frame
		GameManager.playerTransform.position = new Vector3(0, 0, 2);
		// The player stands 2 units from the flame, inside its 4-unit range, and the test expects
		// 3.5 damage.
		flame.SendMessage("OnParticleCollision", GameManager.playerTransform.gameObject);
		Assert.Equal(100f - 3.5f, GameManager.health, 3);
		// The flame fades out and its sound stops even though the player has not left.
		Host.Run(5.5f);
		Assert.Equal(0f, emitter.maxEnergy + light.intensity);
		Assert.False(sound.isPlaying);
		Host.Trigger("Exit", trap.GetComponent<BoxCollider>(), Body());
		Host.Run(10f);
		// After the player leaves, the flame stays dark.
		Assert.Equal(0f, light.intensity);
	}

	// A Bun Bun blade (ActivateTrap): a looping 2 s "swing" clip and a looping sound; unless triggered, it waits for OnActivate.
	internal static GameObject Blade(string name, bool triggered = false)
	{
		// The blade has a looping 2 s "swing" clip and a looping sound.
		var trap = World.Root(name, typeof(Animation), typeof(AudioSource), typeof(BoxCollider), typeof(ActivateTrap));
		var run = new AnimationClip { name = "swing", length = 2 };
		trap.animation.AddClip(run, "swing");
		trap.animation.wrapMode = WrapMode.Loop;
		trap.animation.playAutomatically = false;
		trap.GetComponent<AudioSource>().clip = World.Clip();
		trap.GetComponent<AudioSource>().loop = true;
		World.Set(trap.GetComponent<ActivateTrap>(), "_animation", new ActivateTrap.AnimationSettings { source = trap.animation, run = run });
		World.Set(trap.GetComponent<ActivateTrap>(), "_triggered", triggered);
		// The trap reacts to a change of state within 0.1 s.
		World.Set(trap.GetComponent<ActivateTrap>(), "_period", 0.1f);
		trap.active = true;
		return trap;
	}
	// Whether the blade's swing goes on over the next 0.3 s.
	internal static bool Running(GameObject blade)
	{
		// This compares the swing's clip time before and after 0.3 s. A paused clip keeps its
		// time, so the result is false.
		float at = blade.animation["swing"].time;
		Host.Run(0.3f);
		return blade.animation["swing"].time != at;
	}
	// A LeverSwitch or PressureSwitch as the scene holds it: a trigger box and a "Handle" child with the Animation
	// ("Switch on", "Switch off") and AudioSource; inactive, to be activated once the rest is set.
	static GameObject Switch(string name, Type script, GameObject[] follow, GameObject[] reverse)
	{
		// The switch's nested AnimationConfig and AudioConfig types are created by reflection and
		// filled with a clip and a sound for "on" and for "off".
		var go = World.Root(name, typeof(BoxCollider), script);
		go.GetComponent<BoxCollider>().isTrigger = true;
		var handle = World.Child(go.transform, "Handle", typeof(Animation), typeof(AudioSource));
		var anim = World.Set(Activator.CreateInstance(script.GetNestedType("AnimationConfig")), "source", handle.animation);
		var audio = World.Set(Activator.CreateInstance(script.GetNestedType("AudioConfig")), "source", handle.GetComponent<AudioSource>());
		foreach (var state in new[] { "on", "off" }) {
			var clip = new AnimationClip { name = "Switch " + state };
			handle.animation.AddClip(clip, clip.name);
			World.Set(anim, state, clip);
			World.Set(audio, state, World.Clip());
		}
		var s = go.GetComponent(script);
		// follow and reverse are the traps to switch.
		World.Set(World.Set(World.Set(World.Set(s, "_animation", anim), "_audio", audio), "_follow", follow), "_reverse", reverse);
		return go;
	}

	[Fact]
	public void ActivateTrapRunsOnActivateAndFreezesOnDeactivateOrWhenBlocked()
	{
		var trap = Blade("Blade Trap");
		var anim = trap.animation;
		var sound = trap.GetComponent<AudioSource>();
		Host.Run(1);
		// A blade that is not triggered stays at time 0 and silent until OnActivate.
		Assert.Equal(0f, anim["swing"].time);
		Assert.False(sound.isPlaying);

		trap.BroadcastMessage("OnActivate");
		Host.Run(1);
		// After 1 s of running, the clip time has moved by about 1 s.
		Assert.InRange(anim["swing"].time, 0.9f, 1.1f);
		Assert.True(sound.isPlaying);
		trap.BroadcastMessage("OnDeactivate");
		float at = anim["swing"].time;
		Host.Run(1);
		Assert.Equal(at, anim["swing"].time);
		Assert.False(sound.isPlaying);

		trap.BroadcastMessage("OnActivate");
		Host.Run(0.5f);
		var rock = Other("Rock", 0);
		// A collision with the rock pauses the swing, and the Exit lets it go on from the same
		// time.
		Host.Collide("Enter", trap.GetComponent<BoxCollider>(), rock);
		at = anim["swing"].time;
		Host.Run(1);
		Assert.Equal(at, anim["swing"].time);
		Host.Collide("Exit", trap.GetComponent<BoxCollider>(), rock);
		Host.Run(0.3f);
		Assert.InRange(anim["swing"].time, at + 0.2f, at + 0.4f);

		// A delayed start is dropped by a deactivation, and by a bump: no second run pauses the clip at 0.8.
		var slow = Blade("Slow Blade");
		// This blade waits 1.5 s before its run and lists a pause time of 0.5 s.
		World.Set(World.Set(World.Set(slow.GetComponent<ActivateTrap>(), "_delay", 1.5f), "_period", 0.5f), "_pauseTimes", new[] { 0.5f });
		Host.Frame();
		slow.BroadcastMessage("OnActivate");
		// Deactivating 1 s in, before the delay is over, means the blade never starts: its time
		// stays 0.
		Host.Run(1);
		slow.BroadcastMessage("OnDeactivate");
		Host.Run(1);
		Assert.Equal(0f, slow.animation["swing"].time);
		slow.BroadcastMessage("OnActivate");
		Host.Run(0.2f);
		Host.Collide("Enter", slow.GetComponent<BoxCollider>(), rock);
		Host.Collide("Exit", slow.GetComponent<BoxCollider>(), rock);
		Host.Run(1.8f);
		// This activation is bumped at 0.2 s, and 2 s after it the clip time must lie between 1.2
		// and 1.4.
		Assert.InRange(slow.animation["swing"].time, 1.2f, 1.4f);
	}

	[Fact]
	public void ParticleBlastBurnsForItsSetTargetAndFadesOnceItsTargetsAreGone()
	{
		var torch = World.Root("Torch", typeof(BoxCollider), typeof(Light), typeof(ParticleBlast));
		var light = torch.GetComponent<Light>();
		light.intensity = 2;
		var brazier = new GameObject("Brazier");
		var blast = torch.GetComponent<ParticleBlast>();
		World.Set(World.Set(blast, "_activateTime", 0.5f), "_deactivateTime", 0.5f);
		World.Set(World.Set(blast, "_lights", new[] { light }), "_target", brazier);
		// Only colliders on layer 14 count as targets.
		World.Set(blast, "_attackLayer", (LayerMask)(1 << 14));
		torch.active = true;
		// While its set target exists, the light holds full intensity 2.
		Host.Run(1);
		Assert.Equal(2f, light.intensity, 3);
		// Once the brazier is destroyed, the light fades out within a second.
		UnityEngine.Object.Destroy(brazier);
		Host.Run(1);
		Assert.Equal(0f, light.intensity);
		var skeleton = Other("Skeleton", 14);
		Host.Trigger("Enter", torch.GetComponent<BoxCollider>(), skeleton);
		Host.Run(1);
		// The skeleton is its last target, so destroying it dims the light again.
		UnityEngine.Object.Destroy(skeleton.gameObject);
		Host.Run(1);
		Assert.Equal(0f, light.intensity);
	}

	[Fact]
	public void ProjectileHurtsWhatItHitsAndExplodes()
	{
		Level();
		var arrow = World.Root("Arrow", typeof(Rigidbody), typeof(BoxCollider), typeof(Projectile));
		var p = arrow.GetComponent<Projectile>();
		p.initialVelocity = new Vector3(0, 0, 10);
		p.damage = 12;
		p.explosion = World.Prefab("Arrow Explosion").gameObject;
		arrow.active = true;
		Host.Frame();
		// The initial velocity is applied to the Rigidbody within the first frame.
		Assert.Equal(new Vector3(0, 0, 10), arrow.GetComponent<Rigidbody>().velocity);
		Host.Collide("Enter", arrow.GetComponent<BoxCollider>(), Body());
		Host.Frame();
		Assert.Equal(100f - 12f, GameManager.health, 3);
		// Unity's bool operator gives false for the destroyed arrow.
		Assert.False(arrow);
		Assert.NotNull(GameObject.Find("Arrow Explosion(Clone)"));

		// A rebounding bolt: one explosion head-on; a glancing hit bounces it and it goes off 0.3 s later.
		var boom = World.Prefab("Bolt Explosion").gameObject;
		// Explosions are counted by their clone name across every GameObject in the scene.
		int Blasts() => Array.FindAll(UnityEngine.Object.FindObjectsOfType(typeof(GameObject)), o => o.name == "Bolt Explosion(Clone)").Length;
		GameObject Bolt(Vector3 wall)
		{
			var b = World.Root("Bolt", typeof(Rigidbody), typeof(BoxCollider), typeof(Projectile));
			b.GetComponent<Projectile>().rebound = true;
			b.GetComponent<Projectile>().explosion = boom;
			b.active = true;
			Host.Frame();
			Host.Collide("Enter", b.GetComponent<BoxCollider>(), Other("Wall", 0, wall));
			Host.Frame();
			return b;
		}
		// A wall straight ahead, at z 2, destroys the bolt at once with a single explosion.
		Assert.False(Bolt(new Vector3(0, 0, 2)));
		Assert.Equal(1, Blasts());
		// A wall to the side, at x 2, is a glancing hit. The bolt survives it and goes off about
		// 0.3 s later.
		var glancing = Bolt(new Vector3(2, 0, 0));
		Assert.True(glancing);
		Host.Run(0.35f);
		Assert.False(glancing);
		Assert.Equal(2, Blasts());
	}

	[Fact]
	public void TrapDoorGivesWayAMomentAfterThePlayerStepsOnIt()
	{
		Level();
		var floor = new GameObject("Floor").AddComponent<BoxCollider>();
		var door = Trap<TrapDoor>("Trap Door", d => {
			d.colliderToDisable = floor;
			d.SFXTrap = World.Clip();
			d.gameObject.AddComponent<Animation>().AddClip(new AnimationClip(), "TrapBoneAction");
		});
		// The skeleton is ignored, so the time below counts from the player's step.
		Host.Trigger("Enter", door.collider, Other("Skeleton", 14));
		Host.Trigger("Enter", door.collider, Body());
		Host.Run(1.1f);
		Assert.True(door.animation.IsPlaying("TrapBoneAction"));
		// At 1.1 s the door animation plays, but the floor still holds. By 1.3 s the floor
		// collider is disabled.
		Assert.True(floor.enabled);
		Host.Run(0.2f);
		Assert.False(floor.enabled);
	}

	[Fact]
	public void LeverTogglesOnInteractOrAHitAndSwitchesItsLinkedTraps()
	{
		Level();
		var blade = Blade("Blade");
		var fan = Blade("Reverse Blade");
		var lever = Switch("Lever", typeof(LeverSwitch), new[] { blade }, new[] { fan });
		// The lever reacts only to colliders on layer 10.
		World.Set(lever.GetComponent<LeverSwitch>(), "_triggerLayer", (LayerMask)(1 << 10));
		lever.active = true;
		var handle = lever.transform.FindChild("Handle");
		Host.Frame();
		// The lever starts off: follow traps stand still and reverse traps run.
		Assert.True(handle.animation.IsPlaying("Switch off"));
		Assert.False(Running(blade));
		Assert.True(Running(fan));

		var box = lever.GetComponent<BoxCollider>();
		Host.SetButton("Interact", true);
		Host.Trigger("Stay", box, Body());
		Host.Frame();
		// Holding Interact while inside, then leaving before release, must not toggle the lever.
		Host.Trigger("Exit", box, Body());
		Host.SetButton("Interact", false);
		// A skeleton inside does not toggle it either.
		Host.Trigger("Stay", box, Other("Skeleton", 14));
		Assert.False(Running(blade));
		Host.Trigger("Stay", box, Body());
		Host.SetButton("Interact", true);
		Host.Frame();
		Host.SetButton("Interact", false);
		Host.Frame(); // released in a frame with no physics step
		Assert.True(handle.animation.IsPlaying("Switch on"));
		Assert.True(handle.GetComponent<AudioSource>().isPlaying);
		Assert.True(Running(blade));
		Assert.False(Running(fan));

		// Any damage flips the lever back off, with no Interact needed.
		lever.SendMessage("OnDamage", 3f);
		Assert.True(handle.animation.IsPlaying("Switch off"));
		Assert.False(Running(blade));
		Assert.True(Running(fan));
		Host.SetButton("Interact", true);
		Host.Frame();
		Host.SetButton("Interact", false);
		Host.Trigger("Stay", box, Body()); // two physics steps in the release's frame
		Host.Trigger("Stay", box, Body());
		Host.Frame();
		Assert.True(handle.animation.IsPlaying("Switch on"));
	}

	[Fact]
	public void PressureSwitchIsOnWhilePressedAndOffTenSecondsAfterRelease()
	{
		Level();
		var blade = Blade("Blade");
		var plate = Switch("Pressure Plate", typeof(PressureSwitch), new[] { blade }, new[] { new GameObject("Door Frame") });
		plate.active = true;
		var handle = plate.transform.FindChild("Handle");
		Assert.False(Running(blade));
		// The door frame has no script, so the reverse OnDeactivate finds no receiver. The test
		// expects that log.
		var log = World.Capture(() => Host.Trigger("Enter", plate.GetComponent<BoxCollider>(), Body()));
		Assert.Contains("OnDeactivate has no receiver", log);
		Assert.True(handle.animation.IsPlaying("Switch on"));
		Assert.True(Running(blade));
		Host.Trigger("Exit", plate.GetComponent<BoxCollider>(), Body());
		// Stepping on again at 9 s does not restart the 10 s. The plate turns off about 10.1 s
		// after the first release.
		Host.Run(9f);
		Host.Trigger("Enter", plate.GetComponent<BoxCollider>(), Body());
		Assert.True(Running(blade));
		Host.Run(0.8f);
		Assert.True(handle.animation.IsPlaying("Switch off"));
		Assert.False(Running(blade));

		// A plate with no Animation still switches its traps.
		var bare = World.Root("Bare Plate", typeof(BoxCollider), typeof(PressureSwitch));
		// Only _follow is set, with no handle, animation or audio.
		World.Set(bare.GetComponent<PressureSwitch>(), "_follow", new[] { blade });
		bare.active = true;
		Host.Trigger("Enter", bare.GetComponent<BoxCollider>(), Body());
		Assert.True(Running(blade));
		Host.Trigger("Exit", bare.GetComponent<BoxCollider>(), Body());
		// Ten seconds after the player steps off, the bare plate turns the blade off.
		Host.Run(10f);
		Assert.False(Running(blade));
	}
}
