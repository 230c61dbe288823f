using UnityEngine;

/// <summary>
/// Handles the FPS counter display toggling.
/// </summary>
public class ToggleFPS : MonoBehaviour
{
	[SerializeField]
	private UIButton m_toggleFPSButton;
	[SerializeField]
	private GameObject m_fpsCounterGameObject;

	/// <summary>
	/// Deactivating here does not stop the rest of Start, so the listener is added either way and
	/// removed in OnDestroy.
	/// </summary>
	private void Start()
	{
		// Activate self if we're not in prod
		NGUITools.SetActiveSelf(gameObject, MonoSingleton<ParseManager>.Instance.IsUsingDebugDB);

		// Menu state button click event listener
		EventDelegate.Add(m_toggleFPSButton.onClick, HandleToggleFPSButtonClicked);
	}

	/// <summary>
	/// called when [destroy].
	/// </summary>
	private void OnDestroy()
	{
		// Menu state button click event listener
		EventDelegate.Remove(m_toggleFPSButton.onClick, HandleToggleFPSButtonClicked);
	}

	/// <summary>
	/// Handles the toggle fps button clicked.
	/// </summary>
	private void HandleToggleFPSButtonClicked ()
	{
		// Toggle the fps
		NGUITools.SetActiveSelf(m_fpsCounterGameObject, !m_fpsCounterGameObject.activeSelf);
	}
}
