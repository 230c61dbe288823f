// Stand-in for UnityEngine's AudioClip: a placeholder clip (no sound).
namespace UnityEngine {
	public class AudioClip : Object { }
}
