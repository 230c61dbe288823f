/*
 * One scripted kick: BallManager waits m_time_delay game seconds after the previous kick, then
 * sets the ball's velocity to m_kick_velocity along m_kick_direction.
 */
using UnityEngine;
using Boomlagoon.JSON;

[System.Serializable]
public class BallPathState {
    public float m_time_delay = 0.0f;
    public Vector3 m_kick_direction;
    public float m_kick_velocity;

    public void ImportFromJSON(JSONObject json_data) {
        m_time_delay = (float)json_data["time_delay"].Number;
        m_kick_direction = Helper.ToVector3(json_data["kick_direction"]);
        m_kick_velocity = (float)json_data["kick_velocity"].Number;
    }
}
