// Stand-in for Unity's GameObject: name, tag, layer, active state, components, messages and the finds over live objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf = true, keep, asset; // keep: DontDestroyOnLoad; asset: a prefab out of the scene
		/// <summary>
		/// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
		/// the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public Transform transform { get; }
		public GameObject gameObject => this;
		public Renderer renderer => GetComponent<Renderer>();
		public Animation animation => GetComponent<Animation>();

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { go = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		internal bool activeInHierarchy => activeSelf && !asset && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public bool active { get => activeInHierarchy; set { activeSelf = value; Engine.Refresh(this); } }
		public void SetActiveRecursively(bool state) { SetSelf(state); Engine.Refresh(this); }
		void SetSelf(bool state) { activeSelf = state; foreach (var c in transform.children) c.gameObject.SetSelf(state); }

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type componentType) {
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = Engine.Create(componentType, this);
			Engine.Sync(c);
			return c;
		}
		public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T GetComponentInChildren<T>() where T : Component => GetComponentsInChildren<T>().FirstOrDefault();
		public T[] GetComponentsInChildren<T>() where T : Component { var l = new List<T>(); Collect(l); return l.ToArray(); }
		void Collect<T>(List<T> l) where T : Component {
			if (!activeInHierarchy) return;
			l.AddRange(components.OfType<T>());
			foreach (var c in transform.children) c.gameObject.Collect(l);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = 0) => Require(Engine.Send(this, methodName, value), methodName, options);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = 0) {
			bool found = false;
			for (var t = transform; t != null; t = t.parent) found |= Engine.Send(t.gameObject, methodName, value);
			Require(found, methodName, options);
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => SendMessageUpwards(methodName, null, options);
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = 0) => Require(Broadcast(methodName, value), methodName, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		bool Broadcast(string methodName, object value) {
			bool found = Engine.Send(this, methodName, value);
			foreach (var c in transform.children.ToArray()) found |= c.gameObject.Broadcast(methodName, value);
			return found;
		}
		static void Require(bool found, string methodName, SendMessageOptions options) {
			if (!found && options == SendMessageOptions.RequireReceiver) Debug.Log("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// A name with '/' is matched whole here, while Unity reads it as a path down the
		/// hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		/// <summary>
		/// An unknown tag simply finds nothing here, while Unity throws when the tag is not
		/// defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
	}
}
