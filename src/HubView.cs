/*
 * Switches between hub list views from two sets of buttons and returns to the team screen on exit.
 * m_hubListViews, m_hubListButtons and m_hubToggleButtons are matched by index: the clicked
 * button's position in its array picks the view, and the list button at that view's index is the
 * one highlighted. Activating a view's GameObject runs its OnEnable, which is where a list such as
 * FixturesView starts loading.
 */
using UnityEngine;
using System;

public class HubView : MonoBehaviour
{
    [SerializeField]
    HubListView[] m_hubListViews;
    [SerializeField]
    UIButton[] m_hubListButtons;
    [SerializeField]
    UIButton[] m_hubToggleButtons;
    [SerializeField]
    UIButton m_exitButton;
    [SerializeField]
    Color m_selectedViewButtonColor;
    [SerializeField]
    Transform m_SelecteViewGradientTrans;

    HubListView m_currentView;

    void Start()
    {
        foreach (UIButton button in m_hubListButtons)
        {
            EventDelegate.Add(button.onClick, HandleHubListButtonClicked);
        }

        foreach (UIButton button in m_hubToggleButtons)
        {
            EventDelegate.Add(button.onClick, HandleHubToggleButtonClicked);
        }

        EventDelegate.Add(m_exitButton.onClick, HandleExitButtonClicked);
    }

    void OnDestroy()
    {
        foreach (UIButton button in m_hubListButtons)
        {
            EventDelegate.Remove(button.onClick, HandleHubListButtonClicked);
        }

        foreach (UIButton button in m_hubToggleButtons)
        {
            EventDelegate.Remove(button.onClick, HandleHubToggleButtonClicked);
        }

        EventDelegate.Remove(m_exitButton.onClick, HandleExitButtonClicked);
    }

    void HandleHubListButtonClicked()
    {
        SwitchView(m_hubListViews[Array.IndexOf(m_hubListButtons, UIButton.current)]);
    }

    void SwitchView(HubListView hubListToActivate)
    {
        // Selecting the view already shown does nothing, so its list is not cleared and reloaded.
        if (!hubListToActivate.isActiveAndEnabled)
        {
            for (int i = 0; i < m_hubListViews.Length; ++i)
            {
                // Only the stored current view is cleared, unhighlighted and deactivated. On the
                // first switch it is still null and nothing matches.
                if (m_hubListViews[i] == m_currentView)
                {
                    m_hubListButtons[i].defaultColor = Color.black;
                    m_hubListViews[i].ClearList();
                    NGUITools.SetActiveSelf(m_hubListViews[i].gameObject, false);
                }
            }
            var buttonIndicator = m_hubListButtons[Array.IndexOf(m_hubListViews, hubListToActivate)];
            var buttonPos = buttonIndicator.transform.localPosition;

            buttonIndicator.defaultColor = m_selectedViewButtonColor;

            // Moves the selection gradient under the highlighted list button, keeping its x and z
            // but fixing y at 305.
            m_SelecteViewGradientTrans.transform.localPosition = new Vector3(buttonPos.x, 305.0f, buttonPos.z);

            NGUITools.SetActiveSelf(hubListToActivate.gameObject, true);
            m_currentView = hubListToActivate;
        }
    }

    void HandleHubToggleButtonClicked()
    {
        // Toggle clicks are ignored while the fitness view is swapping. Otherwise the side menu
        // elements are hidden before the switch.
        if (!MainMenuManager.Instance.FitnessView.IsSwapping)
        {
            MainMenuManager.Instance.ToggleSideMenuElements(false);
            SwitchView(m_hubListViews[Array.IndexOf(m_hubToggleButtons, UIButton.current)]);
        }
    }

    void HandleExitButtonClicked()
    {
        m_currentView.ClearList();

        foreach (HubListView hubListView in m_hubListViews)
        {
            if (hubListView.isActiveAndEnabled)
            {
                NGUITools.SetActiveSelf(hubListView.gameObject, false);
            }
        }

        MainMenuManager.Instance.CurrentScreen = MainMenuManager.MainMenuScreens.Team;
        MainMenuManager.Instance.ToggleSideMenuElements(true);
    }
}
