using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// Small conversions and coroutines shared across the game.
/// </summary>
public static class Helper {
	#region Colours

	/// <summary>
	/// Reads back the text Color.ToString() writes, "RGBA(r, g, b, a)".
	/// </summary>
	public static Color StringToColor(string colorString) {
		string[] parts = colorString.Replace("RGBA(", string.Empty).Replace(")", string.Empty).Split(',');
		return new Color(ParseFloat(parts[0]), ParseFloat(parts[1]), ParseFloat(parts[2]), ParseFloat(parts[3]));
	}

	static float ParseFloat(string s) {
		return float.Parse(s.Trim(), CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Fades the material's colour property to zero alpha over the duration, then calls onComplete.
	/// </summary>
	public static IEnumerator FadeOutMaterial(Material material, float duration, string colorProperty, bool useRealTime = false, Action onComplete = null) {
		Color startColor = material.GetColor(colorProperty);
		float timer = 0f;
		while (timer < duration) {
			timer += useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
			Color c = startColor;
			c.a = Mathf.Lerp(startColor.a, 0f, duration > 0f ? timer / duration : 1f);
			material.SetColor(colorProperty, c);
			yield return null;
		}
		if (onComplete != null) {
			onComplete();
		}
	}

	#endregion

	#region Easing

	/// <summary>
	/// Eased progress for a linear progress t, by TextFx's curves.
	/// </summary>
	public static float GetEaseProgress(EasingEquation equation, float t) {
		return EasingManager.GetEaseProgress(equation, t);
	}

	#endregion

	#region Maths

	/// <summary>
	/// The multiple of interval nearest to value: 260 to the nearest 25 is 250. An interval of 0
	/// leaves the value as it is.
	/// </summary>
	public static int RoundToNearestInterval(int value, int interval) {
		if (interval == 0) {
			return value;
		}
		return Mathf.RoundToInt((float)value / interval) * interval;
	}


	/// <summary>
	/// Each component of v clamped between the same components of min and max.
	/// </summary>
	public static Vector3 Vector3Clamp(Vector3 v, Vector3 min, Vector3 max) {
		return new Vector3(Mathf.Clamp(v.x, min.x, max.x), Mathf.Clamp(v.y, min.y, max.y), Mathf.Clamp(v.z, min.z, max.z));
	}

	/// <summary>
	/// The angle in degrees from a to b, counter-clockwise positive (-180 to 180); its size only
	/// when absolute is set.
	/// </summary>
	public static float AngleDiff(Vector2 a, Vector2 b, bool absolute) {
		float angle = Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * Mathf.Rad2Deg;
		return absolute ? Mathf.Abs(angle) : angle;
	}

	#endregion

	#region Match

	/// <summary>
	/// In the second half the teams change ends: positions and facings turn 180 degrees about the
	/// pitch centre. In the first half they are left as they are.
	/// </summary>
	public static void HalfTimeRotation(Transform transform, bool second_half) {
		if (second_half) {
			transform.position = HalfTimeRotation(transform.position, true);
			transform.rotation = Quaternion.Euler(0f, 180f, 0f) * transform.rotation;
		}
	}

	public static Vector3 HalfTimeRotation(Vector3 position, bool second_half) {
		return second_half ? Quaternion.Euler(0f, 180f, 0f) * position : position;
	}

	/// <summary>
	/// Stops the body: no velocity, no spin, awake for the next kick.
	/// </summary>
	public static void ResetPhysics(Rigidbody rigidbody) {
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		rigidbody.WakeUp();
	}

	public static void SetPhysicsState(Rigidbody rigidbody, RigidbodyPhysicsState state) {
		rigidbody.mass = state.m_mass;
		rigidbody.drag = state.m_drag;
		rigidbody.angularDrag = state.m_angular_drag;
		rigidbody.useGravity = state.m_use_gravity;
	}

	/// <summary>
	/// After delay real seconds, slows game time to GameData's slow-motion scale, or restores it.
	/// </summary>
	public static IEnumerator EnableSlowMotion(float delay, bool enable) {
		float end_time = Time.realtimeSinceStartup + delay;
		while (Time.realtimeSinceStartup < end_time) {
			yield return null;
		}
		GameData.SetTimeScale(enable ? GameData.SLOW_MOTION_TIME_SCALE : 1.0f);
	}

	/// <summary>
	/// Whether Everyplay can record the match on this device.
	/// </summary>
	public static bool IsDeviceSupportedByEveryplay() {
		return Everyplay.IsSupported() && Everyplay.IsRecordingSupported();
	}

	#endregion

	#region JSON

	public static JSONValue ToJSON(this Vector3 v) {
		JSONObject json = new JSONObject();
		json["x"] = v.x;
		json["y"] = v.y;
		json["z"] = v.z;
		return json;
	}

	public static JSONValue ToJSON(this Quaternion q) {
		JSONObject json = new JSONObject();
		json["x"] = q.x;
		json["y"] = q.y;
		json["z"] = q.z;
		json["w"] = q.w;
		return json;
	}

	public static Vector3 ToVector3(this JSONValue json) {
		JSONObject obj = json.Obj;
		return new Vector3((float)obj["x"].Number, (float)obj["y"].Number, (float)obj["z"].Number);
	}

	public static Quaternion JSONtoQuaternion(JSONObject json) {
		return new Quaternion((float)json["x"].Number, (float)json["y"].Number, (float)json["z"].Number, (float)json["w"].Number);
	}


	/// <summary>
	/// A curve from an array of keys, each {"time", "value"} with optional "inTangent" and
	/// "outTangent" (flat when left out).
	/// </summary>
	public static AnimationCurve ToAnimationCurve(JSONArray json) {
		AnimationCurve curve = new AnimationCurve();
		foreach (JSONValue key in json) {
			JSONObject obj = key.Obj;
			float inTangent = obj.Has("inTangent") ? (float)obj["inTangent"].Number : 0f;
			float outTangent = obj.Has("outTangent") ? (float)obj["outTangent"].Number : 0f;
			curve.AddKey(new Keyframe((float)obj["time"].Number, (float)obj["value"].Number, inTangent, outTangent));
		}
		return curve;
	}

	#endregion
}
