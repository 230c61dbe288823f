/*
 * Overlay for in-match debug tools: a button toggling a contents panel, a main-menu button, and a
 * toggle for a label with the current chance name. It follows MatchChanceManager events: on start
 * it shows the debug button only for the debug database and fills in the chance name; on finish it
 * hides the name and, outside debug mode, hides the button and closes the panel. m_isVisible and
 * m_isChanceNameDisplayable hold the toggle states between these events.
 */
using UnityEngine;

public class DebugView : MonoBehaviour
{
    [SerializeField] private UIButton m_debugMenuButton;
    [SerializeField] private UIButton m_mainMenuButton;
    [SerializeField] private UIButton m_toggleChanceNameButton;
    [SerializeField] private UILabel m_sceneName;
    [SerializeField] private GameObject m_contentsGO;

    private GameObject m_debugMenuButtonGO;
    private bool m_isVisible;
    private bool m_isChanceNameDisplayable;

    private void Awake()
    {
        m_debugMenuButtonGO = m_debugMenuButton.gameObject;
    }

    private void Start()
    {

        // Without an initialized ParseManager the name toggle starts off.
        if (ParseManager.IsInitialized)
        {
            m_isChanceNameDisplayable = ParseManager.Instance.IsUsingDebugDB;
        }

        EventDelegate.Add(m_debugMenuButton.onClick, HandleDebugMenuButtonClicked);
        EventDelegate.Add(m_mainMenuButton.onClick, HandleMainMenuButtonClicked);
        EventDelegate.Add(m_toggleChanceNameButton.onClick, HandleToggleChanceNameButtonClicked);
        MatchChanceManager.Instance.MatchChanceStarted += HandleMatchChanceStarted;
        MatchChanceManager.Instance.MatchChanceFinished += HandleMatchChanceFinished;
    }

    private void OnDestroy()
    {
        EventDelegate.Remove(m_debugMenuButton.onClick, HandleDebugMenuButtonClicked);
        EventDelegate.Remove(m_mainMenuButton.onClick, HandleMainMenuButtonClicked);
        EventDelegate.Remove(m_toggleChanceNameButton.onClick, HandleToggleChanceNameButtonClicked);
        MatchChanceManager.Instance.MatchChanceStarted -= HandleMatchChanceStarted;
        MatchChanceManager.Instance.MatchChanceFinished -= HandleMatchChanceFinished;
    }

    private void HandleDebugMenuButtonClicked()
    {
        ToggleContents();
    }

    private void HandleMainMenuButtonClicked()
    {
        GameData.Instance.ReturnToMainMenuScene();
    }

    void HandleToggleChanceNameButtonClicked()
    {
        m_isChanceNameDisplayable = !m_isChanceNameDisplayable;
        // Takes effect at once, mid-chance as well.
        NGUITools.SetActiveSelf(m_sceneName.cachedGameObject, m_isChanceNameDisplayable);
    }

    void HandleMatchChanceStarted()
    {
        // The debug menu button is shown at each chance start only when the debug database is in
        // use.
        NGUITools.SetActiveSelf(m_debugMenuButtonGO, ParseManager.Instance.IsUsingDebugDB);
        if (m_isChanceNameDisplayable)
        {
            NGUITools.SetActiveSelf(m_sceneName.cachedGameObject, true);
        }

        m_sceneName.text = MatchChanceManager.Instance.m_chance_name;
    }

    void HandleMatchChanceFinished(bool goalScored)
    {
        if (m_isChanceNameDisplayable)
        {
            NGUITools.SetActiveSelf(m_sceneName.cachedGameObject, false);
        }

        if (!GameData.IsDebugMode)
        {
            NGUITools.SetActiveSelf(m_debugMenuButtonGO, false);
            // Clears m_isVisible with the panel so the next toggle opens it again.
            if (m_contentsGO.activeInHierarchy)
            {
                m_isVisible = false;
                NGUITools.SetActiveSelf(m_contentsGO, false);
            }
        }
    }

    private void ToggleContents()
    {
        m_isVisible = !m_isVisible;
        NGUITools.SetActiveSelf(m_contentsGO, m_isVisible);
    }
}
