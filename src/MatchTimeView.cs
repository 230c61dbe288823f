/*
 * Drives a match clock label and two half-time progress bars, animating the seconds of one game
 * minute over a real-time tick.
 */
using UnityEngine;
using System.Collections;

public class MatchTimeView : MonoBehaviour
{
    [SerializeField]
    UILabel m_timer;
    [SerializeField]
    UIProgressBar m_firstHalfBar, m_secondHalfBar;
    [SerializeField]
    GameObject m_firstHalfBarContainer, m_secondHalfBarContainer;

    public void StartTimer(float minute, float startPos, float tickLength)
    {
        // Stopping all coroutines first keeps a single Tick writing the label.
        StopAllCoroutines();
        StartCoroutine(Tick(minute, startPos, tickLength));
    }

    IEnumerator Tick(float minute, float startPos, float tickLength)
    {
        // startPos is the fraction of the tick already elapsed. With startPos 0.5 and tickLength
        // 2, t starts at 1 and the label shows ceil(lerp(0,59,0.5)) = 30 seconds; t then grows by
        // frame time until it reaches tickLength.
        var t = startPos * tickLength;
        SetBars(minute);
        while (t < tickLength)
        {
            SetTimer(minute, Mathf.CeilToInt(Mathf.Lerp(0, 59, t / tickLength)));
            t += Time.deltaTime;
            yield return null;
        }
    }

    public void SetTimer(float minute, int second)
    {
        m_timer.text = ((int)minute).ToString("00") + ":" + second.ToString("00");
    }

    public void SetBars(float minute)
    {
        // Only the bar for the current half moves. Minute 60 sets the second bar to 15/45 = 0.33
        // and leaves the first bar untouched.
        if (minute < 45f)
        {
            m_firstHalfBar.value = minute / 45f;
        }
        else
        {
            m_secondHalfBar.value = (minute - 45f) / 45f;
        }
    }

    public void ToggleView(bool isVisible)
    {
        NGUITools.SetActiveSelf(m_timer.cachedGameObject, isVisible);
        NGUITools.SetActiveSelf(m_firstHalfBarContainer, isVisible);
        NGUITools.SetActiveSelf(m_secondHalfBarContainer, isVisible);
    }
}
