/*
 * Serializable tuning for one action animation clip: distance covered, how that distance builds up
 * over the clip, lead-in and playback speed limits, and an exit direction override.
 */
using UnityEngine;

[System.Serializable]
public class ActionAnimationSettings
{
    public AnimationClip m_clip;
    public float m_distance_covered = 3.167f; // in meters
    public AnimationCurve m_distance_progression;
    public float m_min_lead_in_movement_speed;
    public float m_max_lead_in_movement_speed;
    public float m_min_speed = 0.9f;
    public float m_max_speed = 1.2f;
    public Vector3 m_direction_anim_exit_override;

    public float EndDistance
    {
        get
        {
            // Samples the curve just before its end and never lets the factor fall below 1. For
            // example, a curve ending at 0.5 still gives the default 3.167.
            float val = m_distance_progression.Evaluate(0.99f);

            if (val < 1)
                val = 1;

            return m_distance_covered * val;
        }
    }
}
