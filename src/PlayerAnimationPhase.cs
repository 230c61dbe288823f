/*
 * Describes one phase of a scripted player animation and fills itself from a JSON object. A phase
 * is line or Bézier-curve movement, an action, a turn or an idle. ImportData reads the type and
 * target position first, then only the keys that type uses. Fields belonging to other types keep
 * their previous or default values.
 */
using UnityEngine;
using Boomlagoon.JSON;

[System.Serializable]
public class PlayerAnimationPhase
{
    public Vector3 m_target_position;    
	public ANIMATION_PHASE_TYPE m_phase_type = ANIMATION_PHASE_TYPE.LINEAR_MOVEMENT;
	public INTERPOLATION_METHOD m_speed_interpolation;
	public bool m_backwards;

	public float m_speed = 1;
    public float m_speed_to = 1;
	public AnimationCurve m_speed_curve;
	public Bezier m_bezier;
	public string m_look_target_id;
	public IDLE_STATE_ANIM m_idle_state_anim;
	public float m_y_rotation;
	public PHASE_ACTION_TYPE m_action_type;
	public float m_action_speed = 1;
	public TURN_ACTION_TYPE m_turn_type;
	public MOVEMENT_ANIMATION_TYPE m_movement_animation_type;
	public float m_angle_offset;
	public Vector3 m_mid_position;
	/// <summary>
	/// The inspector limits duration to 0.1–10, but ImportData assigns the JSON value as read.
	/// </summary>
	[Range(0.1f, 10)]
	public float m_duration = 1;

    public void ImportData(JSONValue json_val)
    {
        JSONObject json_obj = json_val.Obj;

        // type and target_position are read with no presence check, as are speed, speed_to,
        // angle_offset, mid_position and the idle keys below. Only keys guarded by ContainsKey are
        // optional.
        m_phase_type = (ANIMATION_PHASE_TYPE)json_obj["type"].Number;
		m_target_position = Helper.ToVector3(json_obj ["target_position"]);

		if (m_phase_type == ANIMATION_PHASE_TYPE.CURVE_MOVEMENT 
			|| m_phase_type == ANIMATION_PHASE_TYPE.LINEAR_MOVEMENT) 
		{
			m_speed_interpolation = (INTERPOLATION_METHOD)json_obj ["speed_interpolation"].Number;
			m_speed = (float)json_obj ["speed"].Number;
			m_speed_to = (float)json_obj ["speed_to"].Number;
			if (json_obj.ContainsKey("movement_type"))
				m_movement_animation_type = (MOVEMENT_ANIMATION_TYPE)json_obj ["movement_type"].Number;
			// A missing backwards key means forward movement; a missing movement_type leaves the
			// earlier value.
			m_backwards = json_obj.ContainsKey("backwards") ? json_obj["backwards"].Boolean : false;
			// A speed curve is parsed only for CURVE interpolation; otherwise m_speed_curve keeps
			// whatever it held.
			if(m_speed_interpolation == INTERPOLATION_METHOD.CURVE)
			{
				m_speed_curve = Helper.ToAnimationCurve(json_obj ["speed_curve"].Array);
			}
		}
		else if(m_phase_type == ANIMATION_PHASE_TYPE.ACTION)
		{
			// When both action_type and kick_type are present, kick_type wins because it is
			// applied last.
			if (json_obj.ContainsKey("action_type"))
				m_action_type = (PHASE_ACTION_TYPE)json_obj ["action_type"].Number;
			m_angle_offset = (float)json_obj ["angle_offset"].Number;
			// A missing action_speed means normal speed, 1.
			m_action_speed =json_obj.ContainsKey("action_speed") ? (float)json_obj ["action_speed"].Number : 1;
			
			// Map old keyword to new implementation
			if (json_obj.ContainsKey("kick_type"))
				m_action_type = (PHASE_ACTION_TYPE)json_obj ["kick_type"].Number;
		}
		else if(m_phase_type == ANIMATION_PHASE_TYPE.TURN)
		{
			if (json_obj.ContainsKey("turn_type"))
				m_turn_type = (TURN_ACTION_TYPE)json_obj["turn_type"].Number;
			m_angle_offset = (float)json_obj["angle_offset"].Number;
			m_mid_position = Helper.ToVector3(json_obj["mid_position"]);
		}
		else if(m_phase_type == ANIMATION_PHASE_TYPE.IDLE)
		{
			// Idle phases take their animation, how long it lasts and a y rotation straight from
			// the JSON.
			m_idle_state_anim = (IDLE_STATE_ANIM)json_obj ["idle_anim"].Number;
			m_duration = (float)json_obj ["duration"].Number;
			m_y_rotation = (float)json_obj ["y_rotation"].Number;
		}

		// A new Bezier is built only for curve movement, after the shared movement fields have
		// been read.
		if (m_phase_type == ANIMATION_PHASE_TYPE.CURVE_MOVEMENT) {
			m_bezier = new Bezier ();
			m_bezier.ImportJSON (json_obj ["bezier_curve"]);
		}

    }
}
