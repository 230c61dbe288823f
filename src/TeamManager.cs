/*
 * Keeps the user's team (active) and one opposing team (passive) on a singleton that survives
 * scene loads, and fetches or saves them through Parse. Each public method is a coroutine that
 * starts a Parse task, yields one frame at a time until it is faulted, canceled or complete, then
 * logs the outcome and reports success to an optional callback. LoadActiveTeam also fills the
 * team's local currency caches and fires TeamLoaded, and UpdateOpposition stores its result as the
 * passive team.
 */
using UnityEngine;
using System.Collections;
using System;
using Parse;
using System.Threading.Tasks;
using System.Collections.Generic;

public class TeamManager : MonoSingleton<TeamManager>
{
    public enum TeamID {
        Active, 
        Passive
    };

    public const string teamParseClassID = "Team";

    private Team m_activeTeam;
    public static Team ActiveTeam  
    {
        get 
        {
            return Instance.m_activeTeam;
        }
        set 
        {
            Instance.m_activeTeam = value;
        }
    }

    private Team m_passiveTeam;
    public static Team PassiveTeam  
    {
        get 
        {
            return Instance.m_passiveTeam;
        }

        set 
        {
            Instance.m_passiveTeam = value;

            // start off the opposition players' fitness as being in perfect form
            foreach(Player p in PassiveTeam.Players)
            {
                p.CurrentFitnessState = Player.FitnessState.InForm;
            }
        }
    }
    
    private int m_currentPassiveTeamIndex;
    
    public System.Action TeamLoaded { get; set; }

    private List<Team> m_passiveTeamsToSelectFrom = new List<Team>();

    #region MonoBehaviour calback methods 
    
    void Awake()
    {
        MonoSingleton<TeamManager>.Instance = this;
        // Keeps this object, and so both stored teams, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
    }
    
    #endregion
    
    public IEnumerator LoadActiveTeam(System.Action<bool> taskSuccessful = null)
    {	
        // Without an initialized Parse setup and a logged-in user the coroutine ends at once and
        // the callback is never called.
        if(ParseManager.IsInitialized && ParseUser.CurrentUser != null)
        {
            Task<Team> t = ParseCloud.CallFunctionAsync<Team>("game_GetTeam", new Dictionary<string, object>());
            while(!t.IsFaulted && !t.IsCanceled && !t.IsCompleted)
            {
                yield return null;
            }

            if(t.IsFaulted || t.IsCanceled)
            {
                // The failed task's exception is checked for ObjectNotFound so a missing team gets
                // its own status message.
                if(ParseManager.Instance.GetException(t) != null && ParseManager.Instance.GetException(t).Code == ParseException.ErrorCode.ObjectNotFound)
                {
                    ParseManager.SetInitViewStatus ("Team not found", InitView.StatusType.Error);
                }
                else
                {
                    ParseManager.SetInitViewStatus("Couldn't fetch team", InitView.StatusType.Error);
                }

            }
            else
            {
                print("Parse: Successfully loaded team");
                ParseManager.SetInitViewStatus("Fetch Team Successful", InitView.StatusType.Successful);
				// The team is stored before the currency caches are filled, and TeamLoaded fires
				// last, so listeners see a complete team.
				ActiveTeam = t.Result;
                // Coins and diamonds are read from the raw "coins" and "diamonds" fields into the
                // local caches, which also fires any change callbacks already set.
                ActiveTeam.Coins = t.Result.Get<int>("coins");
                ActiveTeam.Diamonds = t.Result.Get<int>("diamonds");
                if(TeamLoaded != null)
                {
                    TeamLoaded();
                }
            }

			if (taskSuccessful != null)
			{
				taskSuccessful (!t.IsFaulted && !t.IsCanceled);
			}
        }
    }

