/*
 * Trigger that highlights the in-team toggle of the squad entry at a given index. It can sort the
 * squad view by a column first. After 0.5 s it moves the toggle under the tutorial main panel at
 * +5 depth and shows a swipe cursor toward the toggle's other side. The trigger fires when the
 * toggle changes. TriggerDestroy cancels the pending call and restores the toggle's parent and
 * depth.
 */
using UnityEngine;

public class TutorialTriggerSquadChange : TutorialCustomTrigger 
{
	public SquadView m_squadView;
	public int index;

	UIProgressBar m_toggle;
	UIPanel m_togglePanel;
	Transform m_cacheToggleParent;

	public bool isSorted = false;
	public SquadView.ColumnID columnID;

	internal override void TriggerActive ()
	{
		if (isSorted)
		{
			m_squadView.SortByColumnID(columnID, true);
		}

		// Elements move after 0.5 s, after the optional sort. If TriggerDestroy runs first, it
		// cancels the call, so m_toggle is still null and the restore steps are skipped.
		LeanTween.delayedCall (gameObject, 0.5f, BringElementsToFront);

		base.TriggerActive ();
	}

	void BringElementsToFront()
	{
		SquadEntryView entry = m_squadView.GetSquadEntryViewAt (index);

		this.m_toggle = entry.InTeamToggle;
		// The panel the toggle sits in before moving; TriggerDestroy refreshes it once the toggle
		// returns.
		this. m_togglePanel = NGUITools.FindInParents<UIPanel> (m_toggle.gameObject.transform);

		// The original parent is kept for TriggerDestroy.
		m_cacheToggleParent = m_toggle.gameObject.transform.parent;

		NGUITools.AdjustDepth (m_toggle.gameObject, 5);
		m_toggle.gameObject.transform.parent = m_tutorialView.m_mainPanel.transform;

		NGUITools.MarkParentAsChanged (m_toggle.gameObject);
		this.m_togglePanel.Refresh ();

		m_tutorialView.m_mainPanel.Refresh ();

		TutorialCursor cursor = m_tutorialView.touch_cursor;
		
		NGUITools.SetActive(cursor.gameObject, true);

		// Only a value of exactly 1 makes the hint swipe 50 units left; any other value swipes
		// right.
		if (m_toggle.value == 1f)
		{
			cursor.gameObject.transform.position = m_toggle.thumb.transform.position;
			cursor.SetSwipeMode(Vector3.left * 50);
		}
		else
		{
			cursor.gameObject.transform.position = m_toggle.thumb.transform.position;
			cursor.SetSwipeMode(Vector3.right * 50);
		}

		// Every change fires the trigger until TriggerDestroy removes this handler.
		EventDelegate.Add (m_toggle.onChange, HandlePlayerToggled);
	}

	void HandlePlayerToggled ()
	{
		Fire ();
	}

	internal override void TriggerDestroy ()
	{
		LeanTween.cancel (gameObject);

		if (m_toggle != null)
		{
			EventDelegate.Remove (m_toggle.onChange, HandlePlayerToggled);
		}

		if (m_toggle != null && m_toggle.gameObject != null)
		{
			m_toggle.gameObject.transform.parent = m_cacheToggleParent;
			NGUITools.MarkParentAsChanged(m_toggle.gameObject);
			NGUITools.AdjustDepth (m_toggle.gameObject, -5);
		}
		if (m_togglePanel != null && m_togglePanel.gameObject != null)
		{
			this.m_togglePanel.Refresh();
		}
		m_tutorialView.m_mainPanel.Refresh ();

		base.TriggerDestroy ();
	}
}
