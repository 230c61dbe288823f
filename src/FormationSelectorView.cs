/*
 * Shows the active team's current formation and lets two arrow buttons step through the team's
 * formation list, wrapping at both ends. Each step writes the new formation back to the team and
 * to the label.
 */
using UnityEngine;
using System;

public class FormationSelectorView : MonoBehaviour
{
    [SerializeField]
    UILabel m_currentFormationLabel;
    [SerializeField]
    UIButton m_scrollFormationDown;
    [SerializeField]
    UIButton m_scrollFormationUp;

    void Start()
    {
        if (TeamManager.IsInitialized)
        {
            m_currentFormationLabel.text = TeamManager.ActiveTeam.CurrentFormation;
        }

        EventDelegate.Add(m_scrollFormationDown.onClick, HandleFormationChanged);
        EventDelegate.Add(m_scrollFormationUp.onClick, HandleFormationChanged);
    }

    void OnDestroy()
    {
        EventDelegate.Remove(m_scrollFormationDown.onClick, HandleFormationChanged);
        EventDelegate.Remove(m_scrollFormationUp.onClick, HandleFormationChanged);
    }

    void HandleFormationChanged()
    {
        // Both buttons share one handler, so the direction comes from the clicked button's name:
        // only "ScrollUp" steps forward, and any other name steps back.
        if (UIButton.current.name == "ScrollUp")
        {
            CycleFormation(true);
        }
        else
        {
            CycleFormation(false);
        }   
    }

    void CycleFormation(bool isIncreased)
    {
        int arrayLength = TeamManager.ActiveTeam.Formations.Length;
        // If the current formation is not in the array, IndexOf gives -1, so a forward step lands
        // on the first entry and a backward step on the last.
        int currentFormationIndex = Array.IndexOf(TeamManager.ActiveTeam.Formations, TeamManager.ActiveTeam.CurrentFormation);

        if (isIncreased)
        {
            // Example with four formations: index 3 stepped forward wraps to 0, and index 0
            // stepped backward wraps to 3.
            if ((currentFormationIndex + 1) < arrayLength)
            {
                currentFormationIndex++;
            }
            else
            {
                currentFormationIndex = 0;
            }
        }
        else
        {
            if ((currentFormationIndex - 1) >= 0)
            {
                currentFormationIndex--;
            }
            else
            {
                currentFormationIndex = (arrayLength - 1);
            }
        }

        TeamManager.ActiveTeam.CurrentFormation = TeamManager.ActiveTeam.Formations[currentFormationIndex];
        m_currentFormationLabel.text = TeamManager.ActiveTeam.CurrentFormation;
    }

}
