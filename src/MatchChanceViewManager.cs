/*
 * Drives the in-match HUD from match events. It listens to MatchStateController's static event and
 * to the scoreboard video's end callback, and shows, hides or restores the panel array, the state
 * view and the match timer. A goal by the player's own team starts a scoreboard video, and the HUD
 * comes back once that video reports its end. Match chances and resolutions strip the HUD back to
 * panels 0 and 3.
 */
using UnityEngine;

public class MatchChanceViewManager : MonoBehaviour {

	[SerializeField]
	private GameObject[] m_panelGOs; // 0 - Top PanelOne, 1- Player Avatars, 2- Score Board, 3- regular Top panel, 4- Banter
	[SerializeField]
	private GameObject m_stateView;
	[SerializeField]
	private MatchTimeView m_matchTimeView;
	[SerializeField]
	private ScoreboardVideoView m_scoreboardVideoView;
	
	
	// Use this for initialization
	void Start () {
		// Both events are static, so the handlers registered here stay referenced until OnDestroy
		// removes them.
		MatchStateController.MatchEventOccured += MatchEventOccuredHandler;
		ScoreboardVideoView.ScoreboardEndedCallback += ScoreboardEndedCallback;
		CrowdSoundManager.isMute = false;
	}

	void OnDestroy () {
		MatchStateController.MatchEventOccured -= MatchEventOccuredHandler;
		ScoreboardVideoView.ScoreboardEndedCallback -= ScoreboardEndedCallback;
	}
	
	void ScoreboardEndedCallback ()
	{
		for(int i = 0; i < m_panelGOs.Length; i++) {
			NGUITools.SetActiveSelf(m_panelGOs[i], true);	
		}
		
		NGUITools.SetActiveSelf(m_stateView, true);
		m_matchTimeView.ToggleView(true);
	}
	
	/*
	 * Handling Match Events from MatchState Controller
	 */
	void MatchEventOccuredHandler (MatchStateController.MatchEvent matchEvent, float minute, params object[] args)
	{
		switch (matchEvent) {
		case MatchStateController.MatchEvent.GoalScored:
			// Check if Goal is for Your Team
			if (args.Length == 5 && (bool)args[4] == true) {
				// This runs only when the event carries five arguments with the fifth set to true;
				// the 15 and both scores are passed straight to the video.
				m_scoreboardVideoView.Play (ScoreboardEvent.GoalScored, 15, MatchStateController.Instance.ActiveTeamShootingPlayer.Name, MatchStateController.Instance.ActiveTeamScore, MatchStateController.Instance.PassiveTeamScore);
			}
			break;
		case MatchStateController.MatchEvent.GoalMissed:
			for(int i = 0; i < m_panelGOs.Length; i++) {
				NGUITools.SetActiveSelf(m_panelGOs[i], true);	
			}
			
			NGUITools.SetActiveSelf(m_stateView, true);
			m_matchTimeView.ToggleView(true);
			break;
		case MatchStateController.MatchEvent.WalkOnPitch:
			if (Helper.IsDeviceSupportedByEveryplay ()) {
				if (!Everyplay.IsRecording ()) {
					Everyplay.StartRecording ();
				}
			}
			for(int i = 0; i < m_panelGOs.Length; i++) {
				NGUITools.SetActiveSelf(m_panelGOs[i], true);	
			}
			CameraManager.SwitchCamera(CameraType.EyeInTheSky);
			
			NGUITools.SetActiveSelf(m_stateView, true);
			m_matchTimeView.ToggleView(true);
			break;
		case MatchStateController.MatchEvent.MatchChance:
			m_matchTimeView.ToggleView(false);
			NGUITools.SetActiveSelf(m_stateView, false);
			
			for(int i = 0; i < m_panelGOs.Length; i++) {
				// Only indices 0 and 3 stay active; every other panel is switched off.
				NGUITools.SetActiveSelf(m_panelGOs[i], (i == 0 || i == 3));
			}
			break;
		case MatchStateController.MatchEvent.Tick:
			// Timer
			if (args.Length ==1) {
				// This needs exactly one argument. The second value is the fractional part of the
				// minute, so minute 12.75 passes 0.75.
				m_matchTimeView.StartTimer (minute, minute - (int)minute, (float)args [0]);	
			}
			break;
		case MatchStateController.MatchEvent.MatchResolved:
			m_matchTimeView.ToggleView(false);
			NGUITools.SetActiveSelf(m_stateView, false);
			
			for(int i = 0; i < m_panelGOs.Length; i++) {
				NGUITools.SetActiveSelf(m_panelGOs[i], (i == 0 || i == 3));
			}
			break;
			
		}
	}
}
