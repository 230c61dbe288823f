/*
 * Starts main-menu tutorials 0.3 seconds after the menu is enabled. The intro tutorial runs first
 * and chains into the pre-match tutorial. The heal tutorial is offered only after the intro is
 * complete and its current step's trigger is valid.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class TutorialMainMenuViewManager : MonoBehaviour
{
		[SerializeField] private TutorialState 		m_tutorial_intro;
		[SerializeField] private TutorialState 		m_tutorial_pre_match;
		[SerializeField] private TutorialState		m_tutorial_heal;
		
		[SerializeField] private TutorialManager 	m_manager;
		
		private LTDescr m_delayedStartTween;
		
		protected void OnEnable ()
		{
				LeanTween.delayedCall(0.3f, ShowTutorials);
		}
		
		//------------------------------------------------------------------------------------
		protected void CheckForFitnessTutorial()
		{
			// The heal tutorial is checked only once the intro is complete, so it is never offered
			// in the same pass that starts the intro.
			if (m_tutorial_intro != null && m_tutorial_intro.IsComplete) 
			{
				if (m_tutorial_heal && !m_tutorial_heal.IsComplete) 
				{
					bool triggerSucceded = m_tutorial_heal.GetCurrentStep().trigger.CheckTriggerValid();
	                if (triggerSucceded) 
					{
	                    m_manager.SetTutorialState(m_tutorial_heal);
	                }
				}
			}
		}
		
		public void ShowTutorials ()
		{
				if (m_tutorial_intro != null && !m_tutorial_intro.IsComplete && m_tutorial_pre_match != null) 
				{
					// The pre-match tutorial starts from the intro's completion callback, so it
					// always follows the intro.
					m_manager.SetTutorialState (m_tutorial_intro, () => {
							m_manager.SetTutorialState (m_tutorial_pre_match);                
					});
				}
                    
				CheckForFitnessTutorial();
		}
}
