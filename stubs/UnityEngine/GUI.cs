// Stand-in for UnityEngine's immediate-mode GUI bits: GUITexture, GUIStyle, Event, Gizmos (no drawing), TouchScreenKeyboard.
using System;

namespace UnityEngine {
	public class GUIElement : Behaviour { }

	public class GUITexture : GUIElement {
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	[Serializable]
	public class GUIStyle { }

	// An immediate-mode GUI event; the game only declares a field of this type.
	public class Event { }

	// Gizmo calls draw nothing; colour and matrix keep what is set.
	public static class Gizmos {
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	// No on-screen keyboard on a desktop build.
	public class TouchScreenKeyboard {
		public static bool visible { get { return false; } }
	}
}
