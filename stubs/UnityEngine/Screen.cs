// Stand-in for Unity's Screen: the device stand-in's screen size (1280x768 unless the host sets it) and sleep setting.
namespace UnityEngine {
	public static class Screen {
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 768;
		public static int sleepTimeout { get; set; }

		// Host side (Host.SetScreen).
		internal static void SetSize(int w, int h) { width = w; height = h; }
	}
}
