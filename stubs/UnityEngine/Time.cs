// Stand-in for Unity's Time: a fixed 0.02 s frame scaled by timeScale; time starts at 0.
namespace UnityEngine {
	public static class Time {
		internal const float fixedStep = 0.02f;
		public static float time => (float)Engine.time;
		public static float deltaTime => fixedStep * timeScale;
		public static float timeScale { get; set; } = 1f;
	}
}
