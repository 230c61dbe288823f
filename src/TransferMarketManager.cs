/*
 * Runs transfer market searches, purchases and listing changes against Parse. Each runs as a
 * coroutine that polls its task once per frame and reports through an optional Action<bool>.
 * GetSpecifiedPlayers stores the search and its skip index, queries up to 50 priced players from
 * other teams, and appends those that pass a client-side skill check to QueriedPlayers;
 * GetNextSpecifiedPlayersSet pages through the same search. TransferPlayer buys through a cloud
 * function and then reloads the active team, while RefreshPlayersForSale and DelistPlayerForSale
 * act on the active team's own players. Disabling the component resets the paging and empties the
 * result list.
 */
using Parse;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TransferMarketManager : MonoSingleton<TransferMarketManager>
{
    #region Nested classes
    /// <summary>
    /// Filter values for one search; the query treats the age and skill bounds as inclusive.
    /// </summary>
    public struct TransferMarketSearch
    {
        public Player.PlayerPosition pos;
        public int minAge;
        public int maxAge;
        public int minSkill;
        public int maxSkill;

        public TransferMarketSearch(Player.PlayerPosition pos, int minAge, int maxAge, int minSkill, int maxSkill)
        {
            this.pos = pos;
            this.minAge = minAge;
            this.maxAge = maxAge;
            this.minSkill = minSkill;
            this.maxSkill = maxSkill;
        }

        public override string ToString()
        {
            return String.Format("TransferMarketSearch: " +
                                 "Pos: " + pos +
                                 " Min Age: " + minAge +
                                 " Max Age: " + maxAge +
                                 " Min Skill: " + minSkill + 
                                 " Max Skill : " + maxSkill);
        }
    }
    #endregion

    private const int m_queriedPlayersLimit = 50;
    private TransferMarketSearch m_currentSearch;
    /// <summary>
    /// Skip offset of the last page requested for m_currentSearch; it moves in steps of
    /// m_queriedPlayersLimit.
    /// </summary>
    private int searchSliceIndex;
    private List<Player> m_queriedPlayers = new List<Player>();

    #region Accessors
    public List<Player> QueriedPlayers
    {
        get { return m_queriedPlayers; }
    }

    public int QueriedPlayersLimit
    {
        get { return m_queriedPlayersLimit; }
    }

    public Action<Player> PlayerTransferred
    {
        get;
        set;
    }

    public Action GetSpecifiedPlayersCompleted
    {
        get;
        set;
    }
    #endregion

    #region Unity Functions
    private void Awake()
    {
        Instance = this;
    }
    #endregion

    #region Class functions
    /// <summary>
    /// Fetches the next page only when QueriedPlayers holds at least as many players as the new
    /// offset. After the first page the offset becomes 50, so if the client-side filter kept only
    /// 42 players the callback gets false. The offset has still moved, so the next call compares
    /// the list count against 100.
    /// </summary>
    public IEnumerator GetNextSpecifiedPlayersSet(Action<bool> taskSuccessful = null)
    {
        searchSliceIndex += m_queriedPlayersLimit;
        if (searchSliceIndex <= m_queriedPlayers.Count)
        {
            yield return StartCoroutine(GetSpecifiedPlayers(m_currentSearch, searchSliceIndex, taskSuccessful));
        }
        else
        {
            if (taskSuccessful != null)
            {
                taskSuccessful(false);
            }
            yield return false;
        }
    }

    public void PerformGetSpecifiedPlayers(TransferMarketSearch search, int searchIndex = 0, Action<bool> taskSuccessful = null)
    {
        StartCoroutine(GetSpecifiedPlayers(search, searchIndex, taskSuccessful));
    }

    /// <summary>
    /// Does nothing, and calls nothing back, unless ParseManager is initialized and a user is
    /// logged in. An index of 0 starts a new result list; any other index appends to it.
    /// </summary>
    public IEnumerator GetSpecifiedPlayers(TransferMarketSearch search, int searchIndex = 0, Action<bool> taskSuccessful = null)
    {
        if (MonoSingleton<ParseManager>.IsInitialized && ParseUser.CurrentUser != null)
        {
            if (searchIndex == 0 && m_queriedPlayers.Count != 0)
            {
                m_queriedPlayers.Clear();
            }

            m_currentSearch = search;
            searchSliceIndex = searchIndex;
            var query = new ParseQuery<Player>("Player");


            //Check for the pos
            if ((int)m_currentSearch.pos < Enum.GetNames(typeof(Player.PlayerPosition)).Length)
            {
                query = query.WhereEqualTo("position", m_currentSearch.pos.ToString());
            }
            query = query.WhereGreaterThanOrEqualTo("age", m_currentSearch.minAge);
            query = query.WhereLessThanOrEqualTo("age", m_currentSearch.maxAge);

            query = query.WhereGreaterThanOrEqualTo("skill", m_currentSearch.minSkill);
            query = query.WhereLessThanOrEqualTo("skill", m_currentSearch.maxSkill);

            // Only players with a positive price who are not on the active team are returned.
            query = query.WhereGreaterThan("price", 0);
            query = query.WhereNotEqualTo("team", TeamManager.ActiveTeam);

            // Skip(searchIndex) moves the server-side window, and each page is capped at 50 before
            // the client-side filter below drops some players.
            var tResult = query.Limit(m_queriedPlayersLimit).Include("history").Skip(searchIndex).FindAsync();

            while (!(tResult.IsFaulted || tResult.IsCanceled || tResult.IsCompleted))
                yield return null;

            if (tResult.IsFaulted || tResult.IsCanceled)
            {
                print("Search did not get any results");
            }
            else
            {
                IEnumerable<Player> results = tResult.Result;

                // A coins player is kept only if skill minus the distance of age from 27 is at
                // most the team's average; for example, skill 80 at age 31 scores 76. Diamonds
                // players are always kept, and players with any other currency are dropped.
                foreach (var p in results)
                {
                    //For coins currencies check skill so that it's comparable to the user
                    if (p.Currency == "coins" && (p.Skill - Mathf.Abs((27 - p.Age)) <= TeamManager.ActiveTeam.AveragePlayerSkill(false, true)))
                    {
                        m_queriedPlayers.Add(p);
                    }
                    else if (p.Currency == "diamonds")
                    {
                        m_queriedPlayers.Add(p);
                    }
                }
            }

            // The callback, the completion action and the analytics event also run after a failed
            // query; the callback then gets false.
            if (taskSuccessful != null)
            {
                taskSuccessful(!tResult.IsFaulted && !tResult.IsCanceled);
            }

            if (GetSpecifiedPlayersCompleted != null)
            {
                GetSpecifiedPlayersCompleted();
            }

            string analyticEvent = "searchTransferMarket";
            Dictionary<string, object> eventsParams = new Dictionary<string, object>()
            {
                { "minAge", m_currentSearch.minAge },
                { "maxAge", m_currentSearch.maxAge },
                { "position", m_currentSearch.pos },
                { "minSkill", m_currentSearch.minSkill },
                { "maxSkill", m_currentSearch.maxSkill }
            };

            AnalyticsManager.TrackEvent(analyticEvent, eventsParams);
        }
    }

    /// <summary>
    /// Fetches the team's players currently for sale again and swaps each fresh object into
    /// ActiveTeam.Players wherever the id matches. The comparison starts at index 11, so earlier
    /// entries are not compared. Without Parse and a logged-in user nothing runs and no callback is
    /// made.
    /// </summary>
    public IEnumerator RefreshPlayersForSale(Action<bool> taskSuccessful = null)
    {
        if (MonoSingleton<ParseManager>.IsInitialized && ParseUser.CurrentUser != null)
        {
            var tResult = ParseObject.FetchAllAsync(TeamManager.ActiveTeam.PlayersCurrentlyForSale);

            while (!(tResult.IsFaulted || tResult.IsCanceled || tResult.IsCompleted))
                yield return null;

            if (tResult.IsFaulted || tResult.IsCanceled)
            {
                Debug.LogError("Parse: Failed to update players for sale");
            }
            else
            {
                print("Parse: Successfully updated players for sale");

                List<Player> updatedPlayers = new List<Player>();

                //Create new lists with the new values and then assign them to the respective playerteam list
                foreach (Player p in tResult.Result)
                {
                    updatedPlayers.Add(p);
                }

                //Update team with new player values fetched from parse
                if (updatedPlayers.Count != 0)
                {
                    for (int i = 11; i < TeamManager.ActiveTeam.Players.Count; i++)
                    {
                        for (int j = 0; j < updatedPlayers.Count; j++)
                        {
                            if (TeamManager.ActiveTeam.Players[i].HasSameId(updatedPlayers[j]))
                            {
                                TeamManager.ActiveTeam.Players[i] = updatedPlayers[j];
                            }
                        }
                    }
                }
            }

            if (taskSuccessful != null)
            {
                taskSuccessful(!tResult.IsFaulted && !tResult.IsCanceled);
            }
        }
    }

    public void ClearQueriedPlayers()
    {
        if (m_queriedPlayers.Count != 0)
        {
            m_queriedPlayers.Clear();
        }
    }

    /// <summary>
    /// The next search after re-enabling starts from the first page with an empty list.
    /// </summary>
    void OnDisable()
    {
        searchSliceIndex = 0;
        ClearQueriedPlayers();
    }

    /// <summary>
    /// No Parse or login check is made here. A failed transfer calls back false; a failed reload of
    /// the team after a transfer makes no callback.
    /// </summary>
    public IEnumerator TransferPlayer(Player player, Action<bool> taskSuccessful = null)
    {
        // The cloud function receives only the player's object id.
        Dictionary<string, object> transferParams = new Dictionary<string, object>() { {"playerID", player.ObjectId} };

        var tResult = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("game_TransferPlayer", transferParams);

        while (!(tResult.IsFaulted || tResult.IsCanceled || tResult.IsCompleted))
            yield return null;

        if (tResult.IsFaulted || tResult.IsCanceled)
        {
            Debug.LogError("Parse: Failed to transfer player");

            if (taskSuccessful != null)
            {
                taskSuccessful(false);
            }
        }
        else
        {
            print("Parse: Successfully transferred player");

            // Any currency other than coins is reported as a diamonds purchase, with the team's
            // diamond balance.
            string analyticsEvent = player.Currency == "coins" ? "buyPlayerCoins" : "buyPlayerDiamonds";
            
            Dictionary<string, object> eventsParams = new Dictionary<string, object>()
            {
                { "position", player.Position },
                { "age", player.Age },
                { "skill", player.Skill },
                { "value", player.Value },
                { "price", player.Price },
                { (player.Currency == "coins" ? "coinsInBank" : "diamondsInBank"), (player.Currency == "coins" ? TeamManager.ActiveTeam.Coins : TeamManager.ActiveTeam.Diamonds) }
            };

            AnalyticsManager.TrackEvent(analyticsEvent, eventsParams);

            //After successfully transferring it, attempt to fetch player list. 
            StartCoroutine(MonoSingleton<TeamManager>.Instance.LoadActiveTeam(delegate(bool isSuccessful)
            {
                if (isSuccessful)
                {
                    m_queriedPlayers.Remove(player);
                    TeamManager.ActiveTeam.GetPlayerByParseObjectID(player.ObjectId).JustBought = true;

                    if (taskSuccessful != null)
                    {
                        taskSuccessful(true);
                    }

                    if (PlayerTransferred != null)
                    {
                        PlayerTransferred(player);
                    }
                }
            }));
        }
    }

    /// <summary>
    /// A player with price 0 is left alone and no callback is made. Otherwise the player is fetched
    /// again to check which team now owns it. Only while it still belongs to the active team is its
    /// local price set to 0 and the team saved, with the save result passed to the callback. If
    /// another team owns it, only an error is logged and no callback is made.
    /// </summary>
    public IEnumerator DelistPlayerForSale(Player p, Action<bool> taskSuccessful = null)
    {
        if (p.Price != 0)
        {
            var tResult = new ParseQuery<Player>().GetAsync(p.ObjectId);

            while (!(tResult.IsFaulted || tResult.IsCanceled || tResult.IsCompleted))
                yield return null;

            if (tResult.IsFaulted || tResult.IsCanceled)
            {
                print("Parse: Failed to delist player");

                if (taskSuccessful != null)
                {
                    taskSuccessful(false);
                }
            }
            else
            {
                //Check if player has been bought and if so, don't try to delist
                if (tResult.Result.Get<ParseObject>("team").ObjectId == TeamManager.ActiveTeam.ObjectId)
                {
                    p.Price = 0;

                    StartCoroutine(MonoSingleton<TeamManager>.Instance.SaveActiveTeam
                    (delegate(bool isSuccessful)
                        {
                            if (taskSuccessful != null)
                            {
                                taskSuccessful(isSuccessful);
                            }
                        })
                    );
                }
                else //Log an error to track it
                {
                    Debug.LogError("Parse: Player has been bought and cannot be delisted");
                }
            }
        }
    }
    #endregion
}
