/*
 * Runs tutorials built from TutorialState children and stores each state's completion as a 0/1 int
 * in PlayerPrefs under the state's key. SetTutorialState starts a state only if its flag is unset,
 * showing its first step through the UI view; otherwise it runs the completion callback at once.
 * NextTutorialStep advances the current state. Past the last step it sets the flag, hides the
 * state and the UI, then runs the callback once. Awake registers the singleton and loads flags
 * into every child state, inactive ones included.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager : MonoSingleton<TutorialManager> {

	public delegate void ResetAllTutorialsHandler();
	public event ResetAllTutorialsHandler OnResetAllTutorials;

	[SerializeField]
	private TutorialUIView m_tutorial_ui;

	private TutorialState m_current_state;

	public TutorialUIView tutorial_ui {
		get {
			return m_tutorial_ui;
		}
	}

	void Awake()
	{
		MonoSingleton<TutorialManager>.Instance = this;

		this.GetAllTutorialFlags ();
	}

	public void ShowTutorialStep(TutorialStep step)
	{
		m_tutorial_ui.gameObject.SetActive (true);

		m_tutorial_ui.SetTutorialText (step.default_title, step.default_copy);

		// This uses Unity's object bool test, so a destroyed widget counts as absent.
		if (step.target_widget)
		{
			m_tutorial_ui.BringForwardTutorialElement(step.target_widget.gameObject);
		}
		// Only steps without a custom trigger pass their target_button to the view.
		if (step.trigger != null)
		{
			m_tutorial_ui.SetTutorialTrigger(step.trigger);
		}
		else
		{
			m_tutorial_ui.SetTutorialButton(step.target_button);
		}
		if (step.art_panel != null)
		{
			m_tutorial_ui.SetTutorialArt(step.art_panel);
		}
	}

	public Dictionary<string,bool> GetPerfsFlagData()
	{
		Dictionary<string,bool> data = new Dictionary<string, bool>();

		// Passing true includes inactive children, so states not yet started are listed too.
		TutorialState[] states = this.GetComponentsInChildren<TutorialState> (true);

		foreach (TutorialState state in states) {
			// States sharing a key write the same entry, so the dictionary can hold fewer entries
			// than there are states.
			data[state.GetKey()] = GetTutorialFlag(state.GetKey());
		}

		return data;
	}

	public void SetTutorialState(TutorialState state, System.Action callbackStateComplete = null)
	{
		if (state == null)
		{
			Debug.LogWarning("null tutorial state assigned");
			return;
		}

		string key = state.GetKey ();
		bool stateComplete = GetTutorialFlag (key);

		if (!stateComplete)
		{
			m_current_state = state;
			Debug.Log ("Set current state to " + m_current_state.GetKey ());
			state.gameObject.SetActive (true);

			if (callbackStateComplete != null)
			{
				// A callback set earlier stays when none is passed here.
				state.OnTutorialComplete = callbackStateComplete;
			}
			
			ShowTutorialStep(state.GetFirstStep());
		}
		else
		{
			if (callbackStateComplete != null)
			{
				callbackStateComplete();
			}
		}
	}

	public bool GetTutorialFlag(string key)
	{
		//PlayerPrefs doesn't have a Boolean method (hence int)
		int flag = PlayerPrefs.GetInt (key);

		// Missing keys read as 0, so a tutorial never run counts as incomplete. Any positive value
		// counts as done.
		return (flag > 0);
	}

	public void SetTutorialFlag(string key, bool state)
	{
		PlayerPrefs.SetInt (key, state ? 1 : 0);
	}

	public void ResetAllTutorials()
	{
		SetAllTutorialFlags (false);
	}

	public void GetAllTutorialFlags()
	{
		TutorialState[] states = this.GetComponentsInChildren<TutorialState> (true);

		foreach (TutorialState state in states) {
			state.IsComplete = GetTutorialFlag(state.GetKey());
		}
	}

	public void SetAllTutorialFlags(bool state)
	{
		TutorialState[] states = this.GetComponentsInChildren<TutorialState> (true);

		foreach (TutorialState s in states) {
			SetTutorialFlag(s.GetKey(), state);
			s.IsComplete = state;
		}
	}

	public void NextTutorialStep()
	{
		// Requires SetTutorialState to have set a current state first.
		TutorialStep next_step = m_current_state.GetNextStep ();

		if (next_step != null)
		{
			ShowTutorialStep(next_step);
		}
		else
		{
			SetTutorialFlag(m_current_state.GetKey(), true);

			// The state and UI are closed before the callback runs, so the callback may start
			// another state.
			EndTutorialState();
			if (m_current_state.OnTutorialComplete != null)
			{
				System.Action callback = m_current_state.OnTutorialComplete;
				// Cleared before the call so it runs only once, as the call may set another state.
				m_current_state.OnTutorialComplete = null;
				callback();
			}
		}
	}

	public void EndTutorialState()
	{
		if (m_current_state != null)
		{
			m_current_state.gameObject.SetActive(false);
		}

		if (m_tutorial_ui)
		{
			m_tutorial_ui.CloseTutorial();
		}
	}
}
