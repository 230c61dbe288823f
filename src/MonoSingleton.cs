using UnityEngine;

/// <summary>
/// Base of the game's managers. The subclass sets Instance in its Awake; until then it is null, and it
/// is never created on demand.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
	public static T Instance {
		get;
		set;
	}

	/// <summary>
	/// True while Instance is set and not destroyed (Unity's null).
	/// </summary>
	public static bool IsInitialized {
		get { return Instance != null; }
	}
}
