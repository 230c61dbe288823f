/// <summary>
/// The two stadium scenes, in the order of GameData's stadium level names.
/// </summary>
public enum MATCH_STADIUM {
	DAY,
	NIGHT
}
