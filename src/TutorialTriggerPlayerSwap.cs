/*
 * Trigger that walks the player through swapping two given player views. On activation it hides
 * every other view and moves both models and the AOE layer onto the tutorial layer. It reparents
 * both buttons under the tutorial main panel at +10 depth and shows a swipe cursor from A to B, or
 * a hidden cursor. A drag start disables the background collider. A drop unhooks the drag and drop
 * handlers, re-enables the collider and waits for the team view's swap-complete event, which fires
 * the trigger. TriggerDestroy undoes all of this.
 */
using UnityEngine;

public class TutorialTriggerPlayerSwap : TutorialCustomTrigger 
{
	public PlayerView playerA;
	public PlayerView playerB;

	Transform m_playerA_button_parent;
	Transform m_playerB_button_parent;

	[SerializeField]
	private Camera m_playerCamera;

	public TeamView teamView;

	protected Player m_draggedPlayer;

	/// <summary>
	/// When false, the cursor sits on A but stays invisible through clear mode.
	/// </summary>
	public bool isSwipeHint = true;

	internal override void TriggerActive ()
	{
		base.TriggerActive ();

		if (m_playerCamera != null)
		{
			m_playerCamera.gameObject.SetActive(true);
			m_playerCamera.enabled = true;
		}

		foreach (PlayerView pView in teamView.PlayerViews) {
			if (pView == playerA || pView == playerB)
			{
				continue;
			}

			pView.gameObject.SetActive(false);
		}

		playerB.PlayerOnDrop += this.HandlePlayerOnDrop;
		playerA.PlayerOnDrop += this.HandlePlayerOnDrop;

		playerA.PlayerOnDragStart += this.HandlePlayerOnDragStart;
		playerB.PlayerOnDragStart += this.HandlePlayerOnDragStart;

		TutorialCursor cursor = m_tutorialView.touch_cursor;
		
		NGUITools.SetActive(cursor.gameObject, true);
		cursor.gameObject.transform.position = playerA.playerButton.transform.position;

		if (isSwipeHint)
		{
			Vector3 offset = new Vector3 (0f, 0f);
			// Both ends are converted to screen space with Camera.main, so the swipe vector is in
			// pixels. For example, A at (100,200) and B at (300,200) with equal depth give
			// (200,0,0).
			Vector3 fromA = Camera.main.WorldToScreenPoint((playerA.playerButton.transform.position + offset));
			Vector3 toB = Camera.main.WorldToScreenPoint((playerB.playerButton.transform.position + offset));
			
			Vector3 swipeVector = toB - fromA;
			cursor.SetSwipeMode (swipeVector);
		}
		else
		{
			cursor.SetClearMode ();
		}

		int new_layer = LayerMask.NameToLayer ("3D_Player_tutorial");

		PutPlayerViewOnLayer (playerA, new_layer);
		PutPlayerViewOnLayer (playerB, new_layer);

		// AOEManager's layer moves with the players and goes back to 3D_Player in TriggerDestroy.
		MonoSingleton<AOEManager>.Instance.SetAOELayer (new_layer);

		// The original parents are kept so TriggerDestroy can restore both buttons.
		m_playerA_button_parent = playerA.playerButton.transform.parent;
		playerA.playerButton.transform.parent = m_tutorialView.m_mainPanel.gameObject.transform;
		NGUITools.MarkParentAsChanged (playerA.playerButton.gameObject);

		m_playerB_button_parent = playerB.playerButton.transform.parent;
		playerB.playerButton.transform.parent = m_tutorialView.m_mainPanel.gameObject.transform;
		NGUITools.MarkParentAsChanged (playerB.playerButton.gameObject);

		// Each +10 here is matched by a -10 in TriggerDestroy.
		NGUITools.AdjustDepth (playerA.playerButton.gameObject, 10);
		NGUITools.AdjustDepth (playerB.playerButton.gameObject, 10);
		NGUITools.AdjustDepth (playerA.starContainer, 10);
		NGUITools.AdjustDepth (playerB.starContainer, 10);
	}

	void PutAllChildrenOnLayer(GameObject gameObject, int layerIndex)
	{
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

	void HandlePlayerOnDragStart (Player p)
	{
		// The collider stays disabled until a drop re-enables it.
		m_tutorialView.background_collider.enabled = false;
		m_draggedPlayer = p;
	}

	/// <summary>
	/// A drop on either view lands here, and the dropped Player is not checked.
	/// </summary>
	void HandlePlayerOnDrop (Player p)
	{
		playerB.PlayerOnDrop -= this.HandlePlayerOnDrop;
		playerA.PlayerOnDrop -= this.HandlePlayerOnDrop;
		
		playerA.PlayerOnDragStart -= this.HandlePlayerOnDragStart;
		playerB.PlayerOnDragStart -= this.HandlePlayerOnDragStart;

		// The trigger fires only when the team view reports the swap finished, not at drop time.
		teamView.OnSwapPlayersComplete += this.Fire;

		m_tutorialView.background_collider.enabled = true;
	}

	protected override void Fire ()
	{
		// Unsubscribing first keeps a later swap from firing this trigger again.
		teamView.OnSwapPlayersComplete -= this.Fire;
		base.Fire ();
	}

	internal override void TriggerDestroy ()
	{
		base.TriggerDestroy ();

		// A step ended before the drop or the swap leaves none of its handlers behind.
		playerB.PlayerOnDrop -= this.HandlePlayerOnDrop;
		playerA.PlayerOnDrop -= this.HandlePlayerOnDrop;
		playerA.PlayerOnDragStart -= this.HandlePlayerOnDragStart;
		playerB.PlayerOnDragStart -= this.HandlePlayerOnDragStart;
		teamView.OnSwapPlayersComplete -= this.Fire;

		foreach (PlayerView pView in teamView.PlayerViews) {
			if (pView == playerA || pView == playerB)
			{
				continue;
			}

			pView.gameObject.SetActive(true);
		}

		if (m_playerCamera != null)
		{
			m_playerCamera.gameObject.SetActive(false);
			m_playerCamera.enabled = false;
		}

		int new_layer = LayerMask.NameToLayer ("3D_Player");
		PutPlayerViewOnLayer (playerA, new_layer);
		PutPlayerViewOnLayer (playerB, new_layer);

		MonoSingleton<AOEManager>.Instance.SetAOELayer (new_layer);

		NGUITools.AdjustDepth (playerA.playerButton.gameObject, -10);
		NGUITools.AdjustDepth (playerB.playerButton.gameObject, -10);
		NGUITools.AdjustDepth (playerA.starContainer, -10);
		NGUITools.AdjustDepth (playerB.starContainer, -10);

		// The buttons go back to the parents saved in TriggerActive.
		playerA.playerButton.transform.parent = m_playerA_button_parent;
		NGUITools.MarkParentAsChanged (playerA.playerButton.gameObject);

		playerB.playerButton.transform.parent = m_playerB_button_parent;
		NGUITools.MarkParentAsChanged (playerB.playerButton.gameObject);

		// The main panel is refreshed after both buttons leave it.
		m_tutorialView.m_mainPanel.Refresh ();
	}
}
