/*
 * Serializable named frame sequence with own-half start/end flags and a frame-time multiplier.
 */
using UnityEngine;

[System.Serializable]
public class MatchSimulationPhase
{
    public string m_name;
    public MatchSimulatorFrame[] m_frames;
    public bool m_start_in_own_half;
    public bool m_end_in_own_half;

    public float m_phase_frame_time_factor = 1.0f;
}
