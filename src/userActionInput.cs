/*
 * Serializable record of one shot attempt: user, device, timestamp, match chance id, execution
 * time, ball start and target, speed and curl, and goalie pose, target pose and skill, plus
 * submitted and marked flags. ExportData and ImportData map these fields to JSON keys and back,
 * using Helper to convert vectors and quaternions. AddShotData fills in the shot fields and then
 * fires OnShotDataAdded.
 */
using System;
using UnityEngine;
using Boomlagoon.JSON;

[Serializable]
public class UserActionInput
{
	#region Public Methods
	public UserActionInput(){
	}
    /// <summary>
    /// Builds the record directly from JSON by running ImportData on it.
    /// </summary>
    public UserActionInput(JSONObject actionInputJSON)
    {
        ImportData(actionInputJSON);
    }
    #endregion

    #region Public Variables
	public string m_userId = string.Empty;
	public string m_userDeviceName = string.Empty;
	public string m_timeStamp = string.Empty;
    #endregion

    #region Public Variables
	public bool m_submittedToServer;
	public bool m_marked = false;
    public string m_matchChanceId = string.Empty;
	/// <summary>
	/// Stays -1 unless it is set or imported.
	/// </summary>
	public float m_executionTime = -1;
    public Vector3 m_ballPosition;
    public Vector3 m_targetPoint;
    public float m_shotSpeed;
    public float m_shotCurlAngle;
    public Vector3 m_goaliePosition;
    public Quaternion m_goalieRotation;
    public float m_goalieSkill;
    public Vector3 m_goalieTargetPosition;
    public Quaternion m_goalieTargetRotation;
    #endregion

	#region Public Methods
	/// <summary>
	/// Listener called after AddShotData has stored all four shot values; a null value means no
	/// listener.
	/// </summary>
	public System.Action OnShotDataAdded
	{
		get; set;
	}

    public void AddShotData(Vector3 ball_pos, Vector3 target_point, float shot_speed, float shot_curl)
    {
        m_ballPosition = ball_pos;
        m_targetPoint = target_point;
        m_shotSpeed = shot_speed;
        m_shotCurlAngle = shot_curl;

        if (OnShotDataAdded != null)
        {
            OnShotDataAdded();
        }
    }
    public JSONObject ExportData()
    {
        JSONObject jsonObject = new JSONObject();
        jsonObject["userID"] = m_userId;
        jsonObject["deviceName"] = m_userDeviceName;
        jsonObject["timeStamp"] = m_timeStamp;
        jsonObject["submittedToServer"] = m_submittedToServer;
        jsonObject["marked"] = m_marked;
        jsonObject["matchChanceId"] = m_matchChanceId;
        jsonObject["executionTime"] = m_executionTime;

        jsonObject["ballPosition"] = Helper.ToJSON(m_ballPosition);
        jsonObject["targetPoint"] = Helper.ToJSON(m_targetPoint);
        jsonObject["shotSpeed"] = m_shotSpeed;
        jsonObject["shotCurlAngle"] = m_shotCurlAngle;
        jsonObject["goaliePosition"] = Helper.ToJSON(m_goaliePosition);
        jsonObject["goalieRotation"] = Helper.ToJSON(m_goalieRotation);
        jsonObject["goalieSkill"] = m_goalieSkill;
        jsonObject["goalieTargetPosition"] = Helper.ToJSON(m_goalieTargetPosition);
        jsonObject["goalieTargetRotation"] = Helper.ToJSON(m_goalieTargetRotation);

        return jsonObject;
    }

    public void ImportData(JSONObject json_data)
    {
        m_userId = json_data["userID"].Str; 
        // Only deviceName and marked are checked for presence; every other key is read directly,
        // and submittedToServer is not read, so it keeps its current value.
        if (json_data.Has("deviceName")) m_userDeviceName = json_data["deviceName"].Str;
        m_timeStamp = json_data["timeStamp"].Str;
        if (json_data.Has("marked")) m_marked = json_data["marked"].Boolean;
        m_matchChanceId = json_data["matchChanceId"].Str;
        // JSON numbers are read as double and narrowed to float.
        m_executionTime = (float)json_data["executionTime"].Number;
            
        m_ballPosition = Helper.ToVector3(json_data["ballPosition"]);
        m_targetPoint = Helper.ToVector3(json_data["targetPoint"]);
        m_shotSpeed = (float)json_data["shotSpeed"].Number;
        m_shotCurlAngle = (float)json_data["shotCurlAngle"].Number;
        m_goaliePosition = Helper.ToVector3(json_data["goaliePosition"]);
        // Rotations are passed to JSONtoQuaternion as the nested object via Obj, while vectors
        // hand the JSON value itself to ToVector3.
        m_goalieRotation = Helper.JSONtoQuaternion(json_data["goalieRotation"].Obj);
        m_goalieSkill = (float)json_data["goalieSkill"].Number;
        m_goalieTargetPosition = Helper.ToVector3(json_data["goalieTargetPosition"]);
        m_goalieTargetRotation = Helper.JSONtoQuaternion(json_data["goalieTargetRotation"].Obj);
    }
	#endregion
}
