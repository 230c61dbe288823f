/*
 * Switches the tester between the team editor panel and the match simulation panel. Each button
 * activates one panel and deactivates the other, so after either click only one is shown. The
 * click handlers are added in Start and removed in OnDestroy.
 */
using UnityEngine;

public class MatchStateTesterView : MonoBehaviour 
{
	[SerializeField] private UIPanel m_teamEditorPanel;
	[SerializeField] private UIPanel m_matchStateSimViewerPanel;
	[SerializeField] private UIButton m_goToMatchSimButton;
	[SerializeField] private UIButton m_goToTeamEditorButton;

	void Start()
	{
		EventDelegate.Add(m_goToMatchSimButton.onClick, HandleGoToMatchSimClicked);
		EventDelegate.Add(m_goToTeamEditorButton.onClick, HandleGoToTeamEditorButtonClicked);
	}

	void OnDestroy()
	{
		EventDelegate.Remove(m_goToMatchSimButton.onClick, HandleGoToMatchSimClicked);
		EventDelegate.Remove(m_goToTeamEditorButton.onClick, HandleGoToTeamEditorButtonClicked);
	}

	private void HandleGoToTeamEditorButtonClicked ()
	{
		NGUITools.SetActiveSelf(m_teamEditorPanel.cachedGameObject, true);
		NGUITools.SetActiveSelf(m_matchStateSimViewerPanel.cachedGameObject, false);
	}

	private void HandleGoToMatchSimClicked ()
	{
		NGUITools.SetActiveSelf(m_teamEditorPanel.cachedGameObject, false);
		NGUITools.SetActiveSelf(m_matchStateSimViewerPanel.cachedGameObject, true);
	}
}
