using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Parse;
using System.Threading.Tasks;
using System;

public class LeagueView : HubListView
{
    public struct LeagueEntry
    {
        public int rank;
        public string name;
        public Team.Badge badge;
        public int reputation;
    }

    //Use this to organise the league in a similar way to how they would be organised in real life
    private const int m_bucketSize = 50;

    [SerializeField]
    private UICenterOnChild m_centerOnChild;

    [SerializeField]
    private TutorialState m_leagueTutorial;

    void OnEnable()
    {
        SetStatusText("Retrieving League...");
        NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, true);

        StartCoroutine(GetLeague((isLeagueReceieved, leagueEntries, activeTeamLeagueEntryIndex) =>
        {
            // A successful query that returns no teams shows the same failure text as a failed
            // one.
            if (isLeagueReceieved && leagueEntries.Count > 0)
            {
                Transform activeTeamLeagueEntryTrans = null;
                NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, false);

                for (int i = 0; i < leagueEntries.Count; i++)
                {
                    LeagueEntryView leagueEntryView = Instantiate(m_entryViewPrefab).GetComponent<LeagueEntryView>();
                    AddToGrid(leagueEntryView.transform);
                    leagueEntryView.Init(leagueEntries[i], i == activeTeamLeagueEntryIndex);

                    // Find the place in the list of the active team if they are not in the first five
                    if (activeTeamLeagueEntryIndex > 4 && i == activeTeamLeagueEntryIndex)
                    {
                        activeTeamLeagueEntryTrans = leagueEntryView.transform;
                    }
                }

                if (activeTeamLeagueEntryTrans)
                {
                    StartCoroutine(CenterOnActiveTeam(activeTeamLeagueEntryTrans));
                }

                if (m_leagueTutorial && !m_leagueTutorial.IsComplete)
                {
                    MonoSingleton<TutorialManager>.Instance.SetTutorialState(m_leagueTutorial);
                }
            }
            else
            {
                SetStatusText("Failed to get league");
            }
        }));
    }

    #region Lifecycle

    private void Start()
    {
        // When MainMenuManager is not initialised yet the handler is never attached, so the list
        // is not cleared on leaving the screen.
        if(MonoSingleton<MainMenuManager>.IsInitialized)
        {
            MonoSingleton<MainMenuManager>.Instance.MainMenuScreenChanged += HandleMainMenuScreenChanged;
        }
    }

    private void OnDestroy()
    {
        if (MonoSingleton<MainMenuManager>.IsInitialized)
        {
            MonoSingleton<MainMenuManager>.Instance.MainMenuScreenChanged -= HandleMainMenuScreenChanged;
        }
    }
    #endregion

    #region Main menu callbacks

    private void HandleMainMenuScreenChanged(MainMenuManager.MainMenuScreens previousScreen, MainMenuManager.MainMenuScreens screenSelected)
    {
        // Clearing on leaving the League screen stops OnEnable adding a second copy of every row
        // next time.
        if (previousScreen == MainMenuManager.MainMenuScreens.League)
        {
            ClearList();
        }
    }

    private IEnumerator CenterOnActiveTeam(Transform activeTeamLeagueEntryTrans)
    {
        // Wait for the list to appear before centering on the relevant position
        m_centerOnChild.enabled = true;
        yield return new WaitForSeconds(1.0f);

        // Center on the league entry with the active team's rep
        m_centerOnChild.CenterOn(activeTeamLeagueEntryTrans);
        // Switched off again after the one centre so later drags of the list are not snapped to a
        // child.
        m_centerOnChild.enabled = false;
    }
    #endregion
    #region League Management

    /// <summary>
    /// Fetches one page of up to m_bucketSize teams around the active team. The callback runs only
    /// when both queries succeed; without a logged-in user or on a failure nothing is reported
    /// back.
    /// </summary>
    public IEnumerator GetLeague(Action<bool, List<LeagueEntry>, int> taskSuccessful = null)
    {
        if (MonoSingleton<ParseManager>.IsInitialized && ParseUser.CurrentUser != null)
        {
            // Greater-or-equal includes the active team itself in the count.
            ParseQuery<Team> queryGetNumOfTeamsAbove = new ParseQuery<Team>("Team")
                .WhereGreaterThanOrEqualTo("reputation", TeamManager.ActiveTeam.Reputation);

            // Find the number of teams that are above the active team's reputation
            Task<int> t1 = queryGetNumOfTeamsAbove.CountAsync();

            // Polling once per frame, rather than using a task continuation, keeps the code after
            // the wait on Unity's main thread.
            while (!t1.IsFaulted && !t1.IsCanceled && !t1.IsCompleted)
            {
                yield return null;
            }

            if (t1.IsFaulted || t1.IsCanceled)
            {
                Debug.LogError("Parse: Failed to get number of teams with more rep than active team");
            }
            else
            {
                Debug.Log("Parse: Successfully got number of teams with more rep than active team");

                // Calculate the nearest bucket index.
                int nearestBucketIndex = (int)(Mathf.Floor(t1.Result / (float)m_bucketSize) * m_bucketSize);

                /// When the count is a whole number of buckets (e.g. 100) the active team is the last
                /// of the previous bucket (teams 50 - 100), so that bucket is the one skipped to.
                int numberToSkip = (t1.Result > nearestBucketIndex) ? nearestBucketIndex : Mathf.Max(0, nearestBucketIndex - m_bucketSize);

                ParseQuery<Team> queryGetTeamsInBucket = new ParseQuery<Team>("Team")
                    .OrderByDescending("reputation")
                    .WhereNotEqualTo("name", string.Empty)
                    .WhereExists("name")
                    .Skip(numberToSkip);

                // Find the teams in the current bucket
                Task<IEnumerable<Team>> t2 = queryGetTeamsInBucket.Limit(m_bucketSize).FindAsync();

                while (!t2.IsFaulted && !t2.IsCanceled && !t2.IsCompleted)
                {
                    yield return null;
                }

                if (t2.IsFaulted || t2.IsCanceled)
                {
                    Debug.LogError("Parse: Failed to get teams in league");
                }
                else
                {
                    Debug.Log("Parse: Successfulluy got teams in league");

                    IEnumerable<Team> results = t2.Result;
                    List<LeagueEntry> leagueEntries = new List<LeagueEntry>();

                    // Ranks are derived from the skip and order in the page, not read from the
                    // server.
                    int rank = numberToSkip + 1;
                    // Stays -1, marking no row, unless the active team appears in this page.
                    int activeTeamLeagueEntryIndex = -1;
                    int index = 0;

                    foreach (Team team in results)
                    {
                        LeagueEntry leagueEntry = new LeagueEntry();

                        if (team.ObjectId == TeamManager.ActiveTeam.ObjectId)
                        {
                            activeTeamLeagueEntryIndex = index;

                            // Update the active teams reputation displayed in the player info at the top
                            MonoSingleton<MainMenuManager>.Instance.ActiveTeamReputationView.SetReputation(team);
                        }

                        leagueEntry.rank = rank;
                        leagueEntry.name = team.Name;
                        leagueEntry.badge = team.TeamBadge;
                        leagueEntry.reputation = team.Reputation;
                        leagueEntries.Add(leagueEntry);

                        rank++;
                        index++;
                    }

                    if (taskSuccessful != null)
                    {
                        taskSuccessful(!t2.IsFaulted && !t2.IsCanceled, leagueEntries, activeTeamLeagueEntryIndex);
                    }
                }
            }
        }
    }
    #endregion
}
