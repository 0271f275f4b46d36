// Stand-in for Unity's Component and Behaviour: a part of a GameObject, its shortcuts, and the enabled switch.
using System;

namespace UnityEngine {
	public class Component : Object {
		internal GameObject go;
		/// <summary>
		/// Still returns the GameObject after this component is destroyed, whereas Unity throws a
		/// MissingReferenceException when a destroyed component is used.
		/// </summary>
		public GameObject gameObject => go;
		public Transform transform => go.transform;
		public override string name { get => go.name; set => go.name = value; }
		public string tag { get => go.tag; set => go.tag = value; }

		public T GetComponent<T>() where T : Component => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponentInChildren<T>() where T : Component => go.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() where T : Component => go.GetComponentsInChildren<T>();
		public Renderer renderer => GetComponent<Renderer>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Animation animation => GetComponent<Animation>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Camera camera => GetComponent<Camera>();
		public Collider collider => GetComponent<Collider>();
		public Light light => GetComponent<Light>();
		public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();
		public GUITexture guiTexture => GetComponent<GUITexture>();

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = 0) => go.SendMessage(methodName, value, options);
		public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = 0) => go.SendMessageUpwards(methodName, value, options);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => go.SendMessageUpwards(methodName, options);
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = 0) => go.BroadcastMessage(methodName, value, options);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => go.BroadcastMessage(methodName, options);
	}

	public class Behaviour : Component {
		internal bool isEnabled = true, isOn; // isOn: OnEnable delivered (enabled on an active object)
		public bool enabled { get => isEnabled; set { if (isEnabled == value) return; isEnabled = value; Engine.Sync(this); } }
		internal virtual void EngineUpdate() {}
	}
}
