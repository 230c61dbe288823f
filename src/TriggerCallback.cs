/*
 * Passes each OnTriggerEnter on this GameObject to a single assignable callback; with no callback
 * set, the event is ignored.
 */
using UnityEngine;

public class TriggerCallback : MonoBehaviour 
{
#region Delegates
	public delegate void OnTriggerCBType(Collider other);
#endregion

#region Class variables
	private OnTriggerCBType m_on_trigger;
	public OnTriggerCBType TriggerCB
	{
		get
		{
			return m_on_trigger;
		}

		set
		{
			m_on_trigger = value;
		}
	}
#endregion

#region Unity functions
	void OnTriggerEnter(Collider other)
	{
		if (TriggerCB != null)
		{
			TriggerCB(other);
		}
	}
#endregion
}
