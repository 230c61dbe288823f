/// <summary>
/// Holds the tuning data for one goalie animation: left and right clips, flex timing and ranges,
/// backline and angle settings, speed bounds and crossfade time. Being serializable lets Unity
/// store and edit its public fields. Its only behavior maps a skill progress value to a playback
/// speed between the two speed bounds.
/// </summary>
[System.Serializable]
public class GoalieAnimation
{
  public UnityEngine.AnimationClip m_animation_left;
  public UnityEngine.AnimationClip m_animation_right;
  public bool m_dynamic_get_up_anims = false;
  public GOALIE_CATCH_HAND m_catch_hand;
  public float m_flex_offset_start_time;
  public float m_flex_offset_peak_time;
  public float m_flex_offset_end_time;
  public float m_horizontal_flexibility_range_min;
  public float m_horizontal_flexibility_range_max;
  public float m_vertical_flexibility_range_min;
  public float m_vertical_flexibility_range_max;
  public bool m_custom_base_horizontal_flex_limits = false;
  public bool m_custom_base_vertical_flex_limits = false;
  public float m_base_horizontal_flexibility_range_min;
  public float m_base_horizontal_flexibility_range_max;
  public float m_base_vertical_flexibility_range_min;
  public float m_base_vertical_flexibility_range_max;
  public bool m_check_for_backline_collisions = false;
  public UnityEngine.Vector2 m_backline_end_point;
  public float m_start_time_offset = 0f;
  public GK_ANIM_ANGLE_RESTRICTION_TYPE m_ball_approach_angle_offset_restrictions;
  public float m_max_angle = 0f;
  public float m_min_angle = 0f;
  /// <summary>
  /// Both speed bounds default to 1, so the speed stays 1 unless they are set.
  /// </summary>
  public float m_min_anim_speed = 1f;
  public float m_max_anim_speed = 1f;
  public float m_anim_crossfade_time = 0.5f;
  public bool is_disabled = true;
  public System.Collections.Generic.List<GoalieAnimSettingsBase> m_save_options;
  
  public float GetAnimSpeed(float skill_progress)
  {
    // Mathf.Lerp clamps skill_progress to 0..1: with min 1 and max 1.5, progress 0.4 gives 1.2,
    // and progress 2 gives 1.5.
    return UnityEngine.Mathf.Lerp(this.m_min_anim_speed, this.m_max_anim_speed, skill_progress);
  }
}
