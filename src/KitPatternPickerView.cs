/*
 * Lets the user step through kit patterns with previous and next buttons, wrapping at both ends.
 * Each step enables one shader keyword on the kit material, centres the matching thumbnail and
 * fires PatternIndexChanged through the PatternIndex setter.
 */
using UnityEngine;
using System;

public class KitPatternPickerView : MonoBehaviour
{
    [SerializeField]
    UIButton m_previousPatternButton;
    [SerializeField]
    UIButton m_nextPatternButton;
    [SerializeField]
    UICenterOnChild m_centerOnChild;
    [SerializeField]
    Material m_kitMat;
    [SerializeField]
    KitPatternThumbnailView[] m_patternThumbnailViews;

    int m_patternIndex;
    public int PatternIndex
    {
        get { return m_patternIndex; }
        // Every assignment fires PatternIndexChanged, including the out-of-range step taken before
        // wrapping in the Go methods.
        private set
        {
            m_patternIndex = value;
            if (PatternIndexChanged != null)
                PatternIndexChanged(value);
        }
    }
    public Action<int> PatternIndexChanged { get; set; }

    /// <summary>
    /// Seven keywords, indexed in step with m_patternThumbnailViews, which therefore needs at least
    /// seven entries.
    /// </summary>
    string[] m_patternKeywords = new string[]
    {
        "PATTERN_1",
        "PATTERN_2",
        "PATTERN_3",
        "PATTERN_4",
        "PATTERN_5",
        "PATTERN_6",
        "PATTERN_NONE"
    };

    void Start()
    {
        EventDelegate.Add(m_previousPatternButton.onClick, GoToPreviousPattern);
        EventDelegate.Add(m_nextPatternButton.onClick, GoToNextPattern);
    }
    
    void OnDestroy()
    {
        EventDelegate.Remove(m_previousPatternButton.onClick, GoToPreviousPattern);
        EventDelegate.Remove(m_nextPatternButton.onClick, GoToNextPattern);
    }

    public void Init()
    {
        if (TeamManager.IsInitialized && TeamManager.ActiveTeam != null)
        {
            // Without an initialized active team, the index keeps its current value, which is 0
            // before any change.
            this.PatternIndex = TeamManager.ActiveTeam.KitPatternIndex;
        }

        // Centring runs by method name after half a second, while the keyword is set at once.
        Invoke("CenterOnCurrentPattern", 0.5f);
        // Assigning a one-element array replaces every keyword on the material, so only this
        // pattern's keyword stays enabled.
        m_kitMat.shaderKeywords = new string[] { m_patternKeywords[PatternIndex] };
    }

    void CenterOnCurrentPattern()
    {
        m_centerOnChild.CenterOn(m_patternThumbnailViews[PatternIndex].transform);
    }

    void GoToPreviousPattern()
    {
        // From index 0 the listener sees -1 first, then 6 once the wrap below assigns the last
        // index.
        PatternIndex--;

        if (PatternIndex < 0)
        {
            PatternIndex = m_patternKeywords.Length - 1;
        }

        m_kitMat.shaderKeywords = new string[] { m_patternKeywords[PatternIndex] };
        m_centerOnChild.CenterOn(m_patternThumbnailViews[PatternIndex].transform);
    }

    void GoToNextPattern()
    {
        PatternIndex++;

        if (PatternIndex >= m_patternKeywords.Length)
        {
            PatternIndex = 0;
        }

        m_kitMat.shaderKeywords = new string[] { m_patternKeywords[PatternIndex] };
        m_centerOnChild.CenterOn(m_patternThumbnailViews[PatternIndex].transform);
    }

    public void SetPatternThumbnailColors(Color primaryShirtColor, Color secondaryShirtColor)
    {
        foreach (KitPatternThumbnailView tView in m_patternThumbnailViews)
        {
            tView.SetColors(primaryShirtColor, secondaryShirtColor);
        }
    }
}
