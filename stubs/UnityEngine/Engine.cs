// Stand-in for Unity's engine loop (internal): live objects, life cycle, frames, messages by name, coroutines, Invoke, Destroy, Instantiate, level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace UnityEngine {
	static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>(); // the scene's GameObjects, in creation order
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		internal static readonly Dictionary<int, KeyValuePair<string, Action>> levels = new Dictionary<int, KeyValuePair<string, Action>>();
		// The build list as the code names its levels (src/loadLevel.cs getLevelString); registered levels take precedence.
		static readonly string[] buildNames = { null, "mainmenu", null, "dungeon", "GothicCastle", "Samples", "new dungeon", "UndergroundPassage", "MoltenChasm" };
		static int? loadIndex;
		static string loadName;
		static AsyncOperation loadOp;
		internal static double time;
		internal static int frame; // the frame running, or the last one
		internal static bool deferred; // while a level is built: Awake/OnEnable wait until it is complete
		const double Eps = 1e-4;
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		class Invocation { internal MonoBehaviour owner; internal string name; internal double due; internal float repeat; }

		internal static void Reset() {
			foreach (var go in objects) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
			objects.Clear(); coroutines.Clear(); invokes.Clear(); doomed.Clear(); levels.Clear();
			loadIndex = null; loadOp = null; deferred = false; time = 0; frame = 0;
		}

		// One frame: Start, Update, Invokes, coroutines, LateUpdate, engine components, camera renders, OnGUI, Destroy, level load.
		internal static void Frame() {
			frame++;
			var bs = objects.SelectMany(g => g.components.OfType<Behaviour>()).ToArray();
			foreach (var b in bs) if (b is MonoBehaviour m && m.isOn && !m.started && !m.destroyed) { m.started = true; Message(m, "Start"); }
			foreach (var b in bs) if (b is MonoBehaviour m && m.isOn && m.started && !m.destroyed) Message(m, "Update");
			RunInvokes();
			RunCoroutines();
			foreach (var b in bs) if (b is MonoBehaviour m && m.isOn && m.started && !m.destroyed) Message(m, "LateUpdate");
			foreach (var b in bs) if (b.isOn && !b.destroyed) b.EngineUpdate();
			foreach (var c in bs.OfType<Camera>()) if (c.isOn && !c.destroyed) // each enabled camera renders: its scripts hear it
				foreach (var phase in new[] { "OnPreRender", "OnPostRender" })
					foreach (var m in c.go.components.OfType<MonoBehaviour>().ToArray()) if (m.isOn && !m.destroyed) Message(m, phase);
			// OnGUI runs once a frame here, while Unity calls it several times a frame, once for
			// each GUI event such as layout and repaint.
			foreach (var b in bs) if (b is MonoBehaviour m && m.isOn && m.started && !m.destroyed) Message(m, "OnGUI");
			for (int i = 0; i < doomed.Count; i++)
				if (doomed[i].Value <= time + Eps) { var o = doomed[i].Key; doomed.RemoveAt(i--); DestroyNow(o); }
			if (loadIndex != null) Load();
			Input.EndFrame();
			time += Time.deltaTime;
		}

		// Life cycle: Awake once when first active, then OnEnable/OnDisable as enabled-and-active changes.
		internal static Component Create(Type type, GameObject go) {
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			// Serialized arrays and lists are never null, as in a loaded scene.
			for (var t = type; t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(All))
					if (Serialized(f) && (f.FieldType.IsArray || IsList(f.FieldType)) && f.GetValue(c) == null)
						f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
			return c;
		}
		static bool Serialized(FieldInfo f) => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly;
		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		internal static void Sync(Component c) {
			if (deferred || c.destroyed) return;
			bool active = c.go.activeInHierarchy;
			var m = c as MonoBehaviour;
			if (m != null && active && !m.awoken) { m.awoken = true; Message(m, "Awake"); }
			if (c is Behaviour b && !b.destroyed && b.isOn != (active && b.isEnabled)) {
				b.isOn = !b.isOn;
				if (m != null) Message(m, b.isOn ? "OnEnable" : "OnDisable");
			}
			if (m != null && !active) StopCoroutines(m, null);
		}
		internal static void Refresh(GameObject go) {
			if (deferred || go.destroyed) return;
			foreach (var c in go.components.ToArray()) Sync(c);
			foreach (var t in go.transform.children.ToArray()) Refresh(t.gameObject);
		}

		// Messages by name: public or not, declared on the class or a base class; a parameterless method takes any argument.
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static readonly object Missing = new object();
		internal static object Call(MonoBehaviour m, string name, object arg) {
			var type = m.GetType();
			if (!methods.TryGetValue(type, out var byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
			if (!byName.TryGetValue(name, out var mi)) {
				for (var t = type; mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
					mi = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.ContainsGenericParameters);
				byName[name] = mi;
			}
			if (mi == null) return Missing;
			var ps = mi.GetParameters();
			object[] args = null;
			if (ps.Length == 1) {
				var pt = ps[0].ParameterType;
				if (arg != null && !pt.IsInstanceOfType(arg)) { Debug.Log("Failed to call function " + name + " of class " + type + ": wrong argument type"); return null; }
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try { return mi.Invoke(m, args); }
			catch (TargetInvocationException e) { Debug.Log(e.InnerException); return null; }
		}
		internal static bool Message(MonoBehaviour m, string name, object arg = null) {
			var r = Call(m, name, arg);
			if (r is IEnumerator e) StartCoroutine(m, e, null);
			return r != Missing;
		}
		// Sends to every script of an active GameObject, enabled or not; true when one had the method.
		internal static bool Send(GameObject go, string name, object arg) {
			bool found = false;
			if (go.activeInHierarchy)
				foreach (var c in go.components.ToArray())
					if (c is MonoBehaviour m && !m.destroyed) found |= Message(m, name, arg);
			return found;
		}

		// Coroutines: a step runs to the next yield; a yielded value says when to go on.
		internal static Coroutine StartCoroutine(MonoBehaviour m, IEnumerator routine, string name) {
			if (!m.go.activeInHierarchy) { Debug.Log("Coroutine couldn't be started because the game object '" + m.name + "' is inactive!"); return null; }
			var co = new Coroutine { owner = m, routine = routine, name = name };
			coroutines.Add(co);
			Step(co);
			return co;
		}
		static void Step(Coroutine co) {
			co.frame = frame;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.Log(e); more = false; }
			if (!more) { // done: a coroutine waiting on it goes on at once
				co.done = true;
				foreach (var parent in coroutines.ToArray()) if (parent.wait == co && !parent.done && !parent.owner.destroyed) Step(parent);
				return;
			}
			co.wait = co.routine.Current;
			if (co.wait is WaitForSeconds w) co.until = time + w.seconds;
			else if (co.wait is IEnumerator nested) co.wait = StartCoroutine(co.owner, nested, null);
		}
		static bool Ready(Coroutine co) {
			switch (co.wait) {
				case WaitForSeconds _: return time >= co.until - Eps;
				case Coroutine c: return c.done;
				case AsyncOperation a: return a.isDone;
				case WWW w: return w.isDone;
				// A WaitForEndOfFrame resumes on the next frame here, while Unity resumes it at
				// the end of the same frame, after rendering.
				default: return true; // null, WaitForEndOfFrame: the next frame
			}
		}
		static void RunCoroutines() {
			foreach (var co in coroutines.ToArray())
				if (!co.done && co.frame < frame && !co.owner.destroyed && Ready(co)) Step(co);
			coroutines.RemoveAll(co => co.done || co.owner.destroyed);
		}
		internal static void StopCoroutines(MonoBehaviour m, string name) {
			foreach (var co in coroutines) if (ReferenceEquals(co.owner, m) && (name == null || co.name == name)) co.done = true;
		}

		// Invoke and InvokeRepeating (repeat < 0: once), in scaled time.
		internal static void Invoke(MonoBehaviour m, string name, float delay, float repeat) =>
			invokes.Add(new Invocation { owner = m, name = name, due = time + delay, repeat = repeat });
		internal static void CancelInvoke(MonoBehaviour m, string name) =>
			invokes.RemoveAll(i => ReferenceEquals(i.owner, m) && (name == null || i.name == name));
		static void RunInvokes() {
			invokes.RemoveAll(i => i.owner.destroyed);
			foreach (var i in invokes.ToArray()) {
				if (!invokes.Contains(i) || time < i.due - Eps || i.owner.destroyed) continue;
				if (i.repeat < 0) invokes.Remove(i); else i.due += i.repeat;
				if (!Message(i.owner, i.name)) Debug.Log("Trying to Invoke method: " + i.owner.GetType() + "." + i.name + " couldn't be called.");
			}
		}

		// Destroy: at the end of the frame (or after a delay); a GameObject takes its children and components.
		internal static void Destroy(Object o, float t) { if ((object)o != null) doomed.Add(new KeyValuePair<Object, double>(o, time + t)); }
		internal static void DestroyNow(Object o) {
			// A Transform is passed over silently here, while Unity logs an error because it will
			// not destroy a Transform on its own.
			if ((object)o == null || o.destroyed || o is Transform) return;
			if (o is GameObject go) {
				foreach (var t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
				foreach (var c in go.components.ToArray()) Kill(c);
				go.transform.Detach();
				objects.Remove(go);
			} else if (o is Component comp) {
				Kill(comp);
				comp.go.components.Remove(comp);
			}
			o.destroyed = true;
		}
		static void Kill(Component c) {
			var m = c as MonoBehaviour;
			if (c is Behaviour b && b.isOn) { b.isOn = false; if (m != null) Message(m, "OnDisable"); }
			if (m != null && m.awoken) Message(m, "OnDestroy");
			if (m != null) StopCoroutines(m, null);
			c.destroyed = true;
		}

		// Instantiate: copies the hierarchy; fields are copied as Unity's serialization copies them (scripts: public and
		// [SerializeField] fields; engine components: all fields), references into the original remapped to the copy.
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
			var src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) {
				var copy = original.Copy();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(new RefEq());
			var comps = new List<Component>();
			bool wasDeferred = deferred;
			deferred = true;
			var root = CloneTree(src, map, comps);
			foreach (var c in comps) {
				CopyFields(c.GetType(), c, map[c], map);
				if (c is Behaviour b) ((Behaviour)map[c]).isEnabled = b.isEnabled;
			}
			root.name = src.name + "(Clone)";
			root.transform.localPosition = position ?? src.transform.position;
			root.transform.localRotation = rotation ?? src.transform.rotation;
			deferred = wasDeferred;
			Refresh(root);
			return (Object)map[original];
		}
		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<Component> comps) {
			var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeSelf = src.activeSelf };
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			foreach (var c in src.components)
				if (!(c is Transform)) { map[c] = Create(c.GetType(), g); comps.Add(c); }
			foreach (var t in src.transform.children) CloneTree(t.gameObject, map, comps).transform.Attach(g.transform);
			return g;
		}
		static void CopyFields(Type type, object from, object to, Dictionary<object, object> map) {
			for (var t = type; t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType) {
				bool all = t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly || t.IsValueType;
				foreach (var f in t.GetFields(All))
					if (all || Serialized(f)) {
						var v = CopyValue(f.GetValue(from), map);
						if (v != Skip) f.SetValue(to, v);
					}
			}
		}
		static readonly object Skip = new object();
		static object CopyValue(object v, Dictionary<object, object> map) {
			if (v == null || v is string || v is Type) return v;
			if (v is Delegate) return Skip;
			if (map.TryGetValue(v, out var done) || v is Object) return done ?? v;
			var t = v.GetType();
			if (Plain(t)) return v;
			if (v is Array a) {
				var copy = (Array)a.Clone();
				map[v] = copy;
				if (a.Rank == 1 && !Plain(t.GetElementType()))
					for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map); copy.SetValue(e == Skip ? null : e, i); }
				return copy;
			}
			bool unity = t.Assembly == typeof(Object).Assembly || t.Assembly == typeof(object).Assembly;
			if (!t.IsValueType && !unity && !t.IsSerializable) return Skip;
			var c = t.IsValueType ? v : unity || t.GetConstructor(All & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) == null
				? FormatterServices.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
			if (!t.IsValueType) map[v] = c;
			CopyFields(t, v, c, map);
			return c;
		}
		static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();
		static bool Plain(Type t) { // no references inside: copied as is
			if (!plain.TryGetValue(t, out var p))
				plain[t] = p = t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType && t.GetFields(All & ~BindingFlags.DeclaredOnly).All(f => Plain(f.FieldType));
			return p;
		}
		sealed class RefEq : IEqualityComparer<object> {
			bool IEqualityComparer<object>.Equals(object a, object b) => ReferenceEquals(a, b);
			public int GetHashCode(object o) => RuntimeHelpers.GetHashCode(o);
		}

		internal static Object[] FindObjectsOfType(Type type) {
			var found = new List<Object>();
			foreach (var go in objects)
				if (go.activeInHierarchy) {
					if (type.IsInstanceOfType(go)) found.Add(go);
					found.AddRange(go.components.Where(type.IsInstanceOfType));
				}
			var a = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) a.SetValue(found[i], i);
			return (Object[])a;
		}

		// Levels: by index or name; the load destroys the scene but DontDestroyOnLoad roots, builds the new one, then OnLevelWasLoaded.
		internal static string LevelName(int index) =>
			levels.TryGetValue(index, out var l) ? l.Key : index >= 0 && index < buildNames.Length ? buildNames[index] ?? "" : "";
		internal static int LevelIndex(string name) {
			foreach (var l in levels) if (l.Value.Key == name) return l.Key;
			return name == null ? -1 : Array.IndexOf(buildNames, name);
		}
		internal static void RequestLoad(int index, string name, AsyncOperation op) { loadIndex = index; loadName = name; loadOp = op; }
		static void Load() {
			int index = loadIndex.Value;
			var op = loadOp;
			loadIndex = null;
			loadOp = null;
			foreach (var go in objects.ToArray()) if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
			Application.loadedLevel = index;
			Application.loadedLevelName = loadName;
			if (levels.TryGetValue(index, out var level) && level.Value != null) {
				deferred = true;
				try { level.Value(); } finally { deferred = false; }
				foreach (var go in objects.ToArray()) if (go.transform.parent == null) Refresh(go);
			}
			if (op != null) op.isDone = true;
			var receivers = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
			foreach (var m in receivers) if (!m.destroyed && m.go.activeInHierarchy) Message(m, "OnLevelWasLoaded", index);
		}
	}
}
