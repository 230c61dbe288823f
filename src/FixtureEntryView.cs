/*
 * One row of a fixture list, showing both teams, competition, round, leg, aggregate score and a
 * countdown. Init fills the row and starts the timer to the fixture's next state change; the
 * timer's tick and finish events update the label and flip the play button between open and
 * closed. Clicking play records the match type and moves to the challenge screen, with ladder rows
 * skipping the fixture and its playability check.
 */
using System;
using UnityEngine;

public class FixtureEntryView : MonoBehaviour
{
    [SerializeField] private TeamIDView m_homeTeamIDView;
    [SerializeField] private TeamIDView m_awayTeamIDView;
    [SerializeField] private UIButton m_playFixtureButton;
    [SerializeField] private UILabel m_competitionName;
    [SerializeField] private UILabel m_currentRound;
    [SerializeField] private UILabel m_leg;
    [SerializeField] private UILabel m_aggScore;
    [SerializeField] private UILabel m_timeToPlay;
    [SerializeField] private Timer m_timer;

    /// <summary>
    /// Set by the owner before a click; decides ladder or cup match type and whether a fixture is
    /// passed on.
    /// </summary>
    public bool IsLadder { get; set; }

    Fixture m_fixture;
    DateTime m_currentTime;

    private void Start()
    {
        EventDelegate.Add(m_playFixtureButton.onClick, HandlePlayFixtureButtonClicked);

        if (m_timer)
        {
            m_timer.TimerChanged += HandleTimerChanged;
            m_timer.TimerFinished += HandleTimerFinished;
        }
    }

    private void OnDestroy()
    {
        EventDelegate.Remove(m_playFixtureButton.onClick, HandlePlayFixtureButtonClicked);

        if (m_timer)
        {
            m_timer.TimerChanged -= HandleTimerChanged;
            m_timer.TimerFinished -= HandleTimerFinished;
        }
    }

    public void Init(Fixture fixture, DateTime currentTime)
    {
        m_fixture = fixture;
        m_playFixtureButton.isEnabled = m_fixture.IsPlayable(currentTime);

        // Kept so that later IsPlayable checks use the time given at Init (moved on when a countdown
        // opens the fixture) rather than the clock.
        m_currentTime = currentTime;
        m_timer.StartTimer(m_fixture.TimeToPlay(currentTime));

        m_homeTeamIDView.Init(fixture.Home);
        m_awayTeamIDView.Init(fixture.Away);
        m_competitionName.text = fixture.CompetitionName;
        m_currentRound.text = "Round: " + fixture.CurrentRound.ToString();
        m_leg.text = (fixture.IsFirstLeg ? "1st" : "2nd") + " leg";

        // Only second legs show the aggregate line; its text is set only when the first leg has a
        // result.
        if (!m_fixture.IsFirstLeg)
        {
            NGUITools.SetActiveSelf(m_aggScore.cachedGameObject, true);
            if (m_fixture.FirstLegHasResult)
            {
                m_aggScore.text = m_fixture.AwayAggregateScore.ToString() + " - " +
                    m_fixture.HomeAggregateScore.ToString() + " (agg)";
            }
        }
    }

    private void HandlePlayFixtureButtonClicked()
    {
        // Disabled first so repeated clicks do nothing; a cup fixture that is no longer playable
        // leaves it disabled with no screen change.
        m_playFixtureButton.isEnabled = false;
        GameData.Instance.CurrentMatchType = IsLadder ? GameData.MatchType.Ladder : GameData.MatchType.Cup;

        if (IsLadder)
        {
            MonoSingleton<MainMenuManager>.Instance.SwitchToChallengeScreen(IsLadder, null);
        }
        else
        {
            if (m_fixture.IsPlayable(m_currentTime))
            {
                GameData.Instance.FixtureID = m_fixture.ObjectId;
                MonoSingleton<MainMenuManager>.Instance.SwitchToChallengeScreen(IsLadder, m_fixture);
            }
        }
    }

    private void HandleTimerChanged(string time)
    {
        // An enabled button means the countdown runs to closing; a disabled one, to opening.
        m_timeToPlay.text = (m_playFixtureButton.isEnabled ? "Closing in " : "Opening in ") + time;
    }

    private void HandleTimerFinished()
    {
        // m_currentTime is the time the countdown ran from, so this tests the state it counted down
        // in. An open fixture closes; a waiting fixture opens, from the first moment after its Start
        // (IsPlayable's bounds are strict), and counts down its Duration.
        if (m_fixture.IsPlayable(m_currentTime))
        {
            m_playFixtureButton.isEnabled = false;
            m_timeToPlay.text = "Closed";
        }
        else
        {
            m_playFixtureButton.isEnabled = true;
            m_currentTime = m_fixture.Start.AddTicks(1);
            m_timer.StartTimer(m_fixture.Duration);
        }
    }
}
