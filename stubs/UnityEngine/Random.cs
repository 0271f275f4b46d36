// Stand-in for Unity's Random: one System.Random behind Range.
namespace UnityEngine {
	public static class Random {
		static readonly System.Random rng = new System.Random();

		// Both ends included.
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }

		// The maximum is excluded; min when max <= min.
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}
}
