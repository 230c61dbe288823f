// Stand-in for UnityEngine's rendering types: renderers, materials, shaders, meshes, textures, render settings (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public class Texture : Object {
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;
	}

	public class RenderTexture : Texture { }

	public class Shader : Object {
		static Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		public int renderQueue = 2000;

		// Every name finds a shader: the game only names shaders its real build includes.
		public static Shader Find(string name) {
			Shader s;
			if (!s_shaders.TryGetValue(name, out s) || s == null) {
				s = new Shader();
				s.name = name;
				// The queue comes from the name alone here: 3000 for names starting with
				// Transparent or containing Particles, 2000 for any other; Unity takes it from the
				// Queue tag inside the shader.
				if (name.StartsWith("Transparent") || name.Contains("Particles")) s.renderQueue = 3000;
				s_shaders[name] = s;
			}
			return s;
		}
	}

	// A bag of named properties; unset colours read as white, as most shaders default them.
	public class Material : Object {
		Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
		int m_renderQueue = -1;
		internal Renderer m_owner;	// the renderer this copy was made for, if any

		public Shader shader;
		public string[] shaderKeywords = new string[0];

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source) {
			if (source == null) return;
			name = source.name;
			shader = source.shader;
			m_renderQueue = source.m_renderQueue;
			shaderKeywords = (string[])source.shaderKeywords.Clone();
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_floats = new Dictionary<string, float>(source.m_floats);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
		}

		public int renderQueue {
			get { return m_renderQueue >= 0 ? m_renderQueue : (shader != null ? shader.renderQueue : 2000); }
			set { m_renderQueue = value; }
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
		public Color GetColor(string propertyName) {
			Color c;
			return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
		}
		public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
		public float GetFloat(string propertyName) {
			float f;
			return m_floats.TryGetValue(propertyName, out f) ? f : 0f;
		}
		public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
		public Texture GetTexture(string propertyName) {
			Texture t;
			return m_textures.TryGetValue(propertyName, out t) ? t : null;
		}
		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) {
			Vector2 v;
			return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}
	}

	public class Renderer : Component {
		Material[] m_materials = new Material[0];
		bool m_enabled = true;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

		public Material sharedMaterial {
			get { return m_materials.Length > 0 ? m_materials[0] : null; }
			set {
				if (m_materials.Length == 0) m_materials = new Material[1];
				m_materials[0] = value;
			}
		}

		public Material[] sharedMaterials {
			get { return (Material[])m_materials.Clone(); }
			set { m_materials = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// Unity's per-renderer copies: the first read of material(s) clones each shared material once.
		// A renderer with no material gets a default one.
		public Material material {
			get {
				if (m_materials.Length == 0 || m_materials[0] == null) {
					sharedMaterial = new Material(Shader.Find("Diffuse"));
					sharedMaterial.name = "Default-Material";
				}
				return Own(0);
			}
			set {
				sharedMaterial = value;
				if (value != null) value.m_owner = this;
			}
		}

		public Material[] materials {
			get {
				for (int i = 0; i < m_materials.Length; i++) Own(i);
				return (Material[])m_materials.Clone();
			}
			set {
				sharedMaterials = value;
				foreach (Material m in m_materials) if (m != null) m.m_owner = this;
			}
		}

		Material Own(int i) {
			Material m = m_materials[i];
			if (m == null || ReferenceEquals(m.m_owner, this)) return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			copy.m_owner = this;
			m_materials[i] = copy;
			return copy;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class TrailRenderer : Renderer { }

	public class Mesh : Object {
		Vector3[] m_vertices = new Vector3[0];
		Vector3[] m_normals = new Vector3[0];
		Vector2[] m_uv = new Vector2[0];
		Color[] m_colors = new Color[0];
		int[] m_triangles = new int[0];
		internal MeshFilter m_owner;	// the filter this copy was made for, if any

		public Bounds bounds;

		public Mesh() { }

		internal Mesh(Mesh source) {
			name = source.name;
			m_vertices = (Vector3[])source.m_vertices.Clone();
			m_normals = (Vector3[])source.m_normals.Clone();
			m_uv = (Vector2[])source.m_uv.Clone();
			m_colors = (Color[])source.m_colors.Clone();
			m_triangles = (int[])source.m_triangles.Clone();
			bounds = source.bounds;
		}

		// Unity hands out and takes copies of the arrays.
		public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = Copy(value); } }
		public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }
		public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }
		public Color32[] colors32 {
			get {
				Color32[] c = new Color32[m_colors.Length];
				for (int i = 0; i < c.Length; i++) c[i] = m_colors[i];
				return c;
			}
			set {
				m_colors = new Color[value != null ? value.Length : 0];
				for (int i = 0; i < m_colors.Length; i++) m_colors[i] = value[i];
			}
		}
		// Setting the triangles recalculates the bounds, as Unity does.
		public int[] triangles {
			get { return (int[])m_triangles.Clone(); }
			set { m_triangles = Copy(value); RecalculateBounds(); }
		}
		public int vertexCount { get { return m_vertices.Length; } }

		static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

		public void RecalculateBounds() {
			if (m_vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_vertices[0], Vector3.zero);
			for (int i = 1; i < m_vertices.Length; i++) b.Encapsulate(m_vertices[i]);
			bounds = b;
		}
	}

	public class MeshFilter : Component {
		Mesh m_mesh;

		// The first read copies the shared mesh for this filter alone; with none, a new empty mesh.
		public Mesh mesh {
			get {
				if (m_mesh == null) { m_mesh = new Mesh(); m_mesh.m_owner = this; }
				else if (!ReferenceEquals(m_mesh.m_owner, this)) {
					Mesh copy = new Mesh(m_mesh);
					copy.name = m_mesh.name + " Instance";
					copy.m_owner = this;
					m_mesh = copy;
				}
				return m_mesh;
			}
			set {
				m_mesh = value;
				if (value != null) value.m_owner = this;
			}
		}
	}

	// Scene-wide render values; they go back to Unity's defaults on Engine.Reset.
	public static class RenderSettings {
		public static bool fog;
		public static FogMode fogMode;
		public static Color fogColor;
		public static float fogDensity;
		public static float fogStartDistance;
		public static float fogEndDistance;
		public static Color ambientLight;
		public static Material skybox;
		public static float haloStrength;
		public static float flareStrength;
		public static float flareFadeSpeed;

		static RenderSettings() {
			Defaults();
			Engine.ResetHooks += Defaults;
		}

		static void Defaults() {
			fog = false;
			fogMode = FogMode.ExponentialSquared;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			skybox = null;
			haloStrength = 0.5f;
			flareStrength = 1f;
			flareFadeSpeed = 3f;
		}
	}
}
