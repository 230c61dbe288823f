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

	#endregion
}
