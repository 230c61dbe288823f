/*
 * Fetches the remote config from Parse inside a coroutine, then checks whether this build's
 * version is current and whether maintenance mode should block the user. It posts a status message
 * to the init view and, when a callback is given, reports whether startup may continue. In the
 * editor, the version check is skipped and the callback result is true. The static getters read
 * typed values from the current config, falling back to defaults.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Parse;
using System;

public class ConfigData : MonoSingleton<ConfigData> 
{
	private void Awake()
	{
		Instance = this;
	}

	public IEnumerator FetchConfigDataFromServer(System.Action<bool> taskSuccessful = null)
	{
		var task = ParseConfig.GetAsync();

		// Polls the task once per frame until it has finished, failed or been cancelled.
		while (!task.IsFaulted && !task.IsCanceled && !task.IsCompleted)
			yield return null;

		if (task.IsFaulted || task.IsCanceled)
		{
			Debug.LogError("Parse: Failed to get config");
		}
		else 
		{
			Debug.Log("Parse: Successfully got config");
			string configVersionID = GetConfigData<string>("versionID", string.Empty);
			bool isMaintenanceModeEnabled = GetConfigData<bool>("isMaintenanceModeEnabled", false);

			string bundleVersion = BundleVersionUtil.BundleVersion;

			// Versions compare part by part as numbers, so 2.10 is newer than 2.7.9. Both strings
			// must therefore be two to four dot-separated numbers, or Version throws.
			bool isClientUpToDate = new Version(bundleVersion) >= new Version(configVersionID);

			if (isMaintenanceModeEnabled)
			{
				// In maintenance mode, an admin lookup decides the outcome: only non-admins see
				// the maintenance error. The callback reports true only for an admin who is up to
				// date, or when running in the editor.
				StartCoroutine(ParseManager.Instance.GetIfCurrentUserIsAdmin((isCurrentUserAdmin) => 
				{
					SetInitViewStatus(isClientUpToDate, isMaintenanceModeEnabled && !isCurrentUserAdmin, configVersionID);
					if (taskSuccessful != null)
						taskSuccessful(!task.IsFaulted && !task.IsCanceled && (Application.isEditor || isMaintenanceModeEnabled && isCurrentUserAdmin && isClientUpToDate));
				}));
			}
			else
			{
				// Outside maintenance mode, success requires only that the client is up to date,
				// or that it is running in the editor.
				SetInitViewStatus(isClientUpToDate, isMaintenanceModeEnabled, configVersionID);
				if (taskSuccessful != null)
					taskSuccessful(!task.IsFaulted && !task.IsCanceled && (Application.isEditor || !isMaintenanceModeEnabled && isClientUpToDate));
			}
		}
	}

	private void SetInitViewStatus(bool isClientUpToDate, bool isMaintenanceModeEnabled, string configVersionID)
	{
		// An out-of-date client is reported before maintenance mode, and the version check does
		// not apply in the editor.
		if (!Application.isEditor && !isClientUpToDate)
		{
			ParseManager.SetInitViewStatus("Update required. Please update to v" + configVersionID, InitView.StatusType.Error);
		}
		else if (isMaintenanceModeEnabled)
		{
			ParseManager.SetInitViewStatus("App is in maintenance mode", InitView.StatusType.Error);
		}
		else
		{
			ParseManager.SetInitViewStatus("Get Config Successful", InitView.StatusType.Successful);		
		}	
	}

	/// <summary>
	/// Does nothing before the singleton exists, and starts the fetch without a callback, so only
	/// the status text reflects the result.
	/// </summary>
	public static void RefreshConfigData()
	{
		if (IsInitialized)
		{
			Instance.StartCoroutine(ConfigData.Instance.FetchConfigDataFromServer());
		}
	}

	/// <summary>
	/// The default is returned both when the key is absent and when its stored value is null.
	/// </summary>
	public static T GetConfigData<T>(string key, T defaultValue)
	{
		T data;
		return Parse.ParseConfig.CurrentConfig.TryGetValue<T>(key , out data) && data != null ?
			data : defaultValue;
	}

	/// <summary>
	/// Reads from the "matchChanceSettings" dictionary in the current config, and returns the
	/// default until the singleton is initialised.
	/// </summary>
	public static T GetMC<T>(string key, T defaultValue)
	{
		if (!IsInitialized)
			return defaultValue;

		return GetValue<T>(Parse.ParseConfig.CurrentConfig.Get<Dictionary<string, object>>("matchChanceSettings"), key, defaultValue);
	}

	public static T GetValue<T>(Dictionary<string, object> dictionary, string key, T defaultValue)
	{
		object value;
		if (!dictionary.TryGetValue(key, out value))
		{
			Debug.LogError("Config: Could not find " + key + " so reverting to default value ( " + defaultValue + " )");
			return defaultValue;
		}
		// Converts the stored number to the requested type, so a stored 3 requested as float
		// becomes 3f. Values that cannot be converted make ChangeType throw.
		var newValue = Convert.ChangeType(value, typeof(T));
		return (T)newValue;
	}
}
