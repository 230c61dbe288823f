/*
 * Counts how often each match chance is played and turned into a goal, both in the active team's
 * local stats and in Parse "MatchChance" rows shared by all players. It then picks chances by
 * difficulty tier from tables ordered by conversion percentage. Start subscribes to
 * MatchChanceManager events, seeds missing team entries, fetches the global rows in a coroutine
 * and builds the cached team tables. HandleMatchChanceStarted and HandleGoalScored bump the
 * counters. SaveMatchStats recomputes conversionPercentage for the chances played and writes them
 * back. GetNextChanceByDifficultyTier uses a populated team table or else the global one, splits
 * its names into tiers and returns a random name from the requested tier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Parse;
using System;

public class MatchChanceOrganizer : MonoSingleton<MatchChanceOrganizer>
{
    /// <summary>
    /// Selects which cached table GetNextChanceByDifficultyTier reads; a team choice falls back to
    /// Global when that team's table is empty.
    /// </summary>
    public enum ChanceTableType
    {
        Global,
        ActiveTeam,
        PassiveTeam
    }

    /// <summary>
    /// Conversion tables keep chances played at least this many times, while
    /// GetActiveTeamUnplayedChanceNames keeps those played at most this many, so a chance played
    /// exactly twice appears in both.
    /// </summary>
    const int m_minNumOfChancePlays = 2;

    /// <summary>
    /// Parse rows keyed by chance name, filled only by GetMatchStats and only for names defined in
    /// the client chance JSON. While it is empty, SaveMatchStats does nothing and goals are not
    /// counted globally.
    /// </summary>
    Dictionary <string, ParseObject> m_globalMatchChanceStats = new Dictionary<string, ParseObject>();
    /// <summary>
    /// Names of chances with a server row that were started this session, each listed once;
    /// SaveMatchStats saves only these rows.
    /// </summary>
    List <string> m_matchChancesPlayedNames = new List<string>();

    /// <summary>
    /// Global chance name to conversion percentage, built in ascending order once the global rows
    /// arrive; stays empty if the fetch fails or Parse is not initialized.
    /// </summary>
    Dictionary<string, float> m_globalChanceNamesOrderedByConversion = new Dictionary<string, float>();

    // Cached to improve performance
    Dictionary<string, float> m_activeTeamChanceNamesOrderedByConversion = new Dictionary<string, float>();
    /// <summary>
    /// Like the active team table, built only once in Start and only when the team's stats are data
    /// rich; an empty table makes selection use the global one.
    /// </summary>
    Dictionary<string, float> m_passiveTeamChanceNamesOrderedByConversion = new Dictionary<string, float>();

    /// <summary>
    /// A team table counts as populated only when at least one chance reached the minimum play
    /// count.
    /// </summary>
    public bool AreActiveTeamChancesPopulated
    {
        get { return (m_activeTeamChanceNamesOrderedByConversion.Count == 0) ? false : true; }
    }

    public bool ArePassiveTeamChancesPopulated
    {
        get { return (m_passiveTeamChanceNamesOrderedByConversion.Count == 0) ? false : true; }
    }
    
    /// <summary>
    /// Registers this component as the shared instance in Awake, ahead of Start.
    /// </summary>
    void Awake()
    {
        MonoSingleton<MatchChanceOrganizer>.Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // Without a MatchChanceManager no handlers are attached, so neither local nor global
        // counters are ever incremented by events.
        if (MatchChanceManager.Instance != null)
        {
            MatchChanceManager.Instance.GoalScoredEvent += HandleGoalScored;
            MatchChanceManager.Instance.MatchChanceStarted += HandleMatchChanceStarted;
        }

        // Seeding comes before the team tables are built below, so every chance named in the JSON
        // already has zeroed counts to read.
        SynchMatchChancesWithTeam();

        // Runs as a coroutine, so the global table is still empty when Start returns and fills in
        // later.
        StartCoroutine(GetMatchStats()); // Get this only at the game start since stats are the same for all players

        // ActiveTeam is dereferenced without a check and must be set before Start; PassiveTeam may
        // be null.
        if(TeamManager.ActiveTeam.AreChanceStatsDataRich())
            m_activeTeamChanceNamesOrderedByConversion  = GetTeamChanceNamesOrderedByConversion(TeamManager.ActiveTeam);

        if(TeamManager.PassiveTeam != null && TeamManager.PassiveTeam.AreChanceStatsDataRich())
            m_passiveTeamChanceNamesOrderedByConversion = GetTeamChanceNamesOrderedByConversion(TeamManager.PassiveTeam);
    }

    /// <summary>
    /// Detaches the same handlers so the manager keeps no references to a destroyed organizer.
    /// </summary>
    void OnDestroy()
    {
        if (MatchChanceManager.Instance != null)
        {
            MatchChanceManager.Instance.GoalScoredEvent -= HandleGoalScored;
            MatchChanceManager.Instance.MatchChanceStarted -= HandleMatchChanceStarted;
        }
    }

    /// <summary>
    /// Gives the active team an entry for every chance named in the chance JSON, each new one
    /// starting at zero plays and zero conversions. Existing entries, including names no longer in
    /// the JSON, are left as they are.
    /// </summary>
    public void SynchMatchChancesWithTeam()
    {
        List<string> keys = new List<string>(GameData.Instance.match_chance_json_list.GetKeys());

        // A null stats dictionary is replaced by a fresh one holding every JSON chance.
        if(TeamManager.ActiveTeam.MatchChanceStats == null)
        {
            TeamManager.ActiveTeam.MatchChanceStats = new Dictionary<string, object>();

            foreach(string chanceName in keys)
            {
                Dictionary<string, object> chanceObject = new Dictionary<string, object>()
                {
                    {"timesPlayed", 0},
                    {"timesConverted", 0}
                };

                TeamManager.ActiveTeam.MatchChanceStats.Add(chanceName, chanceObject);
            }
        }
        else
        {
            foreach (string chanceName in keys)
            {
                // Only missing names are added, so calling this again never resets existing
                // counts.
                if (!TeamManager.ActiveTeam.MatchChanceStats.ContainsKey(chanceName))
                {
                    Dictionary<string, object> chanceObject = new Dictionary<string, object>()
                    {
                        {"timesPlayed", 0},
                        {"timesConverted", 0}
                    };

                    TeamManager.ActiveTeam.MatchChanceStats.Add(chanceName, chanceObject);
                }
            }
        }
    }

    /// <summary>
    /// Queries every MatchChance row, keeps those whose name appears in the chance JSON, then
    /// rebuilds the global conversion table. When Parse is not initialized it does nothing and
    /// never invokes the callback.
    /// </summary>
    public IEnumerator GetMatchStats(Action<bool> taskSuccessful = null)
    {
        if (ParseManager.IsInitialized) // Parse setup is done
        {
            var query = new ParseQuery<ParseObject>("MatchChance");

            var getAllChancesTask = query.FindAsync();

            // Polls once per frame until the task finishes, so the main thread is not blocked
            // while waiting.
            while (!getAllChancesTask.IsFaulted && !getAllChancesTask.IsCanceled && !getAllChancesTask.IsCompleted)
                yield return null;

            if (getAllChancesTask.IsFaulted || getAllChancesTask.IsCanceled)
                Debug.LogError("Parse: Failed to get match chance stats");
            else
            {
                print("Parse: Successfully got match chance stats");

                var results = getAllChancesTask.Result;
                List<string> clientJSONChanceNames = new List<string>(GameData.Instance.match_chance_json_list.GetKeys());

                // Dictionary.Add throws on a name already present, so each kept name must occur in
                // one row only and the dictionary must start out empty.
                foreach (var result in results)
                {
                    // A row without a name reads as an empty string.
                    string chanceName = ParseManager.GetParseObjectData<string>(result, "name", string.Empty);

                    if (clientJSONChanceNames.Contains(chanceName))   // Contain object's name only if it is defined in chance json file
                        m_globalMatchChanceStats.Add(chanceName, result);
                }

                m_globalChanceNamesOrderedByConversion = GetGlobalChanceNamesOrderedByConversion();
            }


            // The callback gets true only when the query neither faulted nor was cancelled.
            if (taskSuccessful != null)
                taskSuccessful(!getAllChancesTask.IsFaulted && !getAllChancesTask.IsCanceled);
        }
    }

    /// <summary>
    /// Does nothing, not even calling the callback, until global rows exist. Otherwise it
    /// recomputes conversionPercentage for each chance started this session from that row's
    /// incremented counters, then saves all those rows in one batch.
    /// </summary>
    public IEnumerator SaveMatchStats(Action<bool> taskSuccessful = null)
    {
        if (m_globalMatchChanceStats.Count != 0) // Parse sent back data
        {
            List<ParseObject> chancesToSave = new List<ParseObject>(); 

            foreach (string chanceName in m_matchChancesPlayedNames)
            {
                var timesPlayed = ParseManager.GetParseObjectData<int>(m_globalMatchChanceStats[chanceName], "timesPlayed", 0);
                var timesConverted = ParseManager.GetParseObjectData<int>(m_globalMatchChanceStats[chanceName], "timesConverted", 0);

                // Example: a row at 10 plays and 3 conversions stores 30.
                m_globalMatchChanceStats[chanceName]["conversionPercentage"] = CalculateConversionPercentage(timesPlayed, timesConverted);

                chancesToSave.Add(m_globalMatchChanceStats[chanceName]);
            }

            var saveMatchStatsTask = ParseObject.SaveAllAsync(chancesToSave);

            while (!saveMatchStatsTask.IsFaulted && !saveMatchStatsTask.IsCanceled && !saveMatchStatsTask.IsCompleted)
                yield return null;

            if (saveMatchStatsTask.IsFaulted || saveMatchStatsTask.IsCanceled)
                Debug.LogError("Parse: Failed to save the match chance stats");
            else
                Debug.Log("Parse: Match chance stats successfully saved");

            if (taskSuccessful != null)
                taskSuccessful(!saveMatchStatsTask.IsFaulted && !saveMatchStatsTask.IsCanceled);
        }
    }

    /// <summary>
    /// Returns the names the active team has played at most the minimum count, fewest plays first.
    /// For example, plays of 2, 0 and 1 are returned in the order 0, 1, 2.
    /// </summary>
    public List<string> GetActiveTeamUnplayedChanceNames()
    {
        List<KeyValuePair<string, int>> chances = new List<KeyValuePair<string, int>>();

        Dictionary<string, object> chanceStats = TeamManager.ActiveTeam.MatchChanceStats;

        foreach (KeyValuePair<string, object> chanceStat in chanceStats)
        {
            // Convert.ToInt32 accepts any boxed numeric value, whereas an unboxing cast would need
            // exactly an int.
            int timesPlayed = System.Convert.ToInt32(((Dictionary<string, object>)chanceStat.Value)["timesPlayed"]);

            if (timesPlayed <= m_minNumOfChancePlays)
                chances.Add(new KeyValuePair<string,int>(chanceStat.Key, timesPlayed));
        }

        // List.Sort is not stable, so names with equal play counts come out in no fixed order.
        chances.Sort(delegate(KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair)
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        });

        List<string> orderedChanceNames = new List<string>();

        foreach (KeyValuePair<string, int> entry in chances)
            orderedChanceNames.Add(entry.Key);

        return orderedChanceNames;
    }

    /// <summary>
    /// Builds a conversion table from a team's local stats, taking only chances played at least the
    /// minimum number of times.
    /// </summary>
    public Dictionary<string, float> GetTeamChanceNamesOrderedByConversion(Team t)
    {
        List<KeyValuePair<string, float>> conversionPercChanceNames = new List<KeyValuePair<string,float>>();

        Dictionary<string, object> chanceStats = t.MatchChanceStats;

        foreach (KeyValuePair<string, object> chanceStat in chanceStats)
        {
            int timesPlayed = System.Convert.ToInt32(((Dictionary<string, object>)chanceStat.Value)["timesPlayed"]);

            if (timesPlayed >= m_minNumOfChancePlays)
            {
                int timesConverted = System.Convert.ToInt32(((Dictionary<string, object>)chanceStat.Value)["timesConverted"]);

                conversionPercChanceNames.Add(new KeyValuePair<string, float>(chanceStat.Key, CalculateConversionPercentage(timesPlayed, timesConverted)));
            }
        }

        return SortChancesByConversion(conversionPercChanceNames);
    }

    /// <summary>
    /// Same as the team version but reads the Parse rows, where a missing field counts as 0.
    /// </summary>
    public Dictionary<string, float> GetGlobalChanceNamesOrderedByConversion()
    {
        List<KeyValuePair<string, float>> conversionPercChanceNames = new List<KeyValuePair<string,float>>();

        // Sort by conversion percentage
        foreach (KeyValuePair<string, ParseObject> globalMatchChanceStat in m_globalMatchChanceStats)
        {
            var timesPlayed = ParseManager.GetParseObjectData<int>(globalMatchChanceStat.Value, "timesPlayed", 0);

            if (timesPlayed >= m_minNumOfChancePlays)
            {
                var timesConverted = ParseManager.GetParseObjectData<int>(globalMatchChanceStat.Value, "timesConverted", 0);

                conversionPercChanceNames.Add(new KeyValuePair<string, float>(globalMatchChanceStat.Key, CalculateConversionPercentage(timesPlayed, timesConverted)));
            }
        }

        return SortChancesByConversion(conversionPercChanceNames);
    }

    /// <summary>
    /// Sorts ascending by percentage and copies the pairs into a new dictionary in that order.
    /// Callers read the keys back in enumeration order to form tiers, so the lowest conversion
    /// comes first.
    /// </summary>
    public Dictionary<string, float> SortChancesByConversion(List<KeyValuePair<string, float>> chances)
    {
        chances.Sort(delegate(KeyValuePair<string, float> firstPair, KeyValuePair<string, float> nextPair)
        {
            return firstPair.Value.CompareTo(nextPair.Value);
        });

        Dictionary<string, float> orderedChances = new Dictionary <string, float>();

        foreach (KeyValuePair<string, float> entry in chances)
        {
            orderedChances.Add(entry.Key, entry.Value);
        }

        return orderedChances;
    }

    /// <summary>
    /// A tier at or beyond the number of groups Split produced takes the last group. An empty list
    /// has no group, so it throws.
    /// </summary>
    public List<string> GetRangeByTierIndex(List<string> orderedChanceNames, int tierIndexToGet)
    {
        List<List<string>> ranges = Split(orderedChanceNames);
        // Example: with 3 groups, tier 5 reads index 2 and tier -1 reads index 0.
        return ranges[Mathf.Clamp(tierIndexToGet, 0, ranges.Count - 1)];
    }

    /// <summary>
    /// Cuts the list into consecutive chunks of ceil(count / NumOfDifficultyTiers) names each. For
    /// example, 10 names and 3 tiers give a chunk size of 4 and groups of 4, 4 and 2. 2 names and 3
    /// tiers give a size of 1 and only 2 groups, so there can be fewer groups than tiers. An empty
    /// list gives no groups.
    /// </summary>
    public List<List<string>> Split(List<string> source)
    {
        return source
            .Select((x, i) => new { Index = i, Value = x })
            .GroupBy(x => x.Index / Mathf.CeilToInt((float)source.Count / (float)MonoSingleton<MatchStateManager>.Instance.NumOfDifficultyTiers)) // Make sure to divide the number with a whole value. We do not want decimals
            .Select(x => x.Select(v => v.Value).ToList())
            .ToList();
    }

    /// <summary>
    /// Returns a random name from the requested tier of the chosen table, paired with its
    /// conversion percentage.
    /// </summary>
    public KeyValuePair<string, float> GetNextChanceByDifficultyTier(int difficultyTier, ChanceTableType chanceTableType)
    {
        Dictionary<string, float> chanceTable = m_globalChanceNamesOrderedByConversion;

        // Pick the most significant chance table
        if (chanceTableType == ChanceTableType.ActiveTeam && AreActiveTeamChancesPopulated)
            chanceTable = m_activeTeamChanceNamesOrderedByConversion;
        else if (chanceTableType == ChanceTableType.PassiveTeam && ArePassiveTeamChancesPopulated)
            chanceTable = m_passiveTeamChanceNamesOrderedByConversion;

        List<string> chanceNames = new List<string>();
        
        foreach (KeyValuePair<string, float> entry in chanceTable)
            chanceNames.Add(entry.Key);

        List<string> chanceNamesRange = GetRangeByTierIndex(chanceNames, difficultyTier);

        // The int overload of Random.Range excludes the upper bound, so every index in the tier
        // can be picked and none past its end.
        string key = chanceNamesRange[UnityEngine.Random.Range(0, chanceNamesRange.Count)];

        return new KeyValuePair<string, float>(key, chanceTable[key]);
    }

    /// <summary>
    /// Gives the share of plays that converted, in percent. Zero conversions return 0 without
    /// dividing, so zero plays also give 0. Example: 4 plays with 1 conversion give 25.
    /// </summary>
    public float CalculateConversionPercentage(int timesPlayed, int timesConverted)
    {
        float convPercentage = 0;

        if (timesConverted != 0)
            convPercentage = (float)timesConverted / (float)timesPlayed * 100.0f;

        return convPercentage;
    }

    /// <summary>
    /// When isGlobal is set, it increments the field on the Parse row in memory, which only
    /// SaveMatchStats persists, and the name must have a row. Otherwise it bumps the active team's
    /// local count and does nothing if the team has no entry for the name.
    /// </summary>
    public void IncreaseMatchStat(string chanceName, string statType, bool isGlobal)
    {
        if(isGlobal)
        {
            m_globalMatchChanceStats[chanceName].Increment(statType);
        }
        else
        {
            Dictionary<string, object> chanceStat = TeamManager.ActiveTeam.GetMatchChanceStat(chanceName);

            if (chanceStat != null)
            {
                int count = System.Convert.ToInt32(chanceStat[statType]);
                ++count;
                // The stored value is now a boxed int whatever numeric type it held before.
                TeamManager.ActiveTeam.GetMatchChanceStat(chanceName)[statType] = count;
            }
        }
    }

    void HandleMatchChanceStarted()
    {
        // The chance name comes from the manager at event time, so it must already be set when the
        // event fires.
        string chanceName = MatchChanceManager.Instance.m_chance_name;

        // Names are recorded once so SaveMatchStats saves each played chance a single time. A
        // chance with no server row has no global counts.
        if(m_globalMatchChanceStats.ContainsKey(chanceName))
        {
            if (!m_matchChancesPlayedNames.Contains(chanceName))
                m_matchChancesPlayedNames.Add(chanceName);
            
            IncreaseMatchStat(chanceName, "timesPlayed", true);
        }

        // The team play count is bumped whether or not a global row exists.
        IncreaseMatchStat(chanceName, "timesPlayed", false);
    }

    /// <summary>
    /// A goal counts globally only for a chance whose start was counted globally this session, so
    /// global conversions stay tied to counted plays. The team conversion count is bumped
    /// regardless.
    /// </summary>
    void HandleGoalScored()
    {
        string chanceName = MatchChanceManager.Instance.m_chance_name;

        if (m_globalMatchChanceStats.Count != 0 && m_matchChancesPlayedNames.Contains(chanceName))
            IncreaseMatchStat(chanceName, "timesConverted", true);

        IncreaseMatchStat(chanceName, "timesConverted", false);
    }


}
