// Stand-in for Unity's Mathf: the few float helpers the scripts call.
using System;

namespace UnityEngine {
	public static class Mathf {
		public const float Infinity = float.PositiveInfinity;

		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		// Halves go to the even neighbour, as in Unity.
		public static float Round(float f) { return (float)Math.Round(f); }
	}
}
