/*
 * Records a player's pose and animation playback point at one moment along a path; LogData prints
 * the time, the position to four significant digits and the animation time.
 */
using UnityEngine;

[System.Serializable]
public struct PlayerPathFrameData
{
    public float m_time;
    public Vector3 m_position;
    public Quaternion m_rotation;
    public string m_animation_name;
    public float m_animation_time;

    public void LogData()
    {
        Debug.Log("time : " + m_time + ", pos : " + m_position.ToString("G4") + ", anim_time : " + m_animation_time);
    }
}
