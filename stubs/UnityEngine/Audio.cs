// Stand-in for UnityEngine's AudioClip: a named placeholder clip with a length (no sound).
namespace UnityEngine {
	// Non-Unity convenience: length is settable for placeholder clips.
	public class AudioClip : Object {
		public float length { get; set; }
	}
}
