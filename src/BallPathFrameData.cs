/*
 * Holds one timed ball position and converts it to and from a JSON object keyed "time" and
 * "position".
 */
using UnityEngine;
using Boomlagoon.JSON;

[System.Serializable]
public class BallPathFrameData {

    public float m_time;
    public Vector3 m_position;

    public JSONValue ToJSON() {
        JSONObject json_data = new JSONObject();
        json_data["time"] = m_time;
        json_data["position"] = m_position.ToJSON();
        return new JSONValue(json_data);
    }

    public void ImportJSON(JSONObject json_data) {
        m_time = (float)json_data["time"].Number;
        m_position = Helper.ToVector3(json_data["position"]);
    }

}
