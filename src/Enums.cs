/// <summary>
/// The two stadium scenes, in the order of GameData's stadium level names.
/// </summary>
public enum MATCH_STADIUM {
	DAY,
	NIGHT
}

/// <summary>
/// The positions of a side's eleven, in the order of its match slots (the away side's follow at
/// +11). KitManager uses the value as the shirt number.
/// </summary>
public enum PLAYER_POSITIONS {
	GK,
	LB,
	LCB,
	RCB,
	RB,
	LW,
	LCM,
	RCM,
	RW,
	LCF,
	RCF
}
