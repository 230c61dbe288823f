/*
 * Starts Unity Analytics with one of three inspector-set keys, chosen by the database environment
 * that the ParseManager singleton reports. Afterwards, TrackEvent forwards named custom events
 * with their data to that SDK.
 */
using UnityEngine;
using Parse;
using System.Collections.Generic;
using UnityEngine.Cloud.Analytics;

public class AnalyticsManager : MonoBehaviour {

	#region Inspector Variables
	[SerializeField]
	private string m_stagingKey;

	[SerializeField]
	private string m_betaKey;

	[SerializeField]
	private string m_liveKey;
	#endregion

	#region Unity Methods
	private void Start()
	{
		// If the environment matches none of the three cases below, the key stays empty.
		string gameAnalyticsKey = string.Empty;

		switch (MonoSingleton<ParseManager>.Instance.CurrentDatabaseEnvironment)
		{
			case ParseManager.DatabaseEnvironment.Staging:
				gameAnalyticsKey = m_stagingKey;
				break;

			case ParseManager.DatabaseEnvironment.Beta:
				gameAnalyticsKey = m_betaKey;
				break;

			case ParseManager.DatabaseEnvironment.Live:
				gameAnalyticsKey = m_liveKey;
				break;
		}

		UnityAnalytics.StartSDK(gameAnalyticsKey);
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// This is static, so callers need no reference to the component, but events only reach an SDK
	/// that Start has initialised.
	/// </summary>
	public static void TrackEvent(string eventName, Dictionary<string, object> eventData)
	{
		UnityAnalytics.CustomEvent(eventName, eventData);
	}
	#endregion
}
