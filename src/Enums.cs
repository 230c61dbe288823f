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

/// <summary>
/// How ConditionalPositioner compares one axis of the trigger's offset with its condition.
/// </summary>
public enum BOOLEAN_CONDITIONS {
	ALWAYS,
	GREATER_THAN,
	LESS_THAN
}

/// <summary>
/// Where the ball's path stands against the shooting window, in the order BallManager steps
/// through them.
/// </summary>
public enum SHOOTING_WINDOW_PHASE {
	BEFORE,
	LEAD_IN,
	SHOOTING_WINDOW_ACTIVE,
	AFTER
}

/// <summary>
/// The goalkeeper's states, from waiting through the save to its aftermath.
/// </summary>
public enum GOALIE_STATE {
	IDLE,
	TRACKING_BALL_IN_PLAY,
	SAVE_POSITIONING,
	SAVE_ACTION,
	POST_SAVE_REACTION,
	GET_UP,
	CLEARANCE_THROW
}

/// <summary>
/// Where a save sends the ball; any other than these two goes over the bar.
/// </summary>
public enum DEFLECTION_TYPE {
	BASIC_DEFLECTION,
	POSTS_DEFLECTION,
	OVER_THE_BAR_DEFLECTION
}

/// <summary>
/// The kinds of goalkeeper animation settings (spelled as the game uses it).
/// </summary>
public enum GOAIE_ANIM_SETTING_TYPE {
	DIVE
}

/// <summary>
/// The hand a goalkeeper animation catches the ball with.
/// </summary>
public enum GOALIE_CATCH_HAND {
	LEFT,
	RIGHT
}

/// <summary>
/// How a goalkeeper animation's angle limits are measured: against the ball's approach direction
/// or against the model's rotation.
/// </summary>
public enum GK_ANIM_ANGLE_RESTRICTION_TYPE {
	BALL_DIR_OFFSET,
	MODEL_ROTATION
}

/// <summary>
/// The kinds of phase in a player's path. Chance files give them as numbers.
/// </summary>
public enum ANIMATION_PHASE_TYPE {
	LINEAR_MOVEMENT,
	CURVE_MOVEMENT,
	IDLE,
	ACTION,
	TURN
}

/// <summary>
/// How a movement phase goes from its start speed to its end speed.
/// </summary>
public enum INTERPOLATION_METHOD {
	LINEAR,
	CURVE
}

/// <summary>
/// The idle animations a player stands in.
/// </summary>
public enum IDLE_STATE_ANIM {
	CASUAL,
	DEFENSIVE,
	DEFENSIVE_LEFT,
	DEFENSIVE_RIGHT
}

/// <summary>
/// The turning animations of a turn phase.
/// </summary>
public enum TURN_ACTION_TYPE {
	TURN_180_LEFT_WALKING,
	TURN_180_RIGHT_WALKING,
	TURN_180_LEFT_RUNNING,
	TURN_180_RIGHT_RUNNING,
	WALL_JUMP_TURN_180_LEFT,
	WALL_JUMP_TURN_180_RIGHT
}

/// <summary>
/// The actions of an action phase: kicks, passes, tackles, wall moves and ball control.
/// </summary>
public enum PHASE_ACTION_TYPE {
	LOB,
	SIDE_FOOT,
	STRIKE,
	STRIKE_LEFTY,
	STRIKE_AND_STOP_RIGHTY,
	STRIKE_AND_STOP_LEFTY,
	STANDING_UP_TACKLE,
	SLIDING_TACKLE,
	SLIDING_TACKLE_RIGHTY,
	SLIDING_TACKLE_LEFTY,
	PASS_CROSS_RUNNING_LEFTY,
	PASS_CROSS_RUNNING_RIGHTY,
	PASS_SHORT_MID_LEFTY,
	PASS_SHORT_MID_RIGHTY,
	PASS_SHORT_RIGHTY,
	PASS_SHORT_LEFTY,
	PASS_STATIONARY_SHORT_INSIDE_RIGHTY,
	PASS_STATIONARY_SHORT_INSIDE_LEFTY,
	JUMP_OVER_TACKLE,
	JUMP_OVER_TACKLE_MIRROR,
	WALL_JUMP_NADS,
	WALL_STEP_LEFT,
	WALL_STEP_RIGHT,
	WALK_SIDEWAYS_FAST_LEFT,
	WALK_SIDEWAYS_FAST_RIGHT,
	JOCKY_LEFT,
	JOCKY_RIGHT,
	DRIBBLE_TOUCH_LEFTY,
	DRIBBLE_TOUCH_RIGHTY,
	CONTROL_CHEST,
	CONTROL_STEPOVER_FINESSE_LEFT,
	CONTROL_STEPOVER_FINESSE_RIGHT,
	HEADER_DIVING,
	DEFENSIVE_HEADER
}

/// <summary>
/// The movement animation sets a movement phase picks from; a setup serves the phases of its type.
/// </summary>
public enum MOVEMENT_ANIMATION_TYPE {
	STANDARD,
	DRIBBLING
}

/// <summary>
/// How much of a match player's model is drawn.
/// </summary>
public enum PLAYER_VISIBILITY {
	COMPLETE,
	VISIBLE,
	HEADLESS,
	SHADOWS_ONLY,
	NONE
}

/// <summary>
/// The match cameras; CameraManager keeps one slot per value, indexed by the value.
/// </summary>
public enum CameraType {
	FirstPersonPlayer,
	EyeInTheSky,
	IntroCam
}

/// <summary>
/// The ten outfield positions of a chance file's team, in PLAYER_POSITIONS order without the keeper.
/// </summary>
public enum OUTFIELD_PLAYER_POSITIONS {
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

/// <summary>
/// The events the stadium scoreboard plays a video for.
/// </summary>
public enum ScoreboardEvent {
	GoalScored,
	GoalSaved
}

/// <summary>
/// The match simulator's phases, indexing MatchSimulator.m_phases: the walk-on, the kick-off,
/// the build-ups down either wing, the counter-attack, the final whistle (index 6, where the
/// match simulation stops) and the six midfield phases (8 to 13, drawn at random). Indexes 5 and
/// 7 are not played.
/// </summary>
public enum PHASE_IDX {
	PHASE_IDX_WALKONPITCH,
	PHASE_IDX_KICKOFF_ATTACK,
	PHASE_IDX_INBUILD_LEFT1,
	PHASE_IDX_INBUILD_RIGHT1,
	PHASE_IDX_COUNTERATTACK,
	PHASE_IDX_MATCHEND = 6,
	PHASE_IDX_MIDFIELD1 = 8,
	PHASE_IDX_MIDFIELD2,
	PHASE_IDX_MIDFIELD3,
	PHASE_IDX_MIDFIELD4,
	PHASE_IDX_MIDFIELD5,
	PHASE_IDX_MIDFIELD6
}

/// <summary>
/// How the match simulator plays: one phase (looped or once), or the match, chaining phases.
/// </summary>
public enum MATCH_SIMULATION_PLAY_MODE {
	SINGLE_PHASE,
	MATCH
}
