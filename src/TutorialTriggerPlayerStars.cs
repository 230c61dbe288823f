/*
 * Trigger that shows the shooting player view with the stars of the match-day player at index 10.
 * It raises the view 100 depth on activation, then lowers and hides it on destroy.
 */
using UnityEngine;

public class TutorialTriggerPlayerStars : TutorialCustomTrigger
{
	[SerializeField]
	private ShootingPlayerView m_shootingPlayerView;

	private void Start()
	{
		// With the list cleared, Fire runs nothing from this trigger unless the list is replaced.
		OnTriggered = null;
	}

	internal override void TriggerActive ()
	{
		if (m_shootingPlayerView != null)
		{
			Player player = TeamManager.ActiveTeam.MatchDayPlayers[10];

			m_tutorialView.PutBackgroundInTarget(m_shootingPlayerView.gameObject);

			m_shootingPlayerView.ShowPlayerStars(player.Name, player.Skill);

			NGUITools.AdjustDepth(m_shootingPlayerView.gameObject, 100);
		}
		base.TriggerActive ();
	}

	internal override void TriggerDestroy ()
	{
		if (m_shootingPlayerView != null)
		{
			NGUITools.AdjustDepth(m_shootingPlayerView.gameObject, -100);
			NGUITools.SetActive(m_shootingPlayerView.gameObject, false);
		}
		base.TriggerDestroy ();
	}
}
