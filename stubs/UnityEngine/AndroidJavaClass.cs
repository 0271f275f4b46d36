// Stand-in for Unity's AndroidJavaObject and AndroidJavaClass: the device stand-in; external storage is "mounted", other calls give default values.
namespace UnityEngine {
	public class AndroidJavaObject {
		readonly string className;

		public AndroidJavaObject(string className) { this.className = className; }

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) {
			if (className == "android.os.Environment" && methodName == "getExternalStorageState") return (ReturnType)(object)"mounted";
			return default(ReturnType);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) : base(className) {}
	}
}
