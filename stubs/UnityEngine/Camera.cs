// Stand-in for UnityEngine's Camera: view settings and the world/viewport/screen projections (nothing is drawn).

namespace UnityEngine {
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour {
		float m_aspect = -1f;

		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;

		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }

		// Width over height of the pixel rect unless set.
		public float aspect {
			get {
				if (m_aspect > 0f) return m_aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { m_aspect = value; }
		}

		public Rect pixelRect {
			get {
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				float x0 = Mathf.Clamp01(rect.xMin), y0 = Mathf.Clamp01(rect.yMin);
				float x1 = Mathf.Clamp01(rect.xMax), y1 = Mathf.Clamp01(rect.yMax);
				return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
			}
		}

		// The first enabled camera tagged MainCamera on an active object.
		public static Camera main {
			get {
				foreach (Camera c in Engine.AllObjects<Camera>()) {
					if (Usable(c) && c.gameObject.tag == "MainCamera") return c;
				}
				return null;
			}
		}

		static bool Usable(Camera c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		// Camera space: x right, y up, z along the camera's forward, in world units (scale ignored).
		Vector3 ToLocal(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }
		Vector3 ToWorld(Vector3 local) { return transform.position + transform.rotation * local; }

		float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 l = ToLocal(position);
			float a = aspect;
			if (orthographic) {
				float h = orthographicSize;
				return new Vector3(0.5f + l.x / (2f * h * a), 0.5f + l.y / (2f * h), l.z);
			}
			float t = TanHalfFov;
			return new Vector3(0.5f + l.x / (2f * l.z * t * a), 0.5f + l.y / (2f * l.z * t), l.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) {
			float a = aspect;
			float hh = orthographic ? orthographicSize : position.z * TanHalfFov;
			Vector3 l = new Vector3((position.x - 0.5f) * 2f * hh * a, (position.y - 0.5f) * 2f * hh, position.z);
			return ToWorld(l);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position) {
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position) {
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		// Starts on the near plane; perspective rays leave from the camera's position.
		public Ray ViewportPointToRay(Vector3 position) {
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, dir);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
