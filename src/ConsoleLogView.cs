using UnityEngine;

/// <summary>
/// The console log.
/// </summary>
public class ConsoleLogView : MonoBehaviour
{
	[SerializeField]
	private UILabel m_ConsoleLogText;
	[SerializeField]
	private UIButton m_ClearLogButton;
	[SerializeField]
	private UIButton m_RefreshLogButton;
	/// <summary>
	/// When false, the text changes only through the refresh button or ClearLog.
	/// </summary>
	public bool m_auto_update_log = true;

	/// <summary>
	/// Called at the start of the game before the first frame runs.
	/// </summary>
	private void Start()
	{
		// Set the text on the console if it's active, otherwise disable the component
		if(GameData.ConsoleActive)
		{
			// A public method, so it can also be called directly to pull the current log.
			RefreshLog();
		}
		else
		{
			// Returns before subscribing, so a hidden console never receives log updates.
			gameObject.SetActive(false);
			return;
		}
	
		// Listen for changes to the debug log 
		GameData.LogTextChanged += LogChanged;

		EventDelegate.Add(m_ClearLogButton.onClick, ClearLog);
		EventDelegate.Add(m_RefreshLogButton.onClick, RefreshLog);
	}

	/// <summary>
	/// Handles cleanup when this instance is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		// Stop listening for changes to the debug log 
		GameData.LogTextChanged -= LogChanged;

		// Remove the button listeners
		EventDelegate.Remove(m_ClearLogButton.onClick, ClearLog);
		EventDelegate.Remove(m_RefreshLogButton.onClick, RefreshLog);
	}

	/// <summary>
	/// Clears the log.
	/// </summary>
	private void ClearLog()
	{
		// Clear the log data
		GameData.ClearLog();

		// Clear the log text
		m_ConsoleLogText.text = string.Empty;
	}

	/// <summary>
	/// Logs the changes.
	/// </summary>
	private void LogChanged()
	{
		// Update the display
		if(m_auto_update_log)
			RefreshLog();
	}

	/// <summary>
	/// Refreshes the log display.
	/// </summary>
	public void RefreshLog()
	{
		// Set the log text
		m_ConsoleLogText.text = GameData.DebugLogText;
	}
}
