// Stand-in for Unity's Application: level loading, paths, platform facts, Quit and OpenURL as the host sets or records them.
namespace UnityEngine {
	public static class Application {
		public static string persistentDataPath { get; internal set; }
		public static SystemLanguage systemLanguage => Host.language;
		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isEditor => false;
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; }
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";

		// Both load at the end of the frame.
		public static void LoadLevel(int index) => Engine.RequestLoad(index, Engine.LevelName(index), null);
		public static AsyncOperation LoadLevelAsync(string levelName) {
			var op = new AsyncOperation();
			Engine.RequestLoad(Engine.LevelIndex(levelName), levelName, op);
			return op;
		}
		public static void Quit() {
			if (Host.quitRequested) return;
			Host.quitRequested = true;
			foreach (var go in Engine.objects.ToArray()) Engine.Send(go, "OnApplicationQuit", null);
		}
		public static void OpenURL(string url) {
			Host.openedUrl = url;
			Debug.Log("OpenURL " + url);
		}
	}
}
