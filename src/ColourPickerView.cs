using UnityEngine;

public class ColourPickerView : MonoBehaviour
{
	[SerializeField]
	private UISlider m_colour_bar;
	[SerializeField]
	private UIWidget m_brightnessSaturationWidget;
	[SerializeField]
	private UITexture m_hueTexture;
	[SerializeField]
	private UITexture m_brightnessSaturationTexture;
	[SerializeField]
	private Transform m_brightnessSaturationThumb;
	[SerializeField]
	private Material m_brightnessSaturationMaterial;
	[SerializeField]
	private Material m_hueMaterial;

	public float m_maxSaturationValue = 1.0f;
	public float m_minSaturationValue = 0;
	public float m_maxBrightnessValue = 1.0f;
	public float m_minBrightnessValue = 0;

	public int m_numSaturationSegments = 10;
	public int m_numBrightnessSegments = 10;

	[SerializeField]
	private Color m_colour;
	public Color Colour { get { return m_colour; } }

	private HSBColor m_hsbColour;
	public HSBColor HSBColour { get { return m_hsbColour; } }

	private float m_hue;
	private float m_brightness;
	private float m_saturation;

	private Transform mTrans;

	/// <summary>
	/// Cache the game object's transform for speed and convenience.
	/// </summary>
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>
	/// We need a camera to be able to convert thumb coordinates into colors.
	/// It's also used to convert NGUI coordinates into pixels, in case they aren't already pixels.
	/// </summary>
	private Camera mCam;
	public Camera cachedCamera { get { if (mCam == null) mCam = NGUITools.FindCameraForLayer(gameObject.layer); return mCam; } }

	/// <summary>
	/// Callback that will be called when the colour picker updates the selected colour
	/// </summary>
	public System.Action ColorChanged { get; set; }

	/// <summary>
	/// Hue stays 0 until the bar moves or SetColour is called.
	/// </summary>
	private void Start()
	{
		EventDelegate.Add(m_colour_bar.onChange, HandleColourBarChange);

		// Set brightness saturation panel event listener
		UIEventListener listener = UIEventListener.Get(m_brightnessSaturationWidget.gameObject);
		listener.onPress += OnPressBrightnessSaturationPanel;
		listener.onDrag += OnDragBrightnessSaturationPanel;

		// Always start the saturation at max on the right hand side
		m_saturation = m_maxSaturationValue;
		m_brightness = m_maxBrightnessValue;

		// The shader receives the segment counts and value ranges. UpdateColour then raises
		// ColorChanged with these starting values.
		m_brightnessSaturationMaterial.SetFloat("_SaturationSegments", (float) m_numSaturationSegments);
		m_brightnessSaturationMaterial.SetFloat("_BrightnessSegments", (float) m_numBrightnessSegments);

		m_brightnessSaturationMaterial.SetFloat("_MinSaturation", m_minSaturationValue);
		m_brightnessSaturationMaterial.SetFloat("_MaxSaturation", m_maxSaturationValue);

		m_brightnessSaturationMaterial.SetFloat("_MinBrightness", m_minBrightnessValue);
		m_brightnessSaturationMaterial.SetFloat("_MaxBrightness", m_maxBrightnessValue);
		// NOTE: This also assigns the material to the texture again
		UpdateColour();
	}

	/// <summary>
	/// Sets the HSB colour
	/// </summary>
	public void SetColour(HSBColor colour)
	{
		// Does not call UpdateColour itself, so Colour, HSBColour and ColorChanged are not
		// refreshed here.
		m_hue = colour.h;
		m_saturation = colour.s;
		m_brightness = colour.b;

		// Re-calculate thumb position
		Vector3 panelScale = m_brightnessSaturationWidget.localCorners[2] - m_brightnessSaturationWidget.localCorners[0];
		m_colour_bar.value = m_hue;
		// Maps values back onto the panel, using localCorners[0] as bottom-left and [2] as
		// top-right. For example, saturation 0.3 in a 0-1 range on a 200-wide panel puts the thumb
		// 60 units from the left edge.
		m_brightnessSaturationThumb.localPosition = new Vector3(
			m_brightnessSaturationWidget.localCorners[0].x + Mathf.Clamp((m_saturation - m_minSaturationValue) / (m_maxSaturationValue - m_minSaturationValue), 0f, 1f) * panelScale.x,
			m_brightnessSaturationWidget.localCorners[0].y + Mathf.Clamp((m_brightness - m_minBrightnessValue) / (m_maxBrightnessValue - m_minBrightnessValue), 0f, 1f) * panelScale.y,
			0f);

		// Tints the panel with the pure hue at full saturation and brightness.
		m_brightnessSaturationMaterial.SetColor("_Color", new HSBColor(m_hue, 1, 1).ToColor());
	}

	/// <summary>
	/// Ran when the brightness saturation panel is pressed
	/// </summary>
	private void OnPressBrightnessSaturationPanel(GameObject gameObject, bool state)
	{
		if(state)
		{
			UpdateBrightnessSaturationPanel();
		}
	}

	/// <summary>
	/// Ran when the brightness saturation panel is dragged
	/// </summary>
	private void OnDragBrightnessSaturationPanel(GameObject gameObject, Vector2 delta)
	{
		UpdateBrightnessSaturationPanel();
	}

