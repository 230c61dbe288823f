// Stand-in for the Facebook Unity SDK (FB, FBResult, Facebook.HttpMethod): signs in one local test account.
using System;
using UnityEngine;

namespace Facebook {
	public enum HttpMethod {
		GET
	}
}

public delegate void FacebookDelegate(FBResult result);

public class FBResult {
	public FBResult(string error = null) {
		Error = error;
	}

	public string Error { get; private set; }
	public Texture2D Texture { get; set; }
}

public static class FB {
	private const string LoggedInKey = "FB_StandIn_LoggedIn";
	private const string ExpiresAtKey = "FB_StandIn_ExpiresAt";
	private const string TestUserId = "fb_test_user_1";
	private const string TestAccessToken = "fb_test_access_token_1";

	private static bool s_initialized;

	static FB() {
		Engine.ResetHooks += () => { s_initialized = false; };
	}

	public static bool IsInitialized { get { return s_initialized; } }

	// The session outlives the program, as on a device: it is kept in PlayerPrefs.
	public static bool IsLoggedIn { get { return PlayerPrefs.GetInt(LoggedInKey, 0) == 1; } }

	public static string UserId { get { return IsLoggedIn ? TestUserId : ""; } }

	public static string AccessToken { get { return IsLoggedIn ? TestAccessToken : ""; } }

	public static DateTime AccessTokenExpiresAt {
		get {
			if (!IsLoggedIn) return DateTime.MinValue;
			long ticks;
			string stored = PlayerPrefs.GetString(ExpiresAtKey, "");
			return long.TryParse(stored, out ticks) ? new DateTime(ticks, DateTimeKind.Utc) : DateTime.MinValue;
		}
	}

	/// <summary>
	/// Finishes at once and ignores onHideUnity and authResponse; the SDK's Init loads
	/// asynchronously and calls back later.
	/// </summary>
	public static void Init(Action onInitComplete, Action<bool> onHideUnity = null, string authResponse = null) {
		s_initialized = true;
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope = "", FacebookDelegate callback = null) {
		// Login always succeeds and ignores scope; the SDK shows a dialog the user can cancel.
		PlayerPrefs.SetInt(LoggedInKey, 1);
		PlayerPrefs.SetString(ExpiresAtKey, DateTime.UtcNow.AddDays(60).Ticks.ToString());
		PlayerPrefs.Save();
		Debug.Log("FB: logged in " + TestUserId);
		if (callback != null) {
			callback(new FBResult());
		}
	}

	public static void Logout() {
		PlayerPrefs.DeleteKey(LoggedInKey);
		PlayerPrefs.DeleteKey(ExpiresAtKey);
		PlayerPrefs.Save();
	}

	// Answers a picture request ("/me/picture...") with a blank texture.
	public static void API(string query, Facebook.HttpMethod method, FacebookDelegate callback) {
		if (callback == null) return;
		if (!IsLoggedIn) {
			callback(new FBResult("not logged in"));
			return;
		}
		// The game asks only for the profile picture.
		FBResult result = new FBResult();
		// Any query and method get a blank texture; the SDK makes a Graph API request.
		result.Texture = new Texture2D(QueryInt(query, "width", 50), QueryInt(query, "height", 50));
		callback(result);
	}

	private static int QueryInt(string query, string name, int fallback) {
		int value;
		int q = query.IndexOf('?');
		if (q < 0) return fallback;
		foreach (string part in query.Substring(q + 1).Split('&')) {
			string[] pair = part.Split('=');
			if (pair.Length == 2 && pair[0] == name && int.TryParse(pair[1], out value) && value > 0) return value;
		}
		return fallback;
	}
}
