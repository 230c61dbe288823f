using UnityEngine;
using System.Collections;

/// <summary>
/// Sends the current action input to the server. Manual mode enables the button once input is
/// initialised. Automatic mode shows it for m_button_active_duration after shot data is added.
/// </summary>
public class SubmitShotDataButton : MonoBehaviour {

	public bool m_automatic_mode; // if true the button is only shown for a while after shot data is added
	[SerializeField] private UIButton m_button_comp;
	public float m_button_active_duration = 5f; // in seconds
	private GameObject cachedGameObject;

	private void Awake()
	{
		cachedGameObject = gameObject;
	}

	private void Start()
	{
		EventDelegate.Add(m_button_comp.onClick, SubmitShotData);

		// need to check for the instance because the first scene in the game
		// is likely to not have one yet while waiting for the user to log in
		if(GameData.Instance != null)
		{
			GameData.CurrentActionInputInitialised += ShotDataInitialised;
			GameData.CurrentActionSubmittedToServer += ShotDataSubmitted;
			GameData.CurrentActionShotDataAdded += ShotDataAdded;
		}

		// Starting state: in manual mode the button is visible but disabled, and in automatic mode
		// the whole object is hidden.
		if(!m_automatic_mode)
		{
			m_button_comp.isEnabled = false;
		}
		else
		{
			NGUITools.SetActiveSelf(cachedGameObject, false);
		}
	}

	private void ShotDataAdded()
	{
		if(m_automatic_mode)
		{
			// Shows the button and starts a hide timer of m_button_active_duration seconds, in
			// place of any timer still running from earlier shot data.
			StopAllCoroutines();
			NGUITools.SetActiveSelf(cachedGameObject, true);		
			StartCoroutine(HideButtonAfterDuration());
		}
	}

	private void ShotDataInitialised()
	{
		if(m_automatic_mode)
		{
			NGUITools.SetActiveSelf(cachedGameObject, false);
		}
		else
		{
			m_button_comp.isEnabled = true;
		}
	}

	private void ShotDataSubmitted()
	{
		// Both modes hide the whole object once the action has been submitted.
		if(m_automatic_mode)
		{
			NGUITools.SetActiveSelf(cachedGameObject, false);
		}
		else
		{
			NGUITools.SetActiveSelf(cachedGameObject, false);
		}
	}

	private IEnumerator HideButtonAfterDuration()
	{
		yield return new WaitForSeconds(m_button_active_duration);
		NGUITools.SetActiveSelf(cachedGameObject, false);
	}

	private void OnDestroy()
	{
		// Mirrors the subscriptions made in Start, behind the same GameData.Instance check.
		EventDelegate.Remove(m_button_comp.onClick, SubmitShotData);

		if(GameData.Instance != null)
		{
			GameData.CurrentActionInputInitialised -= ShotDataInitialised;
			GameData.CurrentActionSubmittedToServer -= ShotDataSubmitted;
			GameData.CurrentActionShotDataAdded -= ShotDataAdded;
		}
	}

	private void SubmitShotData()
	{
		GameData.SubmitCurrentActionInputToServer();
	}
}
