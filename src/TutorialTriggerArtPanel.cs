/*
 * A tutorial trigger that shows m_target when the trigger becomes active and hides it when the
 * trigger is destroyed, each after the base trigger's own handling.
 */
using UnityEngine;

public class TutorialTriggerArtPanel : TutorialCustomTrigger 
{
#region Class variables
    [SerializeField]
    private GameObject m_target;
#endregion

#region Overrides
	internal override void TriggerActive ()
	{
		base.TriggerActive ();

        if(m_target != null)
        {
            m_target.SetActive(true);
        }
    }

	internal override void TriggerDestroy ()
	{
		base.TriggerDestroy ();

        if (m_target != null)
        {
            m_target.SetActive(false);
        }
	}
#endregion
}
