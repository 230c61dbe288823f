/*
 * Stores animation settings for player movement and actions in one scene-wide component. It holds
 * a MovementAnimationSettings list, many ActionAnimationSettings entries (often in left and right
 * pairs) and movement speed limits. Awake publishes the component through the static Instance
 * property that other code reads. The settings fields are public but hidden from Unity's default
 * inspector, and their values are still serialized with the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerAnimationSettingsManager : MonoBehaviour
{
    /// <summary>
    /// Movement setups are kept as a list, unlike the single action entries below, so several can
    /// be held at once.
    /// </summary>
    [HideInInspector]
    public List<MovementAnimationSettings> m_movement_anim_setups;
    [HideInInspector]
    public ActionAnimationSettings m_side_foot_kick_setup;
    [HideInInspector]
    public ActionAnimationSettings m_lob_kick_setup;
    [HideInInspector]
    public ActionAnimationSettings m_strike_kick_setup;
    /// <summary>
    /// Each lefty or righty variant is its own entry, so both sides of a pair need their own setup.
    /// </summary>
    [HideInInspector]
    public ActionAnimationSettings m_strike_kick_lefty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_strike_kick_and_stop_lefty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_strike_kick_and_stop_righty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_standingUp_tackle_setup;
    [HideInInspector]
    public ActionAnimationSettings m_sliding_tackle_setup;
    [HideInInspector]
    public ActionAnimationSettings m_sliding_tackle_lefty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_sliding_tackle_righty_setup;

    [HideInInspector]
    public ActionAnimationSettings m_control_chest;
    [HideInInspector]
    public ActionAnimationSettings m_control_stepover_finesse_lefty;
    [HideInInspector]
    public ActionAnimationSettings m_control_stepover_finesse_righty;

    [HideInInspector]
    public ActionAnimationSettings m_header_diving;

    [HideInInspector]
    public ActionAnimationSettings m_pass_cross_running_lefty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_pass_cross_running_righty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_pass_short_mid_lefty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_pass_short_mid_righty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_pass_stationary_short_inside_lefty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_pass_stationary_short_inside_righty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_pass_short_lefty_setup;
    [HideInInspector]
    public ActionAnimationSettings m_pass_short_righty_setup;

    [HideInInspector]
    public ActionAnimationSettings m_jump_over_tackle;
    [HideInInspector]
    public ActionAnimationSettings m_jump_over_tackle_mirror;

    [HideInInspector]
    public ActionAnimationSettings m_wall_jump_nads;

    [HideInInspector]
    public ActionAnimationSettings m_wall_step_left;
    [HideInInspector]
    public ActionAnimationSettings m_wall_step_right;

    [HideInInspector]
    public ActionAnimationSettings m_walk_sideways_fast_left;
    [HideInInspector]
    public ActionAnimationSettings m_walk_sideways_fast_right;

    [HideInInspector]
    public ActionAnimationSettings m_dribble_touch_lefty;
    [HideInInspector]
    public ActionAnimationSettings m_dribble_touch_righty;

    // jock'y animations
    [HideInInspector]
    public ActionAnimationSettings m_jocky_right;
    [HideInInspector]
    public ActionAnimationSettings m_jocky_left;
    [HideInInspector]
    public ActionAnimationSettings m_defensive_header;

    /// <summary>
    /// These defaults hold only until serialized values replace them. MinSpeed and MaxSpeed read
    /// these fields on every call, so changes made at runtime take effect at once.
    /// </summary>
    [HideInInspector]
    public float m_min_movement_speed = 0.5f;
    [HideInInspector]
    public float m_max_movement_speed = 6f;

    /// <summary>
    /// Turn 180 stuff
    /// </summary>
    [HideInInspector]
    public ActionAnimationSettings m_turn_180_left_walking_setup;
    [HideInInspector]
    public ActionAnimationSettings m_turn_180_right_walking_setup;
    /// <summary>
    /// Running turns are stored apart from walking turns, so each has its own settings.
    /// </summary>
    [HideInInspector]
    public ActionAnimationSettings m_turn_180_left_running_setup;
    [HideInInspector]
    public ActionAnimationSettings m_turn_180_right_running_setup;
    /// <summary>
    /// WallJump Turn settings
    /// </summary>
    [HideInInspector]
    public ActionAnimationSettings m_wall_jump_turn180_left;
    [HideInInspector]
    public ActionAnimationSettings m_wall_jump_turn180_right;

    [HideInInspector]
    public ActionAnimationSettings m_idle_to_defensive;

    private static PlayerAnimationSettingsManager m_instance;
    /// <summary>
    /// This is null until an instance's Awake runs, and with several instances the last Awake to
    /// run wins. Reading it from another component's Awake may give null, because Unity does not
    /// fix the Awake order across objects.
    /// </summary>
    public static PlayerAnimationSettingsManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Minimum speed
    /// </summary>
    public float MinSpeed
    {
        get { return m_min_movement_speed; }
    }

    /// <summary>
    /// Max speed we can run at
    /// </summary>
    public float MaxSpeed
    {
        get { return m_max_movement_speed; }
    }

    /// <summary>
    /// Setup an instance
    /// </summary>
    void Awake()
    {
        // Setting the static reference in Awake rather than Start makes it available to other
        // components' Start methods.
        m_instance = this;
    }
}
