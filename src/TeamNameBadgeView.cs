/*
 * Lets the user enter a team name and choose a badge and its colour. Each name edit re-runs the
 * legality check to enable the next button. The left and right buttons step the selection through
 * the badge array and centre on it, while a trigger collider, switched on after a short delay,
 * selects whichever badge enters it and shrinks and fades badges that leave. In the MainMenu scene
 * the active team's name, badge and slider value are restored; in SignUp the badges are shuffled
 * and laid out, the middle one is selected and a random colour is picked.
 */
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections;
using UnityEngine;

/** @file TeamNameBadgeView.cs */

/** @brief View for editing team name and badge */
public class TeamNameBadgeView : MonoBehaviour
{
    [SerializeField] UIButton   m_nextButton;
    [SerializeField] UIInput    m_teamName;
    [SerializeField] UISprite[] m_badges;
    [SerializeField] UICenterOnChild m_centerOnChild;
    [SerializeField] UISlider m_colorSlider;
    [SerializeField] Gradient m_colourGradient;
    [SerializeField] UIButton m_leftScrollButton;
    [SerializeField] UIButton m_rightScrollButton;
    [SerializeField] UIScrollView m_badgeScrollView;
    [SerializeField] Collider m_selectorColllider;

    private UISprite m_currentlySelectedSprite;

    public UISprite CurrentlySelectedSprite
    {
        get { return m_currentlySelectedSprite; }
    }

    public string InputtedTeamName
    {
        get { return m_teamName.value; }
    }

    public bool IsInputtedTeamNameLegal
    {
        // Allows one optional leading whitespace character, then 3 to 20 letters, digits or listed
        // punctuation marks, each followed by at most one whitespace character, so two spaces in a
        // row fail.
        get { return new Regex("^\\s?([A-Za-z0-9-'&.]\\s?){3,20}$").IsMatch(InputtedTeamName); }
    }

    public float ColorSliderValue
    {
        get { return m_colorSlider.value; }
    }

    void Start()
    {
        m_nextButton.isEnabled = false;
        EventDelegate.Add(m_teamName.onChange, HandleTeamNameChanged);
        EventDelegate.Add(m_leftScrollButton.onClick, HandleLeftScrollButtonClicked);
        EventDelegate.Add(m_rightScrollButton.onClick, HandleRightScrollButtonClicked);
        EventDelegate.Add(m_colorSlider.onChange, HandleColorSliderChanged);

        if(Application.loadedLevelName == "MainMenu" && TeamManager.ActiveTeam != null)
        {
            m_teamName.value = TeamManager.ActiveTeam.Name;
            Invoke("CenterOnCurrentBadge", 0.1f);

            // Set to old slider value
            m_colorSlider.value = TeamManager.ActiveTeam.BadgeColorSliderValue;
        }
        else if(Application.loadedLevelName == "SignUp" && m_currentlySelectedSprite == null)
        {
            // It's a new team! Display the badges in a random order
            ArrayShuffle.Shuffle(m_badges);

            // Place them all along the scroll absolute
            float minVal = (m_badges.Length - 1) * 175;
            for(int i=0; i<m_badges.Length; i++)
            {
                m_badges[i].cachedTransform.localPosition = new Vector3(
                    (-minVal) + (i * 175),
                    0,
                    0
                );
            }

            // Set the current badge to the middle
            m_currentlySelectedSprite = m_badges[m_badges.Length / 2];
            // 130 is the selected size also used in OnTriggerEnter; badges leaving the trigger
            // drop to 90.
            m_currentlySelectedSprite.SetDimensions(130, 130);
            m_badgeScrollView.ResetPosition();

            // Set a random badge colour
            m_colorSlider.value = Random.Range(0.2f, 1f);
        }

        // Until the collider is enabled, no trigger events change the selection set above.
        StartCoroutine(EnableColliderAfterDelay());
    }

    private void CenterOnCurrentBadge()
    {
        if (Application.loadedLevelName == "MainMenu" && TeamManager.ActiveTeam != null)
        {
            foreach (UISprite badge in m_badges)
            {
                // Matches by object name; if no badge matches, the previous selection is kept.
                if (badge.name == TeamManager.ActiveTeam.TeamBadge.m_id)
                {
                    m_currentlySelectedSprite = badge;
                }
            }

            m_centerOnChild.CenterOn(m_currentlySelectedSprite.cachedTransform);
        }
    }

    void OnDestroy()
    {
        EventDelegate.Remove(m_teamName.onChange, HandleTeamNameChanged);
        EventDelegate.Remove(m_leftScrollButton.onClick, HandleLeftScrollButtonClicked);
        EventDelegate.Remove(m_rightScrollButton.onClick, HandleRightScrollButtonClicked);
        EventDelegate.Remove(m_colorSlider.onChange, HandleColorSliderChanged);
    }

    private void HandleTeamNameChanged()
    {
        m_nextButton.isEnabled = IsInputtedTeamNameLegal;
    }

    private void HandleLeftScrollButtonClicked()
    {
        SelectBadge(1);
    }

    private void HandleRightScrollButtonClicked()
    {
        SelectBadge(-1);
    }

    private void SelectBadge(int index)
    {
        int currentIndex = System.Array.IndexOf(m_badges, m_currentlySelectedSprite);
        // Left passes 1, so the index goes down by one, and right goes up. At either end of the
        // array nothing changes. If no badge is selected, IndexOf gives -1, so right picks index
        // 0.
        if (currentIndex - index < m_badges.Length && currentIndex - index >= 0)
        {
            UISprite badge = m_badges[currentIndex - index];
            m_currentlySelectedSprite = badge;
            m_centerOnChild.CenterOn(badge.cachedTransform);
        }
    }

    private void HandleColorSliderChanged()
    {
        foreach (UISprite badge in m_badges)
        {
            badge.color = m_colourGradient.Evaluate(m_colorSlider.value);
            // Alpha is set after the colour so it replaces the gradient's alpha; only the selected
            // badge is fully opaque.
            if(badge == m_currentlySelectedSprite)
            {
                badge.alpha = 1f;
            }
            else
            {
                badge.alpha = 0.23f;
            }
        }
    }

    public IEnumerator EnableColliderAfterDelay()
    {
        yield return new WaitForSeconds(Application.loadedLevelName == "SignUp" ? 0.5f : 0.1f);
        m_selectorColllider.enabled = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Any collider entering the selector becomes the selected badge.
        m_currentlySelectedSprite = other.GetComponent<UISprite>();
        m_currentlySelectedSprite.SetDimensions(130, 130);
        m_currentlySelectedSprite.alpha = 1;
    }

    private void OnTriggerExit(Collider other)
    {
        UISprite sprite = other.GetComponent<UISprite>();
        sprite.SetDimensions(90, 90);
        sprite.alpha = 0.23529412f;
    }
}
