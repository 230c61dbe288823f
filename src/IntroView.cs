/*
 * Shows the pre-match intro: team-coloured name lines, the intro camera and a skip button that
 * only works after the match players have preloaded. It hides itself when the match reports the
 * walk onto the pitch.
 */
using UnityEngine;
using System.Collections;

public class IntroView : MonoBehaviour
{
    [SerializeField]
    UIButton m_skipButton;
    [SerializeField]
    UISprite m_activeTeamNameLine;
    [SerializeField]
    UISprite m_passiveTeamNameLine;

    bool m_scene_preload_complete;

	void Start ()
    {
        EventDelegate.Add(m_skipButton.onClick, HandleSkipButtonClick);

        m_activeTeamNameLine.color = TeamManager.ActiveTeam.TeamBadge.m_color;
        m_passiveTeamNameLine.color = TeamManager.PassiveTeam.TeamBadge.m_color;

        StartCoroutine(WaitForScenePreload());
        MatchStateController.MatchEventOccured += MatchEventOccuredHandler;

        CameraManager.SwitchCamera(CameraType.IntroCam);
	}

    void MatchEventOccuredHandler(MatchStateController.MatchEvent matchEvent, float minute, params object[] args)
    {
        switch (matchEvent)
        {
            case MatchStateController.MatchEvent.WalkOnPitch:
                // Deactivating does not destroy the view, so the static event subscription stays
                // until OnDestroy.
                this.gameObject.SetActive(false);
                break;

            default:
                break;
        }
    }

    IEnumerator WaitForScenePreload()
    {
        while (MatchChanceManager.Instance == null || !MatchChanceManager.Instance.PlayersPreloaded)
        {
            // Yielding a value that is not a yield instruction waits one frame, so this polls
            // every frame until MatchChanceManager exists and reports its players preloaded.
            yield return false;
        }

        m_scene_preload_complete = true;
    }

    void HandleSkipButtonClick()
    {
        if (m_scene_preload_complete)
        {
            MatchStateController.Instance.SkipIntroView = true;
        }
    }

    void OnDestroy()
    {
        EventDelegate.Remove(m_skipButton.onClick, HandleSkipButtonClick);

        MatchStateController.MatchEventOccured -= MatchEventOccuredHandler;
    }
}
