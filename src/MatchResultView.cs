/*
 * Shows the end-of-match summary and handles the replay and return-to-menu buttons. Goal events
 * from MatchStateController's static event become per-scorer lines in two dictionaries, one per
 * team. When the match-ended event arrives, the handler asks MatchStateController to resolve the
 * result. Inside that callback it joins the lines, reads the final scores and prizes, and passes
 * them to Init, which fills every label. Init also stores the two scores that the replay metadata
 * and analytics events read later, so they report 0 until it runs. Handlers are attached in Start
 * and detached in OnDestroy.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

/// <summary>
/// Starts hidden and shows itself once the resolution of a finished match ends. While the match
/// runs it gathers scorer lines from goal events.
/// </summary>
public class MatchResultView : MonoBehaviour
{
    [SerializeField]
    TeamIDView m_teamIDView1, m_teamIDView2;
    [SerializeField]
    MatchTimeView m_matchTimeView;
    [SerializeField]
    GameObject m_stateView;
    [SerializeField]
    UIButton m_returnToMenuButton;
    [SerializeField]
    GameObject m_loadingSpinner;
    [SerializeField]
    UIButton m_replayButton;
    [SerializeField]
    UILabel m_goal1Label, m_goal2Label, m_goalSubscript1Label, m_goalSubscript2Label;
    [SerializeField]
    UISprite m_underscore1, m_underscore2;
    [SerializeField]
    UILabel m_possessionPercentage1Label, m_possessionPercentage2Label;
    [SerializeField]
    UILabel m_coinsAwardedLabel, m_reputationAwardedLabel;
    [SerializeField]
    UILabel m_activeTeamScoreInfoLabel, m_passiveTeamScoreInfoLabel;
    int m_activeTeamScore, m_passiveTeamScore;
    /// <summary>
    /// Keyed by scorer name so that a repeat scorer shares one line; each value is the full
    /// formatted line shown in the results.
    /// </summary>
    Dictionary<string, string> m_activeTeamScoreInfo = new Dictionary<string, string>();
    Dictionary<string, string> m_passiveTeamScoreInfo = new Dictionary<string, string>();

    /// <summary>
    /// Each score fills both the large goal label and the subscript label. Possession is not
    /// measured during play; it is estimated from each team's total midfield skill.
    /// </summary>
    public void Init(int activeTeamScore, int passiveTeamScore, int coinsAwarded, int reputationAwarded, string activeTeamScoreInfo, string passiveTeamScoreInfo)
    {
        m_activeTeamScore = activeTeamScore;
        m_passiveTeamScore = passiveTeamScore;
        m_goalSubscript1Label.text = activeTeamScore.ToString();
        m_goalSubscript2Label.text = passiveTeamScore.ToString();
        m_goal1Label.text = activeTeamScore.ToString();
        m_goal2Label.text = passiveTeamScore.ToString();
        float activeTeamMidfieldScore = TeamManager.ActiveTeam.TotalSkillInFormationArea(Team.FormationArea.Midfield);
        float passiveTeamMidfieldScore = TeamManager.PassiveTeam.TotalSkillInFormationArea(Team.FormationArea.Midfield);
        // The active share is truncated and the passive share is its complement, so the two always
        // sum to 100. For example, midfield totals of 20 and 10 give 20/30*100 = 66.67, shown as
        // 66% and 34%.
        int activeTeamPossessionPercentage = (int)((activeTeamMidfieldScore / (activeTeamMidfieldScore + passiveTeamMidfieldScore)) * 100f);
        m_possessionPercentage1Label.text = activeTeamPossessionPercentage + "%";
        m_possessionPercentage2Label.text = (100 - activeTeamPossessionPercentage) + "%";
        m_coinsAwardedLabel.text = coinsAwarded.ToString();
        m_reputationAwardedLabel.text = reputationAwarded.ToString();
        m_activeTeamScoreInfoLabel.text = activeTeamScoreInfo;
        m_passiveTeamScoreInfoLabel.text = passiveTeamScoreInfo;
    }

    /// <summary>
    /// Each line is followed by a newline. A team with no scorers yields an empty string, and two
    /// scorers yield two lines ending in a newline.
    /// </summary>
    void GetTeamScoreInfo(out string activeTeamScoreInfo, out string passiveTeamScoreInfo)
    {
        activeTeamScoreInfo = string.Empty;
        passiveTeamScoreInfo = string.Empty;
        foreach (string scoreInfo in m_activeTeamScoreInfo.Values)
        {
            activeTeamScoreInfo += scoreInfo + "\n";
        }
        foreach (string scoreInfo in m_passiveTeamScoreInfo.Values)
        {
            passiveTeamScoreInfo += scoreInfo + "\n";
        }
    }

    void MatchEventOccuredHandler(MatchStateController.MatchEvent matchEvent, float minute, params object[] args)
    {
        switch (matchEvent)
        {
            case MatchStateController.MatchEvent.MatchEnded:
                // The view is filled in and shown once resolution ends. A failed resolution awards
                // nothing, so both prizes show 0.
                MonoSingleton<MatchStateController>.Instance.ResolveMatchResult(delegate(bool isSuccessful, Dictionary<string, int> prizeDetails)
                {
                    {
                        // The spinner, crowd sound, underscore colours and camera change only
                        // inside the callback, so they stay as they were until resolution reports
                        // back.
                        NGUITools.SetActiveSelf(m_loadingSpinner, false);
                        MonoSingleton<CrowdSoundManager>.Instance.PlayResultsCrowdSounds();
                        m_underscore1.color = TeamManager.ActiveTeam.TeamBadge.m_color;
                        m_underscore2.color = TeamManager.PassiveTeam.TeamBadge.m_color;
                        CameraManager.SwitchCamera(CameraType.EyeInTheSky);
                        // The view is activated before Init writes the labels, so it appears in
                        // the same frame its values are set.
                        gameObject.SetActive(true);
                        string activeTeamScoreInfo;
                        string passiveTeamScoreInfo;
                        GetTeamScoreInfo(out activeTeamScoreInfo, out passiveTeamScoreInfo);
                        int activeTeamScore = MonoSingleton<MatchStateController>.Instance.ActiveTeamScore;
                        int passiveTeamScore = MonoSingleton<MatchStateController>.Instance.PassiveTeamScore;
                        // Prizes are read by the keys coins and reputation; a prize dictionary
                        // missing either key makes the indexer throw.
                        Init(activeTeamScore, passiveTeamScore, prizeDetails["coins"], prizeDetails["reputation"], activeTeamScoreInfo, passiveTeamScoreInfo);
                        //Restore the system sleep setting
                        Screen.sleepTimeout = SleepTimeout.SystemSetting;
                        //Stop video recording
                        if (Everyplay.IsRecording())
                        {
                            Everyplay.StopRecording();
                        }
                    }
                });
                break;

            case MatchStateController.MatchEvent.GoalScored:
                // Only goal events with exactly five arguments are recorded. The scorer name is
                // argument 0 and the team flag is argument 4; the other arguments are not read
                // here.
                if (args.Length == 5)
                {
                    string scorerName = (string)args[0];
                    bool isActiveTeam = (bool)args[4];
                    if (TeamManager.ActiveTeam != null && isActiveTeam == true)
                    {
                        if (m_activeTeamScoreInfo.ContainsKey(scorerName))
                        {
                            // A repeat active-team scorer gets the new minute appended. Goals at
                            // 12.8 and 58.1 give Name 12' and then Name 12' 58', with minutes
                            // truncated by the int cast.
                            string scoreInfo = m_activeTeamScoreInfo[scorerName] + " " + ((int)minute).ToString() + "'";
                            m_activeTeamScoreInfo[scorerName] = scoreInfo;
                        }
                        else
                        {
                            m_activeTeamScoreInfo.Add(scorerName, scorerName + " " + ((int)minute).ToString() + "'");
                        }
                    }
                    else if (TeamManager.PassiveTeam != null && isActiveTeam == false)
                    {
                        if (m_passiveTeamScoreInfo.ContainsKey(scorerName))
                        {
                            // Passive-team lines are built the other way round, minute first and
                            // name last, with each new minute prepended. This gives 12' Name and
                            // then 58' 12' Name.
                            string scoreInfo = ((int)minute).ToString() + "' " + m_passiveTeamScoreInfo[scorerName];
                            m_passiveTeamScoreInfo[scorerName] = scoreInfo;
                        }
                        else
                        {
                            m_passiveTeamScoreInfo.Add(scorerName, ((int)minute).ToString() + "' " + scorerName);
                        }
                    }
                }
                break;
        }
    }

    void Start()
    {
        //Only show replay button when device supports it
        m_replayButton.isEnabled = Helper.IsDeviceSupportedByEveryplay();
        // The handler is subscribed before the object is deactivated. The static event keeps
        // calling it while the view is hidden, which is how goals are collected and the match end
        // is noticed.
        MatchStateController.MatchEventOccured += MatchEventOccuredHandler;
        EventDelegate.Add(m_returnToMenuButton.onClick, HandleReturnToMenuButtonClick);
        EventDelegate.Add(m_replayButton.onClick, HandleReplayButtonClick);
        Everyplay.UploadDidComplete += HandleUploadDidComplete;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        MatchStateController.MatchEventOccured -= MatchEventOccuredHandler;
        EventDelegate.Remove(m_returnToMenuButton.onClick, HandleReturnToMenuButtonClick);
        EventDelegate.Remove(m_replayButton.onClick, HandleReplayButtonClick);

        Everyplay.UploadDidComplete -= HandleUploadDidComplete;
    }

    /// <summary>
    /// The video id is not used; the share event carries only the two scores stored by Init.
    /// </summary>
    void HandleUploadDidComplete(int videoId)
    {
        string eventKey = "replayShare";
        var segmentation = new Dictionary<string, object>()
        {
            { "playerGoals", m_activeTeamScore },
            { "oppoGoals", m_passiveTeamScore }
        };
        AnalyticsManager.TrackEvent(eventKey, segmentation);
    }

    void HandleReplayButtonClick()
    {
        // The active team is reported as home and the passive team as away.
        var metadata = new Dictionary<string, object>(){
            { "homeTeamName", TeamManager.ActiveTeam.Name},
            { "awayTeamName", TeamManager.PassiveTeam.Name},
            { "homeTeamScore", m_activeTeamScore},
            { "awayTeamScore", m_passiveTeamScore}
        };
        Everyplay.SetMetadata(metadata);
        Everyplay.PlayLastRecording();
        string eventKey = "replayView";
        var segmentation = new Dictionary<string, object>()
        {
            { "playerGoals", m_activeTeamScore },
            { "oppoGoals", m_passiveTeamScore }
        };
        AnalyticsManager.TrackEvent(eventKey, segmentation);
    }

    void ReturnToMenu()
    {
        // Both buttons stay disabled while the active team loads so that repeated taps cannot
        // start a second load. They are re-enabled only if loading fails, replay only where the
        // device supports it.
        m_returnToMenuButton.isEnabled = false;
        m_replayButton.isEnabled = false;
        // LoadActiveTeam runs as a coroutine on this object and reports through the callback
        // whether the team loaded.
        StartCoroutine(MonoSingleton<TeamManager>.Instance.LoadActiveTeam(delegate(bool isActiveTeamLoaded)
        {
            if (isActiveTeamLoaded)
            {
                MasterAudio.FadeAllPlaylistsToVolume(0f, 1f);
                //Return player's back to their previous skill prior to their injury
                for (int i = 0; i < TeamManager.ActiveTeam.MatchDayPlayers.Count; i++)
                {
                    // PreviousActiveSkills is read by the same index as MatchDayPlayers, so it
                    // must list skills in the same player order and hold at least as many entries.
                    TeamManager.ActiveTeam.MatchDayPlayers[i].SkillBeforeMatch = MonoSingleton<MatchStateController>.Instance.PreviousActiveSkills[i];
                }
                // The menu scene loads only when the mask callback runs, after the music fade has
                // started; unused assets are released after the load call.
                BackgroundMask.MaskBackground(1f, delegate()
                {
                    Application.LoadLevel("MainMenu");
                    Resources.UnloadUnusedAssets();
                });
            }
            else
            {
                m_returnToMenuButton.isEnabled = true;
                m_replayButton.isEnabled = Helper.IsDeviceSupportedByEveryplay();
            }
        }));
    }

    void HandleReturnToMenuButtonClick()
    {
        ReturnToMenu();
    }
}
