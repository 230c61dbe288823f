using UnityEngine;
using System;

/// <summary>
/// Steps through kit section icons and reports the newly selected index through KitSectionSelected;
/// no event is raised for the starting index.
/// </summary>
public class KitSectionSelectorView : MonoBehaviour
{
    [SerializeField]
    private UIButton m_previousKitSectionButton;
    [SerializeField]
    private UIButton m_nextKitSectionButton;
    [SerializeField]
    private UICenterOnChild m_centerOnChild;
    [SerializeField]
    private Transform[] m_kitSectionIcons;
    int m_kitSectionIndex = 0;
   

    public Action<int> KitSectionSelected { get; set; }
    public bool SkipSecondaryShirtColor { get; set; }

    void Start()
    {
        // Subscribe to buttons on this screen
        EventDelegate.Add(m_previousKitSectionButton.onClick, GoToPreviousKitSection);
        EventDelegate.Add(m_nextKitSectionButton.onClick, GoToNextKitSection);

        // Set starting icon
        m_centerOnChild.CenterOn(m_kitSectionIcons[m_kitSectionIndex]);
    }

    private void OnDestroy()
    {
        // Unsubscribe to buttons on this screen
        EventDelegate.Remove(m_previousKitSectionButton.onClick, GoToPreviousKitSection);
        EventDelegate.Remove(m_nextKitSectionButton.onClick, GoToNextKitSection);
    }

    /// <summary>
    /// Handles previous kit section button clicked. If on the secondary shirt colour and we want to skip, go to previous section
    /// </summary>
    void GoToPreviousKitSection()
    {
        // With the skip flag set, stepping back from index 2 jumps straight to 0, so index 1 is
        // never landed on.
        bool skipOverSecondaryShirtSection = (m_kitSectionIndex == 2) && SkipSecondaryShirtColor;

        // Set new index which is clamped inside the array of icons
        m_kitSectionIndex = Mathf.Clamp(m_kitSectionIndex - (skipOverSecondaryShirtSection ? 2 : 1), 0, m_kitSectionIcons.Length - 1);

        // Smooth move to the new index
        m_centerOnChild.CenterOn(m_kitSectionIcons[m_kitSectionIndex]);

        // Register the kit section selected
        if (KitSectionSelected != null)
        {
            KitSectionSelected(m_kitSectionIndex);
        }
    }

    /// <summary>
    /// Handles next kit section button clicked. If on the secondary shirt colour and we want to skip, go to next section
    /// </summary>
    void GoToNextKitSection()
    {
        // True only at index 0 with the flag set, so the step is 0 to 2 and index 1 is passed
        // over, the same index skipped going back.
        bool skipOverSecondaryShirtSection = (m_kitSectionIndex + 2) == 2 && SkipSecondaryShirtColor;

        // Set new index which is clamped inside the array of icons
        m_kitSectionIndex = Mathf.Clamp(m_kitSectionIndex + (skipOverSecondaryShirtSection ? 2 : 1), 0, m_kitSectionIcons.Length - 1);

        // Smooth move to the new index
        m_centerOnChild.CenterOn(m_kitSectionIcons[m_kitSectionIndex]);

        // Register the kit section selected
        if (KitSectionSelected != null)
        {
            KitSectionSelected(m_kitSectionIndex);
        }
    }
}
