/*
 * Holds one snapshot of 22 player positions plus a flipped flag. ResetFrame lays out the default
 * formation, and SetPlayerPos then overwrites single slots, with home players in indices 0 to 10
 * and away players in 11 to 21.
 */
using UnityEngine;

[System.Serializable]
public class MatchSimulatorFrame
{
    /// <summary>
    /// ResetFrame copies these entries by index, so the table must keep at least 22 entries.
    /// </summary>
    public static readonly Vector3[] m_default_frame_positions = new Vector3[]
        {
            new Vector3(-47, 0, 0),

            (new Vector3(-32, 0, 27)),
            (new Vector3(-34,0 ,13)),
            (new Vector3(-34, 0,-13)),
            (new Vector3(-32, 0, -27)),

            (new Vector3(-16, 0, 24)),
            (new Vector3(-18,0, 11)),
            (new Vector3(-18, 0,-11)),
            (new Vector3(-16,0, -24)),

            (new Vector3(-7, 0,7)),
            (new Vector3(-7, 0,-7)),

            (new Vector3(47, 0, 0)),
            (new Vector3(32, 0,-27)),
            (new Vector3(34, 0, -13)),
            (new Vector3(34, 0, 13)),
            (new Vector3(32 ,0 ,27)),

            (new Vector3(16, 0 ,-24)),
            (new Vector3(18 ,0 ,-11)),
            (new Vector3(18,0,11)),
            (new Vector3(16,0,24)),

            (new Vector3(7 ,0,-7)),
            (new Vector3(7 , 0, 7))
        };

    [HideInInspector]
    public Vector3[] m_player_positions;

    [HideInInspector]
    public bool m_flipped;


    public void ResetFrame()
    {
        // Reallocates only when the array is missing or not exactly 22 long, so an existing
        // 22-slot array is reused and overwritten in place.
        if (m_player_positions == null || m_player_positions.Length != 22)
            m_player_positions = new Vector3[22];

        for (int i = 0; i < 22; ++i)
            m_player_positions[i] = m_default_frame_positions[i];
    }

    public void SetPlayerPos(PLAYER_POSITIONS player_pos, bool is_home_team, Vector3 world_position)
    {
        // Does nothing on a frame whose array was never created, so ResetFrame has to run first.
        if (m_player_positions == null)
            return;

        // Away slots are offset by 11, e.g. position 3 with is_home_team false writes index 14.
        m_player_positions[(int)player_pos + (is_home_team ? 0 : 11)] = world_position;
    }
}
