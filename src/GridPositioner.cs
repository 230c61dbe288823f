using UnityEngine;

/// <summary>
/// Lays its children out in one row along its local x axis, centred on itself and m_spacing apart.
/// TeamView puts the player cards of a formation line in one, PlayerModelTeamView the 3D players.
/// </summary>
public class GridPositioner : MonoBehaviour
{
	#region Serialized Private Instance Fields
	[SerializeField]
	private float m_spacing = 1f;
	#endregion

	#region Public Instance Methods
	/// <summary>
	/// Takes the child into the row and lays the row out again.
	/// </summary>
	public void AddChild(Transform child)
	{
		child.parent = transform;
		Reposition();
	}

	/// <summary>
	/// Spreads the children evenly about the centre in sibling order: three children 1 apart sit at
	/// x -1, 0 and 1. Their y and z are kept.
	/// </summary>
	public void Reposition()
	{
		int childCount = transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform child = transform.GetChild(i);
			float x = (i - (childCount - 1) * 0.5f) * m_spacing;
			child.localPosition = new Vector3(x, child.localPosition.y, child.localPosition.z);
		}
	}
	#endregion
}
