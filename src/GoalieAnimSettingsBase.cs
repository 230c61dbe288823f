/*
 * Goalie dive settings. The inspector fields describe the move, PrecalculateVariables derives
 * movement vectors and flex ranges from a GoalieAnimation and the goalie's skill, and
 * HorizontalFlex lazily maps the chosen movement magnitude into that range. ResetValues clears the
 * lazy result. CachedSaveVariables takes a snapshot of the runtime values and
 * RestoreCachedVariables rolls them back to it. Type reports DIVE unless a subclass overrides it.
 */
using UnityEngine;

[System.Serializable]
public class GoalieAnimSettingsBase {

	public float m_shuffle_speed_factor = 1.0f;

	// This should be a signed value so a negative value means left.
	public float m_movement_offset_x = 1.0f;
	public float m_target_band_top_y = 1;
	public float m_target_band_height = 1;
	public float m_time_to_execute = 0.5f;
	public bool m_ball_catch;
	public float m_movement_offset_z;
	[HideInInspector]
	public bool m_in_range = true;
	public bool m_must_be_in_range;
	public DEFLECTION_TYPE m_deflection_type;
	public Vector3 m_relative_ball_deflection_force;
	public bool m_low_priority_dive;

	public virtual GOAIE_ANIM_SETTING_TYPE Type {
		get { return GOAIE_ANIM_SETTING_TYPE.DIVE; }
	}

	public float MovementOffsetMagnitude {
		// Length of the (x, z) offset, for example 5 for x = 3 and z = 4.
		get { return Mathf.Sqrt(m_movement_offset_x * m_movement_offset_x + m_movement_offset_z * m_movement_offset_z); }
	}

	public float InRangeValue { get; set; }
	public bool DivingRight { get; set; }
	public int Index { get; set; }
	public float VerticalFlex { get; set; }
	
	private Vector3 m_diveStartPosition;
	public Vector3 DiveStartPosition { 
		get { return m_diveStartPosition; }
		set { m_diveStartPosition = value; }
	}
	
	private float m_diveRotationAngle;
	public float DiveRotationAngle { 
		get { return m_diveRotationAngle; }
		set { m_diveRotationAngle = value; }
	}
	
	/// <summary>
	/// Separate from the inspector's m_shuffle_speed_factor; the property never reads that field.
	/// </summary>
	private float m_shuffleSpeedFactor;
	public float ShuffleSpeedFactor { 
		get { return m_shuffleSpeedFactor; }
		set { m_shuffleSpeedFactor = value; }
	}
	
	private float m_totalTimeToExecute;
	public float TotalTimeToExecute { 
		get { return m_totalTimeToExecute; }
		set { m_totalTimeToExecute = value; }
	}
	
	private float m_movementMagnitudeUsed;
	public float MovementMagnitudeUsed { 
		get { return m_movementMagnitudeUsed; }
		set { m_movementMagnitudeUsed = value; }
	}

	private float m_horizontalFlexUsed;
	/// <summary>
	/// Computed on the first read after ResetValues, from MovementMagnitudeUsed and the ranges set
	/// by PrecalculateVariables. Set those first, because later changes are ignored until the next
	/// ResetValues.
	/// </summary>
	public float HorizontalFlex { 
		get { 
			if (!m_calculatedHorizontalFlex) {
				CalculateHorizontalFlex();
			}
			return m_horizontalFlexUsed; 
		}
	}
	
	private Vector3 m_cachedDiveStartPosition;
	private float m_cachedDiveRotationAngle;
	private float m_cachedShuffleSpeedFactor;
	private float m_cachedTotalTimeToExecute;
	private float m_cachedMovementMagnitudeUsed;
	private float m_cachedHorizontalFlexUsed;
	private bool m_cachedCalculatedHorizontalFlex;
	
	private bool m_calculatedHorizontalFlex;
	
	/// <summary>
	/// VerticalFlex and the precalculated vectors are left out of the snapshot.
	/// </summary>
	public void CachedSaveVariables() {
		m_cachedDiveStartPosition = m_diveStartPosition;
		m_cachedDiveRotationAngle = m_diveRotationAngle;
		m_cachedShuffleSpeedFactor = m_shuffleSpeedFactor;
		m_cachedTotalTimeToExecute = m_totalTimeToExecute;
		m_cachedMovementMagnitudeUsed = m_movementMagnitudeUsed;
		m_cachedCalculatedHorizontalFlex = m_calculatedHorizontalFlex;
		m_cachedHorizontalFlexUsed = m_horizontalFlexUsed;
	}
	
