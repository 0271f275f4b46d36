/*
 * Checks the level 4 ambush trigger. A collider that is not the player's leaves the music and the
 * disabled skeleton alone. The player's CharacterController starts track 4 on the music manager
 * and enables every transform listed in objectsToActivate.
 */
using UnityEngine;
using Xunit;

public class GameClassesTests : HostTest
{
	/// <summary>
	/// Looks the controller up by object name on each call, so it always reads the music manager of
	/// the level currently loaded.
	/// </summary>
	static MusicController Music() => GameObject.Find("Music Manager").GetComponent<MusicController>();

	[Fact]
	public void Event1PlaysTheAmbushTrackAndWakesItsEnemiesOnlyForThePlayer()
	{
		SkeletonAI enemy = null;
		GameObject ambush = null;
		World.Level(4, () => {
			enemy = new GameObject("Skeleton").AddComponent<SkeletonAI>();
			enemy.enabled = false;
			ambush = World.Root("Ambush Trigger", typeof(BoxCollider), typeof(event1));
			ambush.GetComponent<event1>().objectsToActivate = new[] { enemy.transform };
			ambush.active = true;
		});
		Host.Frame();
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
