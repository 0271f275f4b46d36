// Stand-in for Unity's Debug: Log writes to standard output.
namespace UnityEngine {
	public static class Debug {
		public static void Log(object message) => System.Console.WriteLine(message == null ? "Null" : message.ToString());
	}
}
