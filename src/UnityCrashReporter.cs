using UnityEngine;
using UnityEngine.CrashLog;

/// <summary>
/// Handles the setup of Unity crash reporting for the current database environment
/// </summary>
public class UnityCrashReporter : MonoBehaviour
{
	[SerializeField]
	private string m_stagingKey;
	[SerializeField]
	private string m_betaKey;
	[SerializeField]
	private string m_liveKey;

	/// <summary>
	/// Each database environment reports under its own key, so crashes are grouped by environment.
	/// </summary>
	private void Start()
	{
		string applicationKey = string.Empty;

		// An environment other than these three leaves the key empty, and it is still passed to
		// Init.
		switch (MonoSingleton<ParseManager>.Instance.CurrentDatabaseEnvironment)
		{
		case ParseManager.DatabaseEnvironment.Staging:
			applicationKey = m_stagingKey;
			break;
		case ParseManager.DatabaseEnvironment.Beta:
			applicationKey = m_betaKey;
			break;
		case ParseManager.DatabaseEnvironment.Live:
			applicationKey = m_liveKey;
			break;
		}

		// Call the initialise method.
		CrashReporting.Init(applicationKey, BundleVersionUtil.BundleVersion, string.Empty);
	}
}
