/*
 * Lists the active team's upcoming home fixtures whenever the view is enabled. OnEnable gets the
 * server's UTC time from ParseManager, then runs GetFixtures with that time. Both steps report
 * back through callbacks, so the grid is built inside nested lambdas, with a ladder entry placed
 * ahead of any fixture entries.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;

public class FixturesView : HubListView
{
    [SerializeField]
    GameObject m_ladderEntryView;
    FixtureEntryView ladderEntryView;

    void OnEnable()
    {
        SetStatusText("Retrieving Fixtures...");

        StartCoroutine(ParseManager.Instance.GetCurrentUTCServerTime(
            (bool isTimeRefreshed, DateTime currentTime) =>
            {
                if (isTimeRefreshed)
                {
                    StartCoroutine(GetFixtures(currentTime,
                    (bool hasGotFixtures, List<Fixture> fixtures) =>
                    {
                        if (hasGotFixtures && fixtures != null && fixtures.Count > 0)
                        {
                            this.AddLadderEntryView();
                            for (int i = 0; i < fixtures.Count; ++i)
                            {
                                // Each fixture gets its own copy of the base class's entry prefab,
                                // which is added to the grid before Init receives the fixture and
                                // the server time.
                                var fixtureEntryView = Instantiate(m_entryViewPrefab).GetComponent<FixtureEntryView>();
                                this.AddToGrid(fixtureEntryView.transform);
                                fixtureEntryView.Init(fixtures[i], currentTime);
                            }
                        }
                        else
                        {
                            this.AddLadderEntryView();
                        }

                        // The status label is hidden once the fixtures callback has run, or
                        // below when no server time came.
                        NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, false);
                    }));
                }
                else
                {
                    // Without a refreshed server time no query runs, and the list shows only the
                    // ladder entry.
                    this.AddLadderEntryView();
                    NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, false);
                }
            }));
    }

    void AddLadderEntryView()
    {
        // Repeated calls add at most one ladder entry while the stored one still exists.
        if (ladderEntryView == null)
        {
            ladderEntryView = Instantiate(m_ladderEntryView).GetComponent<FixtureEntryView>();
            ladderEntryView.IsLadder = true;
            this.AddToGrid(ladderEntryView.transform);
        }
    }

    public IEnumerator GetFixtures(DateTime currentTime, Action<bool, List<Fixture>> taskSuccessful = null)
    {
        // When ParseManager is not initialized, the coroutine ends at once and never invokes the
        // callback.
        if (ParseManager.IsInitialized)
        {
            // Matches fixtures where the active team plays at home, that have no result yet and
            // whose finish is later than the server time. The related home, away, competition and
            // first-leg objects are fetched with them, and at most 20 rows come back.
            Task<IEnumerable<Fixture>> fixturesTask = new ParseQuery<Fixture>("Fixture")
                .WhereEqualTo("home", TeamManager.ActiveTeam)
                .WhereDoesNotExist("result")
                .WhereGreaterThan("finish", currentTime)
                .Include("home")
                .Include("away")
                .Include("competition")
                .Include("competition.type")
                .Include("firstLeg")
                .Include("firstLeg.result")
                .Limit(20)
                .FindAsync();

            // Polls once per frame until the task has faulted, been canceled or completed.
            while (!fixturesTask.IsFaulted && !fixturesTask.IsCanceled && !fixturesTask.IsCompleted)
            {
                yield return null;
            }

            // On failure the callback still receives this empty list, paired with false.
            var result = new List<Fixture>();
            if (fixturesTask.IsFaulted || fixturesTask.IsCanceled)
            {
                print("Parse: Failed to get fixtures");
            }
            else
            {
                print("Parse: Successfully got fixtures");

                foreach (var fixture in fixturesTask.Result)
                {
                    result.Add(fixture);
                }
            }

            if (taskSuccessful != null)
            {
                taskSuccessful(!fixturesTask.IsFaulted && !fixturesTask.IsCanceled, result);
            }
        }
    }
}
