// Stand-in for the device and the player loop: the host's side of the engine, used by start/ and the tests.
// Reset(path) makes a fresh world; build objects with new GameObject(name) and AddComponent, then run Frame()/Run(s).
// AddComponent on an active object runs Awake and OnEnable at once: to set inspector fields first, as a scene does,
// build the object inactive (go.active = false), set the fields, then activate it; or build it in a level's action
// (RegisterLevel), where Awake/OnEnable run once the whole level is built, before OnLevelWasLoaded.
// RegisterBundle makes its GameObjects prefabs: out of the scene (not found, no frames, kept across loads) and active,
// so that an instantiated copy is active and gets Awake. Trigger/Collide/ControllerHit are the physics' contacts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
	public static class Host {
		internal static readonly Dictionary<string, Object[]> bundles = new Dictionary<string, Object[]>();
		public static SystemLanguage language = SystemLanguage.English;
		public static bool quitRequested;
		public static string openedUrl;

		public static void Reset(string persistentDataPath) {
			Engine.Reset();
			bundles.Clear();
			Input.Clear();
			Screen.SetSize(1280, 768);
			Time.timeScale = 1f;
			Application.loadedLevel = 0;
			Application.loadedLevelName = "";
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Application.persistentDataPath = persistentDataPath;
			if (persistentDataPath != null) Directory.CreateDirectory(persistentDataPath);
			language = SystemLanguage.English;
			quitRequested = false;
			openedUrl = null;
		}

		public static void Frame(int count = 1) { for (int i = 0; i < count; i++) Engine.Frame(); }
		// Frames until Time.time grew by seconds; while timeScale is 0 a frame counts 0.02 s.
		public static void Run(float seconds) {
			for (double left = seconds; left > 1e-4;) {
				double t = Engine.time;
				Engine.Frame();
				left -= Engine.time > t ? Engine.time - t : Time.fixedStep;
			}
		}

		public static void RegisterLevel(int index, string name, Action build) => Engine.levels[index] = new KeyValuePair<string, Action>(name, build);
		public static void RegisterBundle(string fileName, Object mainAsset, params Object[] all) {
			bundles[fileName] = new[] { mainAsset }.Concat(all).ToArray();
			foreach (var o in bundles[fileName]) {
				var go = o as GameObject ?? (o as Component)?.gameObject;
				if (go == null) continue;
				go.asset = go.keep = go.activeSelf = true;
				Engine.Refresh(go);
			}
		}

		public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);
		public static void SetKey(string name, bool down) => Input.SetKey(name, down);
		public static void SetButton(string axis, bool down) => Input.SetButton(axis, down);
		public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);
		public static void SetScreen(int width, int height) => Screen.SetSize(width, height);

		// "Enter", "Stay" or "Exit": OnTrigger<phase>(b) to a's object, OnTrigger<phase>(a) to b's.
		public static void Trigger(string phase, Collider a, Collider b) {
			Engine.Send(a.gameObject, "OnTrigger" + phase, b);
			Engine.Send(b.gameObject, "OnTrigger" + phase, a);
		}
		// OnCollision<phase>(Collision) both ways; the one contact lies on the other collider's bounds.
		public static void Collide(string phase, Collider a, Collider b) {
			Engine.Send(a.gameObject, "OnCollision" + phase, Contact(a, b));
			Engine.Send(b.gameObject, "OnCollision" + phase, Contact(b, a));
		}
		static Collision Contact(Collider self, Collider other) {
			var p = other.ClosestPointOnBounds(self.transform.position);
			return new Collision { collider = other, contacts = new[] { new ContactPoint { point = p, normal = (self.transform.position - p).normalized } } };
		}
		public static void ControllerHit(CharacterController c, Collider hit) =>
			Engine.Send(c.gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = hit });
	}
}
