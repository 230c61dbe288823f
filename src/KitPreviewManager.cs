/*
 * Sets five kit tint colours on a material from a single slider, whose value picks a colour along
 * a gradient. Init takes the five stored slider values, from slot 0 for the primary shirt to slot
 * 4 for the number, and paints every colour. The current editing section decides which colour a
 * slider change updates and which material property is rewritten. Switching sections saves the
 * slider value into the slot being left and loads the slot of the section being entered.
 */
using UnityEngine;
using System.Collections.Generic;

public class KitPreviewManager : MonoBehaviour
{
	/// <summary>
	/// Pattern is 0 and has no colour slot; each other section maps to a slot by subtracting one.
	/// </summary>
	public enum KitSection
	{
		Pattern,
		PrimaryShirtColor,
		SecondaryShirtColor,
		Shorts,
		Socks,
		Number,
	}

	#region Serialized variables

	[SerializeField]
	private Material m_kitMat;


	[SerializeField]
	private UISlider m_colorSlider;


	[SerializeField]
	private Gradient m_colorSliderGradient;

	#endregion
	#region Class variables
	public KitSection CurrentKitEditingSection
	{
		get { return m_currentKitEditingSection; }
		set
		{
            // Slot index is section minus one, so PrimaryShirtColor is 0 and Number is 4. The
            // slider value is saved into the slot of the section being left: Shorts(3) to
            // Socks(4) stores at 2, Socks back to Shorts stores at 3, and staying on Socks stores
            // at 3. The clamps keep the index inside the list.
            int setValue = (int)value;
            int leftSlot = (int)m_currentKitEditingSection - 1;
            if (m_colorSliderValues.Count != 0)
            {
                if ((int)value > (int)m_currentKitEditingSection && setValue > 1)
                {
                    m_colorSliderValues[Mathf.Clamp(leftSlot, 0, m_colorSliderValues.Count - 1)] = m_colorSlider.value;
                }
                else if ((int)m_currentKitEditingSection != 0 &&
                    ((int)value != 0 || m_currentKitEditingSection == KitSection.PrimaryShirtColor))
                {
                    m_colorSliderValues[Mathf.Clamp(leftSlot, 0, m_colorSliderValues.Count - 1)] = m_colorSlider.value;
                }
            }
            
			m_currentKitEditingSection = value;
            if (m_colorSliderValues.Count != 0)
            {
                // Entering Pattern clamps the index from -1 to 0, so the slider shows the primary
                // shirt value.
                m_colorSlider.value = m_colorSliderValues[Mathf.Clamp(setValue - 1, 0, m_colorSliderValues.Count - 1)];
            }
		}
	}

	public Color ShirtColour
	{
		get;
		private set;
	}

	public Color ShirtSecondColour
	{
		get;
		private set;
	}

	public Color ShortsColour
	{
		get;
		private set;
	}

	public Color SocksColour
	{
		get;
		private set;
	}

	public Color NumberColour
	{
		get;
		private set;
	}

	private KitSection m_currentKitEditingSection;
	public Material KitMat
	{
		get
		{
			return m_kitMat;
		}
	}

	/// <summary>
	/// Stays empty until Init replaces it, and while it is empty the section setter neither saves
	/// nor loads slider values.
	/// </summary>
	private List<float> m_colorSliderValues = new List<float>(5);
	public List<float> ColorSliderValues
	{
		get { return m_colorSliderValues; }
	}

	#endregion

	#region Unity functions
	private void Start()
	{
		EventDelegate.Add(m_colorSlider.onChange, HandleColorSliderChanged);
	}

	private void OnDestroy()
	{
		EventDelegate.Remove(m_colorSlider.onChange, HandleColorSliderChanged);		
	}
	#endregion

	#region Class functions
	/// <summary>
	/// Keeps the caller's list object rather than a copy, so later saves made by the section setter
	/// appear in that list and through ColorSliderValues. The list needs at least five entries.
	/// </summary>
	public void Init(List<float> colorSliderValues)
	{
		m_colorSliderValues = colorSliderValues;		
		SetKitColours(m_colorSliderGradient.Evaluate(m_colorSliderValues[0]),
					m_colorSliderGradient.Evaluate(m_colorSliderValues[1]),
					m_colorSliderGradient.Evaluate(m_colorSliderValues[2]),
					m_colorSliderGradient.Evaluate(m_colorSliderValues[3]),
					m_colorSliderGradient.Evaluate(m_colorSliderValues[4]));
	}

	/// <summary>
	/// Without setAllColors only the property for the current section is written; in Pattern
	/// nothing is written.
	/// </summary>
	private void UpdateMaterialColours(bool setAllColors = false)
	{
		if (m_currentKitEditingSection == KitSection.PrimaryShirtColor || setAllColors)
		{
			m_kitMat.SetColor("_ShirtTintColour", ShirtColour);
		}

		if (m_currentKitEditingSection == KitSection.SecondaryShirtColor || setAllColors)
		{
			m_kitMat.SetColor("_ShirtSecondTintColour", ShirtSecondColour);
		}

		if (m_currentKitEditingSection == KitSection.Shorts|| setAllColors)
		{
			m_kitMat.SetColor("_ShortsTintColour", ShortsColour);
		}

		if (m_currentKitEditingSection == KitSection.Socks || setAllColors)
		{
			m_kitMat.SetColor("_SocksTintColour", SocksColour);
		}

		if (m_currentKitEditingSection == KitSection.Number || setAllColors)
		{
			m_kitMat.SetColor("_NumberColor", NumberColour);
		}
	}

	public void SetKitColours(Color shirtColour, Color shirtSecondColour, Color shortsColour, Color socksColour, Color numberColour)
	{
		ShirtColour = shirtColour;
		ShirtSecondColour = shirtSecondColour;
		ShortsColour = shortsColour;
		SocksColour = socksColour;
		NumberColour = numberColour;

		UpdateMaterialColours(true);
	}

	/// <summary>
	/// Runs on every slider change once Start has subscribed it. In Pattern the colour is computed,
	/// but no colour or material property changes.
	/// </summary>
	private void HandleColorSliderChanged()
	{
		Color convertedColor = m_colorSliderGradient.Evaluate(m_colorSlider.value);

		switch (m_currentKitEditingSection)
		{
			case KitSection.PrimaryShirtColor:
				ShirtColour = convertedColor;
				break;
			case KitSection.SecondaryShirtColor:
				ShirtSecondColour = convertedColor;
				break;
			case KitSection.Shorts:
				ShortsColour = convertedColor;
				break;
			case KitSection.Socks:
				SocksColour = convertedColor;
				break;
			case KitSection.Number:
				NumberColour = convertedColor;
				break;
		}

		UpdateMaterialColours();
	}

	public Color GetColourAtGradientTime(float time)
	{
		return m_colorSliderGradient.Evaluate(time);
	}
	#endregion
}
