using UnityEngine;
using Xunit;

public class GameClassesTests : HostTest
{
	static MusicController Music() => GameObject.Find("Music Manager").GetComponent<MusicController>();

	[Fact]
	public void EnemyHitThenSpearTrapKillThePlayerThroughMyHealthAndGameOver()
	{
		BoxCollider trap = null;
		var player = World.Level(4, () => {
			trap = new GameObject("Spear Trap").AddComponent<BoxCollider>();
			trap.isTrigger = true;
			trap.gameObject.AddComponent<SpearTrap>().SFXTrap = World.Clip();
		});
		Host.Frame();
		var bar = GameObject.FindGameObjectWithTag("GUIHealthBar").GetComponent<UIProgressBar>();
		var log = World.Capture(() => {
			player.getEnemyHit(20, player.transform.position, Quaternion.identity);
			Assert.Equal(100 - (20 - 5 * 0.65f / 6f), GameManager.health, 3);
			Assert.Equal(GameManager.health / 100f, bar.Value, 3);
			Assert.True(player.animation.IsPlaying("takingHit"));
			Assert.False(player.imDead);

			Host.Trigger("Enter", trap, player.GetComponent<CharacterController>());
			Host.Frame(5);
		});
		Assert.DoesNotContain("Exception", log);
		Assert.True(player.imDead);
		Assert.False(player.enabled);
		Assert.Equal(0f, GameManager.health);
		Assert.Equal(0f, bar.Value);
		Assert.True(player.animation.IsPlaying("die1") || player.animation.IsPlaying("die2"));
		Assert.Same(Music().tracks[3], Music().audio.clip);
		Assert.NotNull(GameObject.Find("Panel Death"));
		Assert.Equal(4, GameManager.continues);
		Assert.Equal("Continue  (4 remaining)", GameObject.Find("Continue button").GetComponent<UIButton>().Text);
		// Dead: further damage is ignored and the death path does not run twice.
		player.SendMessage("OnDamage", 10f);
		player.getEnemyHit(10, player.transform.position, Quaternion.identity);
		player.instantKill();
		Assert.Equal(0f, GameManager.health);
		Assert.Equal(4, GameManager.continues);
	}

	[Fact]
	public void Event1PlaysTheAmbushTrackAndWakesItsEnemiesOnlyForThePlayer()
	{
		World.Level();
		Host.Frame();
		var enemy = new GameObject("Skeleton").AddComponent<SkeletonAI>();
		enemy.enabled = false;
		var ambush = World.Root("Ambush Trigger", typeof(BoxCollider), typeof(event1));
		var evt = ambush.GetComponent<event1>();
		evt.MusicControllerObject = GameObject.Find("Music Manager").transform;
		evt.objectsToActivate = new[] { enemy.transform };
		ambush.active = true;
		var other = new GameObject("Rock").AddComponent<BoxCollider>();

		Host.Trigger("Enter", ambush.GetComponent<BoxCollider>(), other);
		Assert.Null(Music().audio.clip);
		Assert.False(enemy.enabled);

		Host.Trigger("Enter", ambush.GetComponent<BoxCollider>(), GameManager.playerTransform.GetComponent<CharacterController>());
		Assert.Same(Music().tracks[4], Music().audio.clip);
		Assert.True(Music().audio.isPlaying);
		Assert.True(enemy.enabled);
	}
}
