// Stand-in for Unity's Animation, AnimationState and AnimationClip: nothing moves; a state plays until stopped or, if Once, its length has run.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class AnimationClip : Object {
		// Seconds; the host may set it.
		public float length { get; set; } = 1f;
	}

	public class AnimationState {
		internal Animation animation;
		float from, start, rate = 1f; // time = from + (Time.time - start) * rate while playing
		bool playing;

		public string name;
		public AnimationClip clip { get; private set; }
		public float weight = 1f;
		public WrapMode wrapMode;
		public int layer;

		internal AnimationState(Animation animation, AnimationClip clip, string name) {
			this.animation = animation;
			this.clip = clip;
			this.name = name;
		}

		public float length { get { return clip.length; } }

		public bool enabled {
			get { Expire(); return playing; }
			set { from = time; start = Time.time; playing = value; }
		}

		public float time {
			get { Expire(); return playing ? from + (Time.time - start) * rate : from; }
			set { from = value; start = Time.time; }
		}

		public float speed {
			get { return rate; }
			set { from = time; start = Time.time; rate = value; }
		}

		// A Once or Default state stops, rewound, when it has run past its end.
		void Expire() {
			WrapMode mode = wrapMode == WrapMode.Default ? animation.wrapMode : wrapMode;
			if (!playing || mode != WrapMode.Default && mode != WrapMode.Once) return;
			float t = from + (Time.time - start) * rate;
			if (rate > 0 && t >= length || rate < 0 && t <= 0) {
				playing = false;
				from = 0;
			}
		}
	}

	// Fades are instant; playing a state stops (and rewinds) the others on its layer. With playAutomatically the
	// default clip starts in the first frame unless a script played something first.
	public class Animation : Behaviour, IEnumerable {
		public AnimationClip clip;
		public bool playAutomatically = true;
		readonly List<AnimationState> states = new List<AnimationState>();
		WrapMode mode;
		bool autoPlayed;

		// Also sets every state's wrap mode.
		public WrapMode wrapMode {
			get { return mode; }
			set { mode = value; foreach (AnimationState s in states) s.wrapMode = value; }
		}

		public AnimationState this[string name] { get { return states.Find(s => s.name == name); } }

		// Host side: a clip under a state name, as the scene's Animation holds it.
		public void AddClip(AnimationClip clip, string newName) {
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState(this, clip, newName) { wrapMode = mode });
		}

		public bool Play() {
			AnimationState state = clip == null ? null : states.Find(s => s.clip == clip);
			return state != null && Play(state.name);
		}

		// Keeps the state's time, so a stopped state starts where its time was set.
		public bool Play(string name) {
			AnimationState state = this[name];
			if (state == null) return false;
			foreach (AnimationState s in states)
				if (s != state && s.layer == state.layer) Stop(s);
			if (!state.enabled) state.enabled = true;
			return true;
		}

		public void CrossFade(string name) { Play(name); }

		public bool IsPlaying(string name) {
			AnimationState state = this[name];
			return state != null && state.enabled;
		}

		public void Stop() { states.ForEach(Stop); }

		// Stopping rewinds.
		static void Stop(AnimationState s) {
			s.enabled = false;
			s.time = 0;
		}

		public void Sample() {}

		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

		internal override void EngineUpdate() {
			if (autoPlayed) return;
			autoPlayed = true;
			if (playAutomatically && !states.Exists(s => s.enabled)) Play();
		}
	}
}
