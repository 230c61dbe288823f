/*
 * Shows end-of-tutorial shot statistics and offers quit or continue. The chance manager calls
 * SetStats once the attempts run out; Continue asks that manager for more attempts and a new
 * chance and then hides this panel.
 */
using UnityEngine;

public class TutorialChanceStatsView : MonoBehaviour {
	
	private TutorialStats m_stats;
	
	[SerializeField]
	private UILabel m_label_attempts;
	[SerializeField] 
	private UILabel m_label_scored;
	[SerializeField]
	private UILabel m_label_missed;
	[SerializeField] 
	private UILabel m_label_accuracy;
	
	[SerializeField] private UILabel m_body_copy;
	
	[SerializeField] private UIButton m_quit_button;
	[SerializeField] private UIButton m_continue_button;
	
	[SerializeField] private TutorialChanceViewManager m_manager;
	
	// Use this for initialization
	void Start () {
		EventDelegate.Add(m_quit_button.onClick, HandleQuitButtonPress);
		EventDelegate.Add(m_continue_button.onClick, HandleContinueButtonPress);
	}
	
	public void HandleQuitButtonPress() {
		// Disabling the pressed button blocks a second press while the level loads.
		UIButton.current.enabled = false;
		Application.LoadLevel("MainMenu");
	}
	
	public void HandleContinueButtonPress() {
		// Attempts are raised before the reload, so the next finished chance is not counted past
		// the old limit.
		m_manager.IncreaseAttempts();
		
		m_manager.LoadTutorialChance();
		
		m_quit_button.transform.parent.gameObject.SetActive(false);
		
		m_continue_button.transform.parent.gameObject.SetActive(false);
		
		gameObject.SetActive(false);
	}
	
	public void SetStats(TutorialStats stats) {
		m_stats = stats;
		
		m_label_attempts.text = stats.goalsAttempted.ToString() + " of " + stats.maxAttempts.ToString();
		m_label_scored.text = stats.goalsScored.ToString();
		m_label_missed.text = stats.goalsMissed.ToString();
		
		// Accuracy is scored shots as a percentage of attempts. For example, 3 scored out of 4
		// gives 100/4*3 = 75.0%.
		float accuracy = 100.0f/stats.goalsAttempted * stats.goalsScored;
		
		m_label_accuracy.text = accuracy.ToString("f1") + "%";
		
		m_quit_button.gameObject.SetActive(true);
		m_continue_button.gameObject.SetActive(true);
	}
	
	public void OnDestroy() {
		EventDelegate.Remove(m_quit_button.onClick, HandleQuitButtonPress);
		EventDelegate.Remove(m_continue_button.onClick, HandleContinueButtonPress);
	}
}
