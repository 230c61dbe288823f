/*
 * Base class for tutorial step triggers. Subclasses override the activate, destroy and validity
 * hooks and call Fire to run the OnTriggered delegates. By default every trigger is valid and the
 * hooks do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialCustomTrigger : MonoBehaviour 
{
	protected TutorialUIView m_tutorialView;

	[HideInInspector]
	public List<EventDelegate> OnTriggered = new List<EventDelegate>();

	protected virtual void Fire()
	{
		// A subclass may null the list, as TutorialTriggerPlayerStars does in Start; Fire then
		// runs nothing.
		if (OnTriggered != null)
		{
			EventDelegate.Execute (OnTriggered);
		}
	}

	public void RegisterView(TutorialUIView tutorialView)
	{
		this.m_tutorialView = tutorialView;
	}

	internal virtual bool CheckTriggerValid ()
	{
		return true;
	}

	internal virtual void TriggerActive()
	{

	}

	internal virtual void TriggerDestroy()
	{

	}

	internal virtual void Unregister()
	{
		m_tutorialView = null;
	}
}
