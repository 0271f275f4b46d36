// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: there is no Java here, so every call throws, as off a device.
namespace UnityEngine {
	public class AndroidJavaObject {
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
			throw new System.Exception("JNI: no Java VM to call " + methodName + " (not an Android device)");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) {}
	}
}
