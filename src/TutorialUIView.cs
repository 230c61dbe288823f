using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tutorial panel TutorialManager shows a step on: title and copy over a background, a continue
/// and a quit button. A step moves on (TutorialManager.NextTutorialStep) when continue, the step's
/// target button or its trigger fires; quit ends the tutorial (EndTutorialState) without storing it
/// as done. Whatever a step set up is undone before the next one is shown.
/// </summary>
public class TutorialUIView : MonoBehaviour
{
	/// <summary>
	/// How far a step's target widget is raised above the panel.
	/// </summary>
	private const int FORWARD_DEPTH = 10;

	public UIButton continue_button;
	public UIButton button_quit;
	public TutorialCursor touch_cursor;
	public UIPanel m_mainPanel;
	public Collider background_collider;

	[SerializeField]
	private UILabel m_title;
	[SerializeField]
	private UILabel m_copy;
	[SerializeField]
	private UIWidget m_background;

	/// <summary>
	/// Raised when the player quits the tutorial.
	/// </summary>
	public event Action OnQuit;

	private TutorialCustomTrigger m_trigger;
	private UIButton m_targetButton;
	private GameObject m_art;
	private Transform m_backgroundParent;
	private List<GameObject> m_forwardElements = new List<GameObject>();

	void Start()
	{
		EventDelegate.Add(continue_button.onClick, HandleContinueClicked);
		EventDelegate.Add(button_quit.onClick, HandleQuitClicked);
	}

	void OnDestroy()
	{
		EventDelegate.Remove(continue_button.onClick, HandleContinueClicked);
		EventDelegate.Remove(button_quit.onClick, HandleQuitClicked);
	}

	public void SetTutorialText(string title, string copy)
	{
		m_title.text = title;
		m_copy.text = copy;
	}

	public void BringForwardTutorialElement(GameObject element)
	{
		NGUITools.AdjustDepth(element, FORWARD_DEPTH);
		m_forwardElements.Add(element);
	}

	/// <summary>
	/// The step moves on when the trigger fires, or on continue unless the trigger hides it.
	/// </summary>
	public void SetTutorialTrigger(TutorialCustomTrigger trigger)
	{
		ReleaseTrigger();
		ReleaseTargetButton();
		NGUITools.SetActiveSelf(continue_button.gameObject, true);

		m_trigger = trigger;
		m_trigger.RegisterView(this);
		EventDelegate.Add(m_trigger.OnTriggered, HandleTriggered);
		m_trigger.TriggerActive();
	}

	/// <summary>
	/// With a target button the step moves on when it is clicked, and continue is hidden; without
	/// one, on continue.
	/// </summary>
	public void SetTutorialButton(UIButton targetButton)
	{
		ReleaseTrigger();
		ReleaseTargetButton();
		NGUITools.SetActiveSelf(continue_button.gameObject, targetButton == null);

		if (targetButton != null)
		{
			m_targetButton = targetButton;
			EventDelegate.Add(m_targetButton.onClick, HandleTargetButtonClicked);
		}
	}

	public void SetTutorialArt(GameObject art)
	{
		m_art = art;
		NGUITools.SetActiveSelf(m_art, true);
	}

	/// <summary>
	/// Moves the background under the target, so the target shows above it, until the step ends.
	/// </summary>
	public void PutBackgroundInTarget(GameObject target)
	{
		if (m_backgroundParent == null)
		{
			m_backgroundParent = m_background.transform.parent;
		}
		m_background.transform.parent = target.transform;
	}

	public void CloseTutorial()
	{
		ClearStep();
		gameObject.SetActive(false);
	}

	void HandleContinueClicked()
	{
		ShowNextStep();
	}

	void HandleTargetButtonClicked()
	{
		ShowNextStep();
	}

	void HandleTriggered()
	{
		ShowNextStep();
	}

	void HandleQuitClicked()
	{
		MonoSingleton<TutorialManager>.Instance.EndTutorialState();

		if (OnQuit != null)
		{
			OnQuit();
		}
	}

	void ShowNextStep()
	{
		ClearStep();
		MonoSingleton<TutorialManager>.Instance.NextTutorialStep();
	}

	/// <summary>
	/// Undoes what the shown step set up: its trigger, target button, raised widgets, art,
	/// background and cursor.
	/// </summary>
	void ClearStep()
	{
		ReleaseTrigger();
		ReleaseTargetButton();

		foreach (GameObject element in m_forwardElements)
		{
			if (element != null)
			{
				NGUITools.AdjustDepth(element, -FORWARD_DEPTH);
			}
		}
		m_forwardElements.Clear();

		if (m_art != null)
		{
			NGUITools.SetActiveSelf(m_art, false);
			m_art = null;
		}

		if (m_backgroundParent != null)
		{
			m_background.transform.parent = m_backgroundParent;
			m_backgroundParent = null;
		}

		NGUITools.SetActiveSelf(touch_cursor.gameObject, false);
	}

	void ReleaseTrigger()
	{
		if (m_trigger != null)
		{
			EventDelegate.Remove(m_trigger.OnTriggered, HandleTriggered);
			m_trigger.TriggerDestroy();
			m_trigger.Unregister();
			m_trigger = null;
		}
	}

	void ReleaseTargetButton()
	{
		if (m_targetButton != null)
		{
			EventDelegate.Remove(m_targetButton.onClick, HandleTargetButtonClicked);
			m_targetButton = null;
		}
	}
}
