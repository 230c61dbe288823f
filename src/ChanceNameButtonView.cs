using UnityEngine;

/// <summary>
/// Represents a chance button view.
/// </summary>
public class ChanceNameButtonView : MonoBehaviour
{
	[SerializeField]
	private UILabel m_chanceName;

	/// <summary>
	/// Gets the chance button pressed callback.
	/// </summary>
	/// <value>The chance button pressed callback.</value>
	public System.Action<string> ButtonPressedCallback { get; set; }

	/// <summary>
	/// Gets or sets the name of the chance.
	/// </summary>
	/// <value>The name of the chance.</value>
	public string ChanceName { get { return m_chanceName.text; } set { m_chanceName.text = value; } }

	/// <summary>
	/// Called when [chance button pressed].
	/// </summary>
	public void ChanceButtonPressed()
	{
		// ButtonPressedCallback must be assigned before a press, because invoking a null delegate
		// throws.
		ButtonPressedCallback(m_chanceName.text);
	}
}
