using UnityEngine;

/// <summary>
/// The game's music, on the "Music Manager" object: one looping AudioSource playing the track
/// picked by index. The callers' tracks: 3 player death, 4 ambush, 5 boss, 6 Dark Knight, 7 tower
/// after the intro, 8 Dark Mage, 9 other levels after the intro, 10 intro.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoBehaviour {

	public AudioClip[] tracks;

	// The level's own music, chosen as IntroScript does after the intro: towerTrack in the tower
	// (level 3), levelTrack elsewhere.
	public int towerTrack = 7;
	public int levelTrack = 9;

	private AudioSource musicSource;
	private int currentTrack = -1;
	// The track the current one replaced.
	private int replacedTrack = -1;

	void Awake() {
		musicSource = audio;
		musicSource.loop = true;
	}

	public void playMusic(int track) {
		replacedTrack = currentTrack;
		currentTrack = track;
		musicSource.Stop();
		musicSource.clip = tracks[track];
		musicSource.Play();
	}

	public void playBackgroundMusic() {
		if (WhenLevelLoads.levelLoaded == 3) {
			playMusic(towerTrack);
		} else {
			playMusic(levelTrack);
		}
	}

	/// <summary>
	/// Called by PlayerMain.Reset on reviving in a boss fight. Each boss plays its own theme (5, 6
	/// or 8), which the death music then replaced, so that replaced track plays again.
	/// </summary>
	public void playBossMusic() {
		playMusic(replacedTrack);
	}

	public void stopMusic() {
		musicSource.Stop();
	}
}
