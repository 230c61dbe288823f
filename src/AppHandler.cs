/*
 * Persistent object that keeps the session valid. On repeating timers it checks internet
 * reachability and remote config (minimum version and maintenance flag), and on failure it reloads
 * the Init scene and has ParseManager reattach its view and log in again. In the main menu it
 * saves the active team when the app is paused or quit. In the match scene it records the server
 * time as lastActive on pause and saves the unfinished match. On resume it returns to Init if more
 * than five minutes of server time have passed. Escape quits the app.
 */
using UnityEngine;
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine.Advertisements;
using Parse;

public class AppHandler : MonoBehaviour {

	#region Inspector Variables
	[SerializeField]
	private float m_networkCheckMinutesInterval;

	[SerializeField]
	private float m_checkClientValidMinutesInterval;
	#endregion

	#region Unity Methods
	private void Awake()
	{
		// The object survives scene loads, so both timers and the LoadInitScene coroutine keep
		// running after Init is loaded.
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		// The inspector intervals are in minutes, so they are converted to seconds: 0.5 gives a
		// first check after 30 s and then one every 30 s.
		InvokeRepeating("CheckInternetConnection", m_networkCheckMinutesInterval * 60f, m_networkCheckMinutesInterval * 60f);
		InvokeRepeating("CheckClientValid", m_checkClientValidMinutesInterval * 60f, m_checkClientValidMinutesInterval * 60f);
	}

	private void Update()
	{
		if (Input.GetKey(KeyCode.Escape))
		{
			Application.Quit();
		}
	}

	private void OnApplicationPause(bool isPaused)
	{
		// A pause or resume while the shop screen is open or an ad is showing skips this branch,
		// so neither a save nor a reload happens.
		if ((Application.loadedLevelName == "MainMenu") && (MonoSingleton<MainMenuManager>.Instance.CurrentScreen != MainMenuManager.MainMenuScreens.Shop && Advertisement.isShowing == false))
		{
			if (isPaused == true)
			{
				StartCoroutine(MonoSingleton<TeamManager>.Instance.SaveActiveTeam());
			}
			else
			{
				if (MasterAudio.Instance != null)
					MasterAudio.MuteGroup("MainMenuBGMusic");
				
				StartCoroutine(LoadInitScene());
			}
        }
		else if (Application.loadedLevelName == "MatchChanceScene")
		{
			if (isPaused == true)
            {
				// Server time is used so that the resume check compares against the same clock;
				// nothing is saved if the time request fails.
				StartCoroutine(MonoSingleton<ParseManager>.Instance.GetCurrentUTCServerTime((isGetCurrentTimeSuccessful, currentTime) => {
                    if (isGetCurrentTimeSuccessful == true)
                    {
                        ParseUser.CurrentUser["lastActive"] = currentTime;
						StartCoroutine(MonoSingleton<ParseManager>.Instance.SaveCurrentUser());

						// Save the current match
						TeamManager.ActiveTeam.SetIncompleteMatch((int)MonoSingleton<MatchStateController>.Instance.CurrentMinute, MonoSingleton<MatchStateController>.Instance.MatchDetails);
						StartCoroutine(MonoSingleton<TeamManager>.Instance.SaveActiveTeam());
                    }
                }));
            }
            else
            {
				StartCoroutine(MonoSingleton<ParseManager>.Instance.FetchCurrentUserDetails((isGetUserDetailsSuccsseful) => {
                    if (isGetUserDetailsSuccsseful == true && ParseUser.CurrentUser.ContainsKey("lastActive") == true)
                    {
						StartCoroutine(MonoSingleton<ParseManager>.Instance.GetCurrentUTCServerTime((isGetCurrentTimeSuccessful, currentTime) => {
                            if (isGetCurrentTimeSuccessful == true)
                            {
                                // Example: paused at 10:00 and resumed at 10:06 gives 6 > 5, so
                                // the match ticker stops and the app returns to Init; a gap of
                                // exactly 5 minutes stays in the match.
                                if (currentTime.Subtract(ParseUser.CurrentUser.Get<DateTime>("lastActive")).TotalMinutes > 5)
                                {
                                    MonoSingleton<MatchStateController>.Instance.StopTicker();
                                    StartCoroutine(LoadInitScene());
                                }
                            }
                        }));
                    }
                }));
            }
		}
	}

	private void OnApplicationQuit()
	{
		if ((Application.loadedLevelName == "MainMenu") && (MonoSingleton<TeamManager>.Instance != null))
		{
			StartCoroutine(MonoSingleton<TeamManager>.Instance.SaveActiveTeam());
		}
	}
	#endregion

	#region Private Methods
	private void CheckInternetConnection()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			print("Lost internet connection");

			StartCoroutine(LoadInitScene());
		}
	}

	private void CheckClientValid()
	{
		ConfigData.RefreshConfigData();

		// Missing keys fall back to an empty versionID and to maintenance mode off.
		string targetVersionId = ConfigData.GetConfigData<string>("versionID", string.Empty);
		bool isMaintenanceModeEnabled = ConfigData.GetConfigData<bool>("isMaintenanceModeEnabled", false);

		string currentVersion = BundleVersionUtil.BundleVersion;
		// Both versions are compared part by part as numbers, e.g. "2.7.9" is older than "2.10".
		bool isVersionValid = ((new Version(currentVersion) >= new Version(targetVersionId)) == true);

		if ((isVersionValid == false) || (isMaintenanceModeEnabled == true))
		{
			print((isMaintenanceModeEnabled == true) ? "Maintenance mode enabled" : "Version out of date");

			StartCoroutine(LoadInitScene());
		}
	}

	private IEnumerator LoadInitScene()
	{
		Application.LoadLevel("Init");

		// LoadLevel finishes on a later frame, so ParseManager is only touched once the Init scene
		// is in place.
		while (Application.isLoadingLevel == true)
        {
			yield return null;
		}
		
		MonoSingleton<ParseManager>.Instance.ReattachInitView();
		// The login coroutine runs on this persistent object, so the scene change does not stop
		// it.
		StartCoroutine(MonoSingleton<ParseManager>.Instance.WaitForInternetAndLogin());
	}
	#endregion
}