	public void RestoreCachedVariables() {
		m_diveStartPosition = m_cachedDiveStartPosition;
		m_diveRotationAngle = m_cachedDiveRotationAngle;
		m_shuffleSpeedFactor = m_cachedShuffleSpeedFactor;
		m_totalTimeToExecute = m_cachedTotalTimeToExecute;
		m_movementMagnitudeUsed = m_cachedMovementMagnitudeUsed;
		m_calculatedHorizontalFlex = m_cachedCalculatedHorizontalFlex;
		m_horizontalFlexUsed = m_cachedHorizontalFlexUsed;
	}
	
	/// <summary>
	/// Worked example: min 2, max 4 and used 3 give t = 0.5; offsets (0, 1) then give 0.5, and a
	/// progression factor of 2 gives 1.0. Lerp clamps t, so magnitudes outside the range take the
	/// end offsets, and equal magnitudes yield 0 rather than dividing by zero.
	/// </summary>
	private void CalculateHorizontalFlex() {
		if(MinFlexMovementMagnitude != MaxFlexMovementMagnitude) {
			m_horizontalFlexUsed = (MovementMagnitudeUsed - MinFlexMovementMagnitude) / (MaxFlexMovementMagnitude-MinFlexMovementMagnitude);
			m_horizontalFlexUsed = Mathf.Lerp(MinMaxHorizontalFlexOffsets.x, MinMaxHorizontalFlexOffsets.y, m_horizontalFlexUsed);
			m_horizontalFlexUsed *= FlexProgressionFactor;
		} else {
			m_horizontalFlexUsed = 0.0f;
		}
		m_calculatedHorizontalFlex = true;
	}
	
	public void ResetValues() {
		m_calculatedHorizontalFlex = false;
		VerticalFlex = 0.0f;
	}
	
	public Vector2 MovementVector{get;set;}
	public float MovementMagnitude { get; set; }
	public Vector2 MinMaxHorizontalFlexOffsets { get; set; }
	public Vector2 MinMaxVerticalFlexOffsets { get; set; }
	public Vector2 MinFlexMovementVector { get; set; }
	public Vector2 MaxFlexMovementVector { get; set; }
	public float MinFlexMovementMagnitude { get; set; }
	public float MaxFlexMovementMagnitude { get; set; }
	public float FlexProgressionFactor { get; set; }
	
	public void PrecalculateVariables(GoalieAnimation goalie_anim, float currentGoalieSkill) {
		// Same length as MovementOffsetMagnitude, laid out as (-z, x).
		MovementVector = new Vector2(-m_movement_offset_z, m_movement_offset_x);
		MovementMagnitude = MovementVector.magnitude;
		// Ranges are queried at the moment the move executes: the animation's start offset plus
		// m_time_to_execute.
		MinMaxHorizontalFlexOffsets = Goalie.GetMinMaxDiveFlexOffset(goalie_anim, goalie_anim.m_start_time_offset + m_time_to_execute, currentGoalieSkill, Goalie.FLEX_DIRECTION.HORIZONTAL);
		MinMaxVerticalFlexOffsets = Goalie.GetMinMaxDiveFlexOffset(goalie_anim, goalie_anim.m_start_time_offset + m_time_to_execute, currentGoalieSkill, Goalie.FLEX_DIRECTION.VERTICAL);
		
		// Movement with x stretched to each end of the horizontal flex range; HorizontalFlex
		// interpolates between their lengths.
		MinFlexMovementVector = new Vector2(-m_movement_offset_z, m_movement_offset_x+MinMaxHorizontalFlexOffsets.x);
		MaxFlexMovementVector = new Vector2(-m_movement_offset_z, m_movement_offset_x+MinMaxHorizontalFlexOffsets.y);
		MinFlexMovementMagnitude = MinFlexMovementVector.magnitude;
		MaxFlexMovementMagnitude = MaxFlexMovementVector.magnitude;
		
		// With peak 1 and end 2, an execution time of 0.5 gives 1 / 0.5 = 2, 1.5 gives (2 - 1) /
		// (2 - 1.5) = 2, and exactly 1 gives 1.
		FlexProgressionFactor = goalie_anim.m_start_time_offset + m_time_to_execute < goalie_anim.m_flex_offset_peak_time ? 
			goalie_anim.m_flex_offset_peak_time / (goalie_anim.m_start_time_offset + m_time_to_execute)
			: (goalie_anim.m_flex_offset_end_time - goalie_anim.m_flex_offset_peak_time) / (goalie_anim.m_flex_offset_end_time - (goalie_anim.m_start_time_offset + m_time_to_execute));
	}
}
