// Stand-in for Unity's cameras, lights, renderers, GUI textures, particles, materials, meshes, shaders and GUILayout: plain properties, nothing drawn.
using System;

namespace UnityEngine {
	public class Camera : Behaviour {
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float[] layerCullDistances = new float[32];

		// From the camera's position (offset across the view when orthographic) through the screen point (pixels).
		public Ray ScreenPointToRay(Vector3 position) {
			Transform t = transform;
			float aspect = (float)Screen.width / Screen.height;
			float dx = position.x / Screen.width * 2 - 1, dy = position.y / Screen.height * 2 - 1;
			if (orthographic)
				return new Ray(t.position + t.right * (dx * orthographicSize * aspect) + t.up * (dy * orthographicSize), t.forward);
			float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
			// Starts at the camera here; Unity starts a perspective ray on the near clip plane.
			return new Ray(t.position, t.forward + t.right * (dx * tan * aspect) + t.up * (dy * tan));
		}
	}

	public class Light : Behaviour {
		public float intensity = 1f;
	}

	public class Renderer : Component {
		public bool enabled = true;
		public Material[] materials = new Material[0];

		// The first of materials.
		public Material material {
			// The shared first material here; Unity's getter gives the renderer its own copy.
			get { return materials.Length > 0 ? materials[0] : null; }
			set { if (materials.Length > 0) materials[0] = value; else materials = new[] { value }; }
		}
	}

	public class MeshRenderer : Renderer {}
	public class SkinnedMeshRenderer : Renderer {}

	public class GUIElement : Behaviour {}

	public class GUITexture : GUIElement {
		public Rect pixelInset;
	}

	public class ParticleEmitter : Component {
		public bool emit = true;
		public float maxEnergy = 3f;
	}

	public class ParticleSystem : Component {
		public bool enableEmission = true;
	}

	public class Material : Object {
		public Texture mainTexture;
	}

	public class Texture : Object {}
	public class Texture2D : Texture {}

	// One sub-mesh, whose triangles the host sets.
	public class Mesh : Object {
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];

		public int subMeshCount { get { return 1; } }
		public int[] GetTriangles(int submesh) { return triangles; }
	}

	public class Shader : Object {
		/// <summary>
		/// Empty in this stub; Unity prewarms loaded shaders.
		/// </summary>
		public static void WarmupAllShaders() {}
	}

	public static class RenderSettings {
		public static bool fog;
	}

	public static class GUILayout {
		public static void Label(string text, params GUILayoutOption[] options) { Console.WriteLine("[GUILayout.Label] " + text); } // the console is the screen
	}

	public sealed class GUILayoutOption {}
}