    public IEnumerator UpdateOpposition(System.Action<bool> taskSuccessful = null)
    {
        // Unlike the loaders, this call has no initialization or user check.
        Task<Team> t = ParseCloud.CallFunctionAsync<Team>("game_UpdateOpposition", new Dictionary<string, object>());
        while(!t.IsFaulted && !t.IsCanceled && !t.IsCompleted)
        {
            yield return null;
        }
        
        if(t.IsFaulted || t.IsCanceled)
        {
            print("Parse: Failed to update opposition");
        }
        else
        {
            print("Parse: Successfully updated opposition");
            PassiveTeam = t.Result;
        }

        if(taskSuccessful != null)
        {
            taskSuccessful(!t.IsFaulted && !t.IsCanceled);
        }
    }
    
    // loads down a passive team (a team that doesn't currently belong to the local player)
    public IEnumerator LoadPassiveTeam(System.Action<bool, Team> taskSuccessful = null)
    {
        if(ParseManager.IsInitialized && ParseUser.CurrentUser != null)
        {
            ParseQuery<Team> query = new ParseQuery<Team>(teamParseClassID);
            // Takes the first team whose user is not the current user; Include("players") fetches
            // the player objects with it so Players can be read straight away.
            query = query.WhereNotEqualTo("user", ParseUser.CurrentUser);
            
            Task<Team> t = query.Include("players").FirstAsync();
			
            while(!t.IsFaulted && !t.IsCanceled && !t.IsCompleted)
            {
                yield return null;
            }
            
            if(t.IsFaulted || t.IsCanceled)
            {
                Debug.LogError("Parse: Did not get team from Parse");
            }
            else
            {
                print("Parse: Got team from Parse");
            }

            if(taskSuccessful != null)
            {
                // The team is only handed to the callback; PassiveTeam is left unchanged.
                taskSuccessful(!t.IsFaulted && !t.IsCanceled, (t.IsFaulted || t.IsCanceled) ? null : t.Result);
            }
        }
    }
    
    public IEnumerator GetTeamByParseID(string parseID, System.Action<bool, Team> taskSuccessful = null)
    {
        if(ParseManager.IsInitialized && ParseUser.CurrentUser != null)
        {
            ParseQuery<Team> query = new ParseQuery<Team>(teamParseClassID);
            
            // GetAsync looks the team up by its object id, again including its players.
            Task<Team> t = query.Include("players").GetAsync(parseID);
            
            while(!t.IsFaulted && !t.IsCanceled && !t.IsCompleted)
            {
                yield return null;
            }
            
            if(t.IsFaulted || t.IsCanceled)
            {
                Debug.LogError("Parse: Failed to fetch team from Parse");
            }
            else
            {
                print("Parse: Successfuly fetched team from Parse");
            }
            
            if(taskSuccessful != null)
            {
                taskSuccessful(!t.IsFaulted && !t.IsCanceled, (t.IsFaulted || t.IsCanceled) ? null : t.Result);
            }
        }
    }

    public IEnumerator SaveActiveTeam(System.Action<bool> taskSuccessful = null)
    {
        // Sends all pending changes on the active team, including any coin increments queued by
        // ChangeCoins; ActiveTeam must already be set.
        Task t = ActiveTeam.SaveAsync();
        while(!t.IsFaulted && !t.IsCanceled && !t.IsCompleted)
        {
            yield return null;
        }
                
        if(t.IsFaulted || t.IsCanceled)
        {
            Debug.Log("Parse: Failed to save active team");
        }
        else
        {
            Debug.Log("Parse: Successfully saved active team");
        }

        if(taskSuccessful != null)
        {
            taskSuccessful(!t.IsFaulted && !t.IsCanceled);
        }
    }

    public IEnumerator SimulateIncompleteMatch(System.Action<bool> taskSuccessful = null)
    {
        // The dictionary the cloud function returns is not used; the callback only learns whether
        // the call succeeded.
        Task<Dictionary<string, object>> t = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("game_SimulateIncompleteMatch", new Dictionary<string, object>());
        while(!t.IsFaulted && !t.IsCanceled && !t.IsCompleted)
        {
            yield return null;
        }
        
        if(t.IsFaulted || t.IsCanceled)
        {
            print("Parse: Failed to simualate incomplete match");
        }
        else
        {
            print("Parse: Successfully simulated incomplete match");
        }

        if(taskSuccessful != null)
        {
            taskSuccessful(!t.IsFaulted && !t.IsCanceled);
        }
    }
}