	/// <summary>
	/// Handles updating the brightness saturation panel colour
	/// </summary>
	private void UpdateBrightnessSaturationPanel()
	{
		Vector3 localValue;
		Vector3 localPosition;

		// Uses the last touch position rather than the drag delta, so the thumb follows the
		// finger.
		ScreenToLocalisedValues(UICamera.lastTouchPosition, m_brightnessSaturationWidget, out localValue, out localPosition, m_numSaturationSegments, m_numBrightnessSegments);

		// Value form 0 - 1
		m_saturation = m_minSaturationValue + (localValue.x * (m_maxSaturationValue - m_minSaturationValue));
		// The snapped 0-1 fractions are mapped into the configured ranges. For example, 0.5 in a
		// range of 0.2 to 1 gives 0.6.
		m_brightness = m_minBrightnessValue + (localValue.y * (m_maxBrightnessValue - m_minBrightnessValue));

		// Position is x and y based respective to widget
		m_brightnessSaturationThumb.localPosition = localPosition;

		UpdateColour();
	}

	/// <summary>
	/// Converts a position on the screen into ranged values of the widget and its local position
	/// </summary>
	private void ScreenToLocalisedValues(Vector2 screenPos, UIWidget widget, out Vector3 localValue, out Vector3 localPosition, int xSegments = 0, int ySegments = 0)
	{
		Transform t = widget.cachedTransform;
		// This plane runs through the widget and faces along its back vector.
		Plane p = new Plane(t.rotation * Vector3.back, t.position);
		float dist;

		Ray ray = cachedCamera.ScreenPointToRay(screenPos);

		// When the ray misses, both outputs are zero. Saturation and brightness then drop to their
		// minimums, and the thumb moves to the local origin.
		if (!p.Raycast(ray, out dist))
		{
			localValue = Vector3.zero;
			localPosition = Vector3.zero;
			return;
		}

		Vector3 pos = t.InverseTransformPoint(ray.GetPoint(dist));
		Vector3[] corners = widget.localCorners;

		// Calculate the scale of the widget
		Vector3 scale = corners[2] - corners[0];

		// Remove the widget's position
		pos -= corners[0];

		// Keep it in scale distance
		pos.x = Mathf.Clamp(pos.x, 0f, scale.x);
		// Clamping keeps the thumb inside the panel even when the touch drags outside it.
		pos.y = Mathf.Clamp(pos.y, 0f, scale.y);

		// The local position of the cursor
		localPosition = pos + corners[0];

		// To 0-1 range
		pos.x = (pos.x / scale.x);
		pos.y = (pos.y / scale.y);

		// If there are x segments provided
		if (xSegments > 0)
		{
			// Snaps to one of n evenly spaced steps. With 10 segments, 0.55 falls in bucket 5,
			// giving 5/9 ≈ 0.556, and 0.95 gives 9/9 = 1. Exactly 1 is handled separately because
			// it would give bucket 10, which is 10/9.
			pos.x = (pos.x == 1) ? 1 : Mathf.FloorToInt(pos.x / (1f / xSegments)) * (1f / (xSegments - 1));
		}

		// If there are y segments provided
		if (ySegments > 0)
		{
			// The snapping only changes the value; localPosition stays unsnapped, so the thumb
			// moves smoothly while the colour steps.
			pos.y = (pos.y == 1) ? 1 : Mathf.FloorToInt(pos.y / (1f / ySegments)) * (1f / (ySegments - 1));
		}

		// The percentage of the column view (i.e. 70% of the height of this map)
		localValue = pos;
	}

	/// <summary>
	/// Handles the colour bar change.
	/// </summary>
	private void HandleColourBarChange()
	{
		m_hue = m_colour_bar.value;
		UpdateColour();
	}

	/// <summary>
	/// Updates the colour
	/// </summary>
	private void UpdateColour()
	{
		// Create the colour from the hue, saturation and brightness
		m_hsbColour = new HSBColor(m_hue, m_saturation, m_brightness);
		m_colour = m_hsbColour.ToColor();

		// The hue bar is drawn at maximum saturation and brightness so it shows the full colours.
		m_hueMaterial.SetFloat("_Saturation", m_maxSaturationValue);
		m_hueMaterial.SetFloat("_Brightness", m_maxBrightnessValue);

		m_brightnessSaturationMaterial.SetColor("_Color", new HSBColor(m_hue, 1, 1).ToColor());

		// Re-assign materials so they update
		m_brightnessSaturationTexture.material = null;
		// Assigning the material back after clearing it makes the UITexture take the new
		// parameters.
		m_brightnessSaturationTexture.material = m_brightnessSaturationMaterial;

		// Update the listeners
		if (ColorChanged != null)
		{
			ColorChanged();
		}
	}

	/// <summary>
	/// The materials are referenced rather than instanced, so values set at runtime outlive this
	/// view; they are reset here.
	/// </summary>
	private void OnDestroy()
	{
		EventDelegate.Remove(m_colour_bar.onChange, HandleColourBarChange);

		// Set brightness saturation panel event listener
		UIEventListener listener = UIEventListener.Get(m_brightnessSaturationWidget.gameObject);
		listener.onPress -= OnPressBrightnessSaturationPanel;
		listener.onDrag -= OnDragBrightnessSaturationPanel;

		// Reset Materials
		m_brightnessSaturationMaterial.SetColor("_Color", Color.white);

		m_brightnessSaturationMaterial.SetFloat("_SaturationSegments", 0f);
		m_brightnessSaturationMaterial.SetFloat("_BrightnessSegments", 0f);
	}
}
