/*
 * Trigger that focuses on one bench player below InForm fitness; it is valid only if such a player
 * has a model view. On activation it hides the other player views and moves the target's 3D model
 * onto the tutorial layer. It also moves the player's button under the tutorial main panel at +12
 * depth and points the tap cursor at it. The trigger fires when that player is healed.
 * TriggerDestroy reverses each change.
 */
using UnityEngine;

public class TutorialTriggerMainMenuHealPlayer : TutorialCustomTrigger
{
	private PlayerView m_targetPlayerView;
	[SerializeField]
	private TeamView m_teamView;
	[SerializeField]
	private Camera m_playerCamera;

	/// <summary>
	/// Iterated to hide and reshow views, while GetUnfitPlayerView looks players up through
	/// m_teamView.
	/// </summary>
	public TeamView teamView;

	internal PlayerView GetUnfitPlayerView ()
	{
		foreach (Player p in TeamManager.ActiveTeam.MatchDayPlayers) {
			// A TeamIndex above 5 counts as bench: index 6 is bench, index 5 is not.
			bool isOnBench = p.TeamIndex > 5;

			// Choose a player who's on the bench and lower than InForm.
			if (p.CurrentFitnessState != Player.FitnessState.InForm && isOnBench) {
				// The first match in MatchDayPlayers order wins. The result is null when none
				// qualifies or GetPlayerView returns null.
				return m_teamView.GetPlayerView (p);
			}
		}

		return null;
	}

	internal override bool CheckTriggerValid ()
	{
		PlayerView playerView = GetUnfitPlayerView ();

		if (playerView != null && playerView.PlayerModelView != null)
		{
			return true;
		}

		return false;
	}

	Transform m_buttonParent;
	internal override void TriggerActive ()
	{
		if (m_playerCamera != null)
		{
			m_playerCamera.gameObject.SetActive(true);
			m_playerCamera.enabled = true;
		}

		// The player is chosen again here rather than kept from CheckTriggerValid. The calls below
		// dereference the result.
		this.m_targetPlayerView = GetUnfitPlayerView ();

		foreach (PlayerView pView in teamView.PlayerViews) {
			if (pView == m_targetPlayerView)
			{
				continue;
			}

			pView.gameObject.SetActive(false);
		}

		m_targetPlayerView.PlayerOnHeal += this.HandlePlayerOnHeal;

		TutorialCursor cursor = m_tutorialView.touch_cursor;

		NGUITools.SetActive(cursor.gameObject, true);
		cursor.gameObject.transform.position = m_targetPlayerView.playerButton.transform.position;
		cursor.SetTapMode ();

		int new_layer = LayerMask.NameToLayer ("3D_Player_tutorial");
		PutPlayerViewOnLayer (m_targetPlayerView, new_layer);

		// The original parent is kept so TriggerDestroy can put the button back.
		m_buttonParent = m_targetPlayerView.playerButton.transform.parent;
		m_targetPlayerView.playerButton.transform.parent = m_tutorialView.m_mainPanel.gameObject.transform;

		NGUITools.MarkParentAsChanged(m_targetPlayerView.playerButton.gameObject);

		// The +12 here is undone by -12 in TriggerDestroy, so the two values must stay equal.
		NGUITools.AdjustDepth (m_targetPlayerView.playerButton.gameObject, 12);
		NGUITools.AdjustDepth (m_targetPlayerView.starContainer, 12);
	}

	void HandlePlayerOnHeal (Player p, bool isFull)
	{
		Fire ();
	}

	void PutAllChildrenOnLayer(GameObject gameObject, int layerIndex)
	{
		// Enumerating a Transform yields only its direct children, so deeper descendants keep
		// their layer.
		foreach (Transform t in gameObject.transform) {
			t.gameObject.layer = layerIndex;
		}
	}

	void PutPlayerViewOnLayer(PlayerView p, int layerIndex)
	{
		this.PutAllChildrenOnLayer (p.PlayerModelView.gameObject, layerIndex);

		this.PutAllChildrenOnLayer (p.PlayerModelView.PlayerPlinth.gameObject, layerIndex);

		//if part of the plinth
		p.PlayerModelView.PlayerPlinth.gameObject.layer = layerIndex;
	}

	internal override void TriggerDestroy ()
	{
		base.TriggerDestroy ();

		m_targetPlayerView.PlayerOnHeal -= this.HandlePlayerOnHeal;

		if (m_playerCamera != null)
		{
			m_playerCamera.gameObject.SetActive(false);
			m_playerCamera.enabled = false;
		}

		foreach (PlayerView pView in teamView.PlayerViews) {
			if (pView == m_targetPlayerView)
			{
				continue;
			}

			pView.gameObject.SetActive(true);
		}

		int new_layer = LayerMask.NameToLayer ("3D_Player");
		PutPlayerViewOnLayer (m_targetPlayerView, new_layer);

		m_targetPlayerView.playerButton.transform.parent = m_buttonParent;

		NGUITools.MarkParentAsChanged (m_targetPlayerView.playerButton.gameObject);
		m_buttonParent = null;

		NGUITools.AdjustDepth (m_targetPlayerView.playerButton.gameObject, -12);
		NGUITools.AdjustDepth (m_targetPlayerView.starContainer, -12);
	}
}
