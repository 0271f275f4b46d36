// Stand-in for Unity's AudioClip, AudioSource and AudioListener: nothing is heard; a source is playing until its clip's length has passed.
namespace UnityEngine {
	public class AudioClip : Object {
		// Seconds; the host may set it.
		public float length { get; set; } = 1f;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;

		bool playing;
		float clipEnd, shotEnd; // Time.time when the clip and the last one-shot end

		public bool isPlaying { get { return playing && (loop || Time.time < clipEnd) || Time.time < shotEnd; } }

		public void Play() {
			playing = clip != null;
			if (playing) clipEnd = Time.time + clip.length;
		}

		public void Stop() {
			playing = false;
			shotEnd = 0;
		}

		public void PlayOneShot(AudioClip clip) {
			if (clip != null && Time.time + clip.length > shotEnd) shotEnd = Time.time + clip.length;
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {}
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) {}
	}

	public class AudioListener : Behaviour {}
}
