/*
 * A numeric stat editor: four buttons nudge a clamped float by a small or a large step, and every
 * change updates the label and fires StatChangedEvent.
 */
using UnityEngine;
using System;

public class GuiStatSettingView : MonoBehaviour
{
    [SerializeField]
    UILabel m_stat_value_label;
    [SerializeField]
    UIButton m_SmallStatDecrease;
    [SerializeField]
    UIButton m_LargeStatDecrease;
    [SerializeField]
    UIButton m_SmallStatIncrease;
    [SerializeField]
    UIButton m_LargeStatIncrease;
    [SerializeField]
    float m_small_increment = 1.0f;
    [SerializeField]
    float m_large_increment = 10.0f;
    [SerializeField]
    float m_min_value = 0.0f;
    [SerializeField]
    float m_max_value = 100.0f;

    /// <summary>
    /// Starts at 0 and is neither clamped nor shown on the label until Value is first assigned.
    /// </summary>
    float m_value;
        
    public Action StatChangedEvent { get; set; }

    public float Value
    {
        get
        {
            return m_value;
        }
        set
        {
            // Clamping happens before display and notification: with a max of 100 and a large step
            // of 10, 95 plus 10 stores 100. The event fires on every assignment, even when the
            // clamped value is unchanged.
            m_value = Mathf.Clamp(value, m_min_value, m_max_value);
            m_stat_value_label.text = "" + m_value;

            if (StatChangedEvent != null)
            {
                StatChangedEvent();
            }
        }
    }

    /// <summary>
    /// The cast truncates, so 7.9 reads as 7.
    /// </summary>
    public int ValueInt { get { return (int)m_value; } }

    // Use this for initialization
    void Start ()
    {
        EventDelegate.Add(m_SmallStatDecrease.onClick, SmallStatDecrease);
        EventDelegate.Add(m_LargeStatDecrease.onClick, LargeStatDecrease);
        EventDelegate.Add(m_SmallStatIncrease.onClick, SmallStatIncrease);
        EventDelegate.Add(m_LargeStatIncrease.onClick, LargeStatIncrease);
    }

    void SmallStatDecrease()
    {
        Value -= m_small_increment;
    }

    void LargeStatDecrease()
    {
        Value -= m_large_increment;
    }

    void SmallStatIncrease()
    {
        Value += m_small_increment;
    }

    void LargeStatIncrease()
    {
        Value += m_large_increment;
    }
}
