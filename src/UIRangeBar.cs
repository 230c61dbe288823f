using UnityEngine;

/// <summary>
/// A range picked with two slider thumbs over whole numbers from a minimum to a maximum, each
/// thumb's value shown on its label. The thumbs never cross: moving one past the other takes the
/// other along.
/// </summary>
public class UIRangeBar : MonoBehaviour
{
	#region Serialized Private Instance Fields
	[SerializeField]
	private UISlider m_minSlider;
	[SerializeField]
	private UISlider m_maxSlider;
	[SerializeField]
	private UILabel m_minLabel;
	[SerializeField]
	private UILabel m_maxLabel;
	#endregion

	#region Private Instance Fields
	private int m_min;
	private int m_max;
	#endregion

	#region Public Instance Properties
	/// <summary>
	/// The lower thumb's whole number: with Init(16, 40), a thumb at 0.25 gives 22.
	/// </summary>
	public int MinSliderValue
	{
		get { return ToRange(m_minSlider.value); }
	}

	public int MaxSliderValue
	{
		get { return ToRange(m_maxSlider.value); }
	}
	#endregion

	#region Public Instance Methods
	/// <summary>
	/// Sets the range, one slider step per whole number, with the thumbs at both ends.
	/// </summary>
	public void Init(int min, int max)
	{
		m_min = min;
		m_max = max;

		m_minSlider.numberOfSteps = max - min + 1;
		m_maxSlider.numberOfSteps = max - min + 1;
		m_minSlider.value = 0f;
		m_maxSlider.value = 1f;
		UpdateLabels();

		EventDelegate.Add(m_minSlider.onChange, HandleMinSliderChanged);
		EventDelegate.Add(m_maxSlider.onChange, HandleMaxSliderChanged);
	}
	#endregion

	#region Private Instance Methods
	private void OnDestroy()
	{
		EventDelegate.Remove(m_minSlider.onChange, HandleMinSliderChanged);
		EventDelegate.Remove(m_maxSlider.onChange, HandleMaxSliderChanged);
	}

	private int ToRange(float sliderValue)
	{
		return m_min + Mathf.RoundToInt(sliderValue * (m_max - m_min));
	}

	private void UpdateLabels()
	{
		m_minLabel.text = MinSliderValue.ToString();
		m_maxLabel.text = MaxSliderValue.ToString();
	}

	private void HandleMinSliderChanged()
	{
		if (m_minSlider.value > m_maxSlider.value)
		{
			m_maxSlider.value = m_minSlider.value;
		}
		UpdateLabels();
	}

	private void HandleMaxSliderChanged()
	{
		if (m_maxSlider.value < m_minSlider.value)
		{
			m_minSlider.value = m_maxSlider.value;
		}
		UpdateLabels();
	}
	#endregion
}
