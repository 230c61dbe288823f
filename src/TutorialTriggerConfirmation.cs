/*
 * A tutorial trigger that asks a yes/no question. Activating it shows the confirmation view with
 * its depth raised by 10, wires its two buttons, and hides the tutorial's continue and quit
 * buttons. A click runs m_onYesSelected or m_onNoSelected and then hides the view. TriggerDestroy
 * hides the view again, unwires the buttons and shows the quit button.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialTriggerConfirmation : TutorialCustomTrigger 
{
#region Nested
	protected enum option
	{
		NONE,
		YES,
		NO
	}
#endregion

#region Private variables
	protected option selectedOption = option.NONE;
#endregion

#region Inspector variables
	public TutorialConfirmationView m_viewConfirmation = null;
	public EventDelegate m_onNoSelected = null;
	public EventDelegate m_onYesSelected = null;
#endregion

#region Overrides
	internal override void TriggerActive ()
	{
		base.TriggerActive ();

		/* Show the panel */
		NGUITools.SetActive(m_viewConfirmation.gameObject, true);
		NGUITools.AdjustDepth(m_viewConfirmation.gameObject, 10);
		EventDelegate.Add(m_viewConfirmation.button_no.onClick, HandleClickNo);
		EventDelegate.Add(m_viewConfirmation.button_yes.onClick, HandleClickYes);
		NGUITools.SetActive(m_tutorialView.continue_button.gameObject, false);
		NGUITools.SetActiveSelf(m_tutorialView.button_quit.gameObject, false);
	}


	void HandleClickNo ()
	{
		selectedOption = option.NO;
		FireClickResult();
	}

	void HandleClickYes ()
	{
		selectedOption = option.YES;
		FireClickResult();
	}

	/// <summary>
	/// Only the delegate for the selected option runs, and NONE is handled like NO.
	/// </summary>
	private void FireClickResult()
	{
		List<EventDelegate> result_callback = new List<EventDelegate>();
		switch (selectedOption)
		{
			case option.NONE:
			{
				result_callback.Add(m_onNoSelected);
			}
			break;

			case option.NO:
			{
				result_callback.Add(m_onNoSelected);
			}
			break;

			case option.YES:
			{
				result_callback.Add(m_onYesSelected);
			}
			break;
		}

		EventDelegate.Execute(result_callback);
		
		NGUITools.SetActive(m_viewConfirmation.gameObject, false);
	}

	/// <summary>
	/// Cleanup runs before the base teardown, in reverse of TriggerActive, and shows only the quit
	/// button again.
	/// </summary>
	internal override void TriggerDestroy ()
	{

		NGUITools.SetActive(m_viewConfirmation.gameObject, false);
		EventDelegate.Remove(m_viewConfirmation.button_no.onClick, HandleClickNo);
		EventDelegate.Remove(m_viewConfirmation.button_yes.onClick, HandleClickYes);
		NGUITools.SetActiveSelf(m_tutorialView.button_quit.gameObject, true);

		base.TriggerDestroy ();
	}
#endregion
}
