using System;
using UnityEngine;

public class TutorialState : MonoBehaviour {

	public Action OnTutorialComplete { get; set; }

	[SerializeField]
	protected string m_key;

	public TutorialStep[] m_tutorial_steps;
	
	[HideInInspector]
	public int current_step;

	public bool IsComplete
	{
		get
		{
			// Complete once current_step passes the last step; an empty step array counts as
			// complete.
			return (current_step >= m_tutorial_steps.Length);
		}
		set
		{
			//If we're setting true, then we need to reference an out-of-bounds index.
			if (value)
			{
				current_step = m_tutorial_steps.Length;
			}
			else
			{
				current_step = 0;
			}
		}
	}

	public TutorialStep GetFirstStep()
	{
		current_step = 0;
		// Throws if the state has no steps.
		return m_tutorial_steps [0];
	}

	public string GetKey()
	{
		// Without a serialized key (left blank), the object name is used lowercased with spaces as
		// underscores, e.g. "Heal Player" becomes "heal_player".
		if (string.IsNullOrEmpty (m_key))
		{
			m_key = this.name.Replace (" ", "_");
			m_key = m_key.ToLower ();
		}
		
		return m_key;
	}

	public TutorialStep GetCurrentStep()
	{
		return m_tutorial_steps [current_step];
	}

	public TutorialStep GetNextStep()
	{
		// Keeps incrementing past the end, so repeated calls leave IsComplete true.
		current_step++;
		
		if (current_step < m_tutorial_steps.Length)
		{
			return m_tutorial_steps [current_step];
		}

		return null;
	}
}
