/*
 * Binds one UI button to a main-menu screen: a click sets the MainMenuManager singleton's current
 * screen to the serialized target. Callers can also recolor the button for selection or disable
 * it.
 */
using UnityEngine;

public class MainMenuButtonView : MonoBehaviour 
{
    #region Serialized variables
    [SerializeField] MainMenuManager.MainMenuScreens m_screenToShow = MainMenuManager.MainMenuScreens.Team;
    [SerializeField] UIButton m_button = null;
    [SerializeField] bool m_disableOnStart = false;
    [SerializeField] bool m_isShadedWhenNotSelected = false;
    #endregion

    #region Public properties
    public MainMenuManager.MainMenuScreens ScreenToShow 
    { 
        get { return m_screenToShow; } 
    }
    #endregion

    #region MonoBehaviour functions
    void Start()
    {
        if(m_disableOnStart) {
            Disable();
        }

        // Registered here and removed in OnDestroy, so the handler lives exactly as long as this
        // component.
        EventDelegate.Add(m_button.onClick, HandleButtonInput);
    }

    void OnDestroy()
    {
        EventDelegate.Remove(m_button.onClick, HandleButtonInput);
    }
    #endregion
    void HandleButtonInput() 
    {
        MonoSingleton<MainMenuManager>.Instance.CurrentScreen = m_screenToShow;
    }

    public void ToggleButton(bool isSelected) 
    {
        // Without this flag the button's color is never changed. With it, one fixed color marks
        // selected and another marks not selected.
        if(m_isShadedWhenNotSelected) {
            if(isSelected) {
                m_button.defaultColor = new Color(125f / 255f, 117f / 255f, 21.0f / 255.0f);
            } else {
                m_button.defaultColor = new Color(68f / 255f, 63f / 255f, 11f / 255f);
            }
        }
    }

    public void Disable()
    {
        // Turns off only the UIButton component. The click handler stays registered.
        m_button.enabled = false;
    }
}
