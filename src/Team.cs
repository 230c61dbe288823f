/*
 * Wraps the Parse "Team" object: formation, badge, kit, name, currency, match data and the squad,
 * with change callbacks fired from several setters. The squad is read as a list sorted by team
 * index, where slot 0 is the goal slot, the next slots follow the formation's defence, midfield
 * and forward counts, the first eleven slots are the match-day side and later slots are
 * substitutes. The skill helpers combine this slot layout with each player's position and fitness
 * to scale raw skill.
 */
using UnityEngine;
using System.Collections.Generic;
using Parse;
using System.Linq;
using System;
/// <summary>
/// Contains team-based data and the solo player list for the this team (if it's a user team).
/// </summary>
[ParseClassName("Team")]
public class Team : ParseObject
{
    public enum FormationArea
    {
        Defence,
        Midfield,
        Forward
    };
    [ParseFieldName("formationv2")]
    public string CurrentFormation
    {
        get 
        {
            // An unset formation defaults to Formations[2], "4-4-2", written back on first read so
            // later reads and saves see it.
            if(GetProperty<string>("CurrentFormation") == null)
            {
                SetProperty<string>(Formations[2], "CurrentFormation");
            }
            return GetProperty<string>("CurrentFormation"); 
        }
        set 
        {
            SetProperty<string>(value, "CurrentFormation");
            if(FormationChanged != null)
            {
                FormationChanged(value);
            }
        }
    }

    public Action<string> FormationChanged { get; set; }

    private string[] m_formations = new string[]{"3-4-3", "3-5-2", "4-4-2", "4-3-3", "4-5-1", "5-3-2", "5-4-1"};
    public string[] Formations
    {
        get{return m_formations;}
    }

    [ParseFieldName("badge")]
    public Dictionary<string, object> BadgeInfo
    {
        get 
        {
            return GetProperty<Dictionary<string, object>>("BadgeInfo");
        }
        set
        {
            SetProperty<Dictionary<string, object>>(value, "BadgeInfo");
            if(TeamBadgeChanged != null)
            {
                // The callback gets a Badge built from the new dictionary, so the value must carry
                // "id" and "color" keys or the lookup throws.
                TeamBadgeChanged(TeamBadge);
            }
        }
    }

    public Team.Badge TeamBadge
    {
        // A new Badge is built on each read; the color is parsed from the stored value's string
        // form.
        get{ return new Team.Badge(BadgeInfo["id"].ToString(), Helper.StringToColor(BadgeInfo["color"].ToString()));}
    }

    public float BadgeColorSliderValue
    {
        get{return float.Parse(BadgeInfo["colorSliderValue"].ToString());}
    }
 
    public Action<Team.Badge> TeamBadgeChanged { get; set; }
    
    [ParseFieldName("kit")]
    public Dictionary<string, object> Kit
    {
        get{ return GetProperty<Dictionary<string, object>>("Kit"); }
        set{ SetProperty<Dictionary<string, object>>(value, "Kit"); }
    }

    public Color KitShirtColor
    {
        get{ return Helper.StringToColor(Kit["shirtColor"].ToString()); }
    }

    public Color KitShirtSecondColor
    {
        get{ return Helper.StringToColor(Kit["shirtSecondColor"].ToString()); }
    }

    public Color KitShortsColor
    {
        get{ return Helper.StringToColor(Kit["shortsColor"].ToString()); }
    }

    public Color KitSocksColor
    {
        get{ return Helper.StringToColor(Kit["socksColor"].ToString()); }
    }

    public Color KitNumberColor
    {
        get{ return Helper.StringToColor(Kit["numberColor"].ToString()); }
    }

    public int KitPatternIndex
    {
        get{ return Convert.ToInt32(Kit["patternIndex"].ToString()); }
    }

    public List<float> KitColorSliderValues
    {
        get
        {
            List<object> sliderValues = (List<object>)Kit["colorSliderValues"];
            List<float> result = new List<float>();
            foreach(object o in sliderValues)
            {
                // Each entry goes through ToString before parsing, so stored numbers and numeric
                // strings both give floats.
                result.Add(float.Parse(o.ToString()));
            }
            return result;
        }
    }

    public void SetKit(Color shirtColor, Color shirtSecondColor, Color shortsColor, Color socksColor, Color numberColor, int patternIndex)
    {
        // Replaces the whole Kit dictionary, so any key not listed here, such as
        // "colorSliderValues", is no longer present afterwards.
        Kit = new Dictionary<string, object>
        {
            {"shirtColor", shirtColor},
            {"shirtSecondColor", shirtSecondColor},
            {"shortsColor", shortsColor},
            {"socksColor", socksColor},
            {"numberColor", numberColor},
            {"patternIndex", patternIndex}
        };
    }
   
    public Action<string> TeamNameChanged { get; set; }

    [ParseFieldName("name")]
    public string Name
    {
        get 
        { 
            return GetProperty<string>("Name");   
        }
        set 
        {
            SetProperty<string>(value, "Name");
            if(TeamNameChanged != null)
            {
                TeamNameChanged(value);
            }
        }
    }
   
    public Action<int> NumberOfCoinsChanged { get; set; }

    /// <summary>
    /// Local cache of the currency, filled by TeamManager after loading and kept in step by
    /// ChangeCoins; reads clamp it, so a negative cached value shows as 0.
    /// </summary>
    private int m_coins;
    public int Coins
    {
        get
        {
            return Mathf.Clamp(m_coins, 0, int.MaxValue);
        }
        set
        {
            m_coins = value;

            if(NumberOfCoinsChanged != null)
            {
                NumberOfCoinsChanged(value);
            }
        }
    }

    /// <summary>
    /// Changes number of coins. A posivite number increments the number of coins and vice versa.
    /// </summary>
    /// <param name="amountToChangeBy">Amount to change by.</param>
    public void ChangeCoins(int amountToChangeBy)
    {
        // A change that would take the balance below zero is ignored entirely: with 10 coins, -15
        // does nothing, while -10 leaves 0.
        if(Coins + amountToChangeBy >= 0)
        {
            // Increment queues a change to the stored "coins" field that is sent on the next save;
            // the following line updates the cache and fires NumberOfCoinsChanged.
            Increment ("coins", amountToChangeBy);
            Coins += amountToChangeBy;
        }
    }

    public Action<int> NumberOfDiamondsChanged{ get; set; }
    
    /// <summary>
    /// Diamonds has only the local cache here; nothing in this class writes a stored diamonds
    /// field.
    /// </summary>
    private int m_diamonds;
    public int Diamonds
    {
        get
        {
            return Mathf.Clamp(m_diamonds, 0, int.MaxValue);
        }
        set
        {
            m_diamonds = value;

            if(NumberOfDiamondsChanged != null)
            {
                NumberOfDiamondsChanged(value);
            }
        }
    }

    [ParseFieldName("reputation")]
    public int Reputation
    {
        get 
        {
            return GetProperty<int>("Reputation");    
        }
    }

    [ParseFieldName("opposition")]
    public Team Opposition
    {
        get 
        {
            return GetProperty<Team>("Opposition");    
        }
    }
    
    [ParseFieldName("incompleteMatch")]
    public Dictionary<string, object> IncompleteMatch
    {
        get 
        {
            return GetProperty<Dictionary<string, object>>("IncompleteMatch");    
        }
        set 
        {
            SetProperty<Dictionary<string, object>>(value, "IncompleteMatch");  
        }
    }

    public void SetIncompleteMatch(int time, Dictionary<string, object> details)
    {
        IncompleteMatch = new Dictionary<string, object>
        {
            {"time", time},
            {"details", details}
        };
    }
    
    [ParseFieldName("matchChanceStats")]
    public Dictionary<string, object> MatchChanceStats
    {
        get 
        {
            return GetProperty<Dictionary<string, object>>("MatchChanceStats");    
        }
        set 
        {
            SetProperty<Dictionary<string, object>>(value, "MatchChanceStats");    
        }
    }

    public Dictionary<string, object> GetMatchChanceStat(string matchChanceName)
    {
        // Returns null both when there are no stats and when the name is absent, so callers treat
        // both cases alike.
        if(MatchChanceStats != null && MatchChanceStats.ContainsKey(matchChanceName))
        {
            return (Dictionary<string, object>)MatchChanceStats[matchChanceName];
        }
        return null;
    }

    /// <summary>
    /// Checks if 75% of the machChanceStats have be played at leas three times
    /// </summary>
    /// <returns><c>true</c>, if rich </returns>
    public bool AreChanceStatsDataRich()
    {
        if(MatchChanceStats != null && MatchChanceStats.Count > 0)
        {
            int count = 0;
            Dictionary<string, object>.ValueCollection vals = MatchChanceStats.Values;
            foreach(Dictionary<string, object> val in vals)
            {
                if(Convert.ToInt32(val["timesPlayed"]) >= 3)
                {
                    count += 1;
                }
            }
            
            // The share must be strictly above 75 percent: 3 of 4 entries played three times gives
            // 75 and returns false, 4 of 5 gives 80 and returns true. Each value must be a
            // dictionary holding "timesPlayed".
            return (((float)count / (float)vals.Count) * 100.0f) > 75.0f;                
        }
        return false;
    }

    [ParseFieldName("players")]
    public List<Player> Players
    {
        get 
        {
            // Builds a new list on each read, so callers that read Players several times re-sort
            // each time, and changes to the returned list itself are not stored.
            List<Player> temp = new List<Player>();
            List<object> pObjList = GetProperty<List<object>>("Players");
            foreach(Player player in pObjList)
            {
                temp.Add(player);
            }
            
            temp.Sort((Player p1, Player p2) =>
            {
               // Sorting by teamIndex fixes the slot layout the other helpers rely on: index 0 is
               // the keeper slot, then formation slots, then substitutes.
               return p1.Get<int>("teamIndex").CompareTo(p2.Get<int>("teamIndex"));
            });
            
            return temp;
        }
    }

    public List<Player> MatchDayPlayers
    {
        // GetRange throws when the squad has fewer than eleven players.
        get{return Players.GetRange(0, 11);}
    }

    public List<Player> PlayersEligibleForSale
    {
        get
        {
            if(Players.Count > 11)
            {
                // Everything after the first eleven slots, so with fifteen players this returns
                // the four substitutes; with eleven or fewer it returns null rather than an empty
                // list.
                return Players.GetRange(11, Players.Count - 11);;
            }
            else
            {
                return null;
            }
        }
    }

    public List<Player> PlayersCurrentlyForSale
    {
        get
        {
            List<Player> result = new List<Player>();
            
            foreach(Player p in Players)
            {
                // Any nonzero price counts as listed, and the whole squad is scanned, match-day
                // players included.
                if(p.Price != 0)
                {
                    result.Add(p);
                }
            }
            
            return result;
        }
    }

    public Player MatchGK
    {
        get{ return Players[0];}
    }

    #region player helpers

    public List<Player> GetPlayersInFormationArea(FormationArea area)
    {
        List<Player> result = new List<Player>();
        int numInDefence = GetNumInFormationArea(FormationArea.Defence);
        int numInMidfield = GetNumInFormationArea(FormationArea.Midfield);
        int numInForward = GetNumInFormationArea(FormationArea.Forward);
        
        switch(area)
        {
        case FormationArea.Defence:
            // Slots run keeper, defence, midfield, forward; for "4-4-2" defence is slots 1-4,
            // midfield 5-8 and forward 9-10.
            result = Players.GetRange(1, numInDefence);
            break;
        case FormationArea.Midfield:
            result = Players.GetRange(numInDefence + 1, numInMidfield);
            break;
        case FormationArea.Forward:
            result = Players.GetRange(numInDefence + numInMidfield + 1, numInForward);
            break;
        }
        return result;
    }
    
    public float TotalSkillInFormationArea(FormationArea area)
    {
        List<Player> list = GetPlayersInFormationArea(area);
        
        float total = 0.0f;
        
        foreach(Player p in list)
        {
            total += GetPlayerSkillWithModifiers(p);
        }
        return total;
    }

    public float AveragePlayerSkill(bool withSkillModfiers, bool onlyMatchPlayers)
    {
        float total = 0;
        List<Player> checkList = onlyMatchPlayers ? MatchDayPlayers : Players;
        foreach(Player p in checkList)
        {
            total += withSkillModfiers ? GetPlayerSkillWithModifiers(p) : p.Skill;
        }
        // With an empty squad this is 0 / 0 and returns NaN.
        return total / (float)checkList.Count;
    }  

    public Player.FitnessState AverageMatchPlayerFitness
    {
        get 
        {
            int val = 0;
            foreach(Player p in MatchDayPlayers)
            {
                val += ((int)p.CurrentFitnessState);
            }

            // Integer division truncates toward the lower state: fitness values summing to 25 over
            // eleven players give state 2.
            return (Player.FitnessState)(val / MatchDayPlayers.Count);
        }
    }

    public Player RandomOutfieldPlayer
    {
        get 
        {
            // Random.Range with ints excludes the maximum, so with eleven players this picks slots
            // 1 to 10. Slot 0, the keeper, is never chosen.
            return MatchDayPlayers[UnityEngine.Random.Range(1, MatchDayPlayers.Count)];    
        }
    }

    public Player Captain
    {
        get 
        {
            foreach(Player p in Players)
            {
                if(p.CurrentSpecialStatus == Player.SpecialStatus.Captain)
                {
                    return p;
                }
            }
            return null;
        }

        set
        {
            // Every player except a vice-captain is reset, which also clears the old captain; a
            // null value throws after that reset.
            foreach(Player p in Players)
            {
                if(p.CurrentSpecialStatus != Player.SpecialStatus.ViceCaptain)
                {
                    p.CurrentSpecialStatus = Player.SpecialStatus.None;    
                }
           
            }
            // The Player objects in the fresh list are the team's own objects, so status changes
            // here stay with the team.
            value.CurrentSpecialStatus = Player.SpecialStatus.Captain;
        }
    }

    public bool AreAllMatchDayPlayersFullyFit
    {
        get
        {
            foreach(Player p in MatchDayPlayers)
            {
                if(p.CurrentFitnessState != Player.FitnessState.InForm)
                {
                    return false;
                }
            }
            return true;
        }
    }

    List<Player> GetPlayersByPos(Player.PlayerPosition pos)
    {
        List<Player> temp = new List<Player>();
        foreach(Player p in Players)
        {
            if(p.Position == pos)
            {
                temp.Add(p);
            }
        }
        return temp;
    }

    public Player GetRandomMatchDayPlayerByPos(Player.PlayerPosition pos)
    {
        List<Player> temp = new List<Player>();
        foreach(Player p in MatchDayPlayers)
        {
            if(p.Position == pos)
            {
                temp.Add(p);
            }
        }
        // At least one match-day player must hold pos; with none the list is empty and the index
        // throws.
        return temp[UnityEngine.Random.Range(0,temp.Count)];
    }

    public int[] GetCurrentFormationAsArray()
    {
        // Dashes are removed and the first three characters read as single digits: "4-4-2" becomes
        // [4, 4, 2].
        char[] chars = CurrentFormation.Replace("-", string.Empty).ToCharArray();
        int[] idxs = new int[3];

        for(int i = 0; i < idxs.Length; i ++)
        {
            idxs[i] = System.Int32.Parse(chars[i].ToString());
        }

        return idxs;
    }

    public int GetNumInFormationArea(FormationArea area)
    {
        // The FormationArea order, Defence, Midfield, Forward, matches the digit order of the
        // formation string.
        return GetCurrentFormationAsArray()[(int)area];
    }
    
    
    public void SwapPlayers(int playerATeamIndex, int playerBTeamIndex)
    {
        // The arguments are positions in the sorted list; the swap exchanges the two players'
        // TeamIndex values.
        Player playerA = Players[playerATeamIndex];
        Player playerB = Players[playerBTeamIndex];

        playerA.TeamIndex = playerBTeamIndex;
        playerB.TeamIndex = playerATeamIndex;

        Players[playerATeamIndex] = playerA;
        Players[playerBTeamIndex] = playerB;
    }

    public Player GetPlayerByParseObjectID(string parseObjectID)
    {
        foreach(Player p in Players)
        {
            if(p.ObjectId == parseObjectID)
            {
                return p;
            }
        }
        return null;
    }

    public float GetPlayerSkillWithModifiers(Player p)
    {
        // Fitness scales first, then out-of-position penalties multiply on top.
        float playerSkill = p.Skill;
        
        //first work out 'fitness' modifier
        float modifier = (int)p.CurrentFitnessState + 1;
        // The modifier is a float, so this is not integer division: with, say, four fitness names
        // and state 1, a skill of 80 becomes 80 * 2 / 4 = 40.
        playerSkill *= modifier / System.Enum.GetNames(typeof(Player.FitnessState)).Length;
        
        //if the player is a gk outside the goal slot
        //or if the player is an outfield player in the goal slot
        if((p.Position == Player.PlayerPosition.Goalkeeper && p.TeamIndex != 0)
        || (p.Position != Player.PlayerPosition.Goalkeeper && p.TeamIndex == 0))
        {
            playerSkill *= 0.25f; //the player is out of position, so skill is nerfed
        }
        else if(p.Position != Player.PlayerPosition.Goalkeeper)
        {
            FormationArea curArea = GetFormationAreaPlayerIsIn(p);
                                
            // Midfield keeps 1; the branch below turns Defence into 2 and Forward into 0 before
            // the result is compared with the position value.
            int closestArea = (int)GetFormationAreaPlayerIsIn(p);
            
            //work out which other position id we should compare our player's current area to
            if(curArea == FormationArea.Defence)
            {
                closestArea = 2;
            }
            else if(curArea == FormationArea.Forward)
            {
                closestArea = 0;
            }

            int proximity = Mathf.Abs(closestArea - (int)p.Position);
            if(proximity != 0)
            {
                // Each step of distance costs a quarter: proximity 1 gives 0.75, 2 gives 0.5, 3
                // gives 0.25 and 4 gives 0.
                playerSkill *= 1.0f - (proximity * 0.25f);
            }
        }
        
        return playerSkill;
    }
    
    private FormationArea GetFormationAreaPlayerIsIn(Player p)
    {
        int teamIndex = p.TeamIndex;
        
        int defenceIndex = GetNumInFormationArea(FormationArea.Defence);
        int midfieldIndex = GetNumInFormationArea(FormationArea.Midfield);
        int forwardIndex = GetNumInFormationArea(FormationArea.Forward);
        
        // For "4-4-2", indexes 1-4 are Defence and 5-8 Midfield; anything else, including 0 and
        // substitute slots from 11, falls through to Forward.
        if(teamIndex >= 1 && teamIndex <= defenceIndex)
        {
            return FormationArea.Defence;
        }
        else if(teamIndex > defenceIndex && teamIndex <= defenceIndex + midfieldIndex)
        {
            return FormationArea.Midfield;
        }
        
        return FormationArea.Forward;
    }

    #endregion
    
    public struct Badge
    {
        /// <summary>
        /// Stored id of the badge; with m_color this is the pair TeamBadge builds from BadgeInfo.
        /// </summary>
        public string m_id;
        public Color m_color;
        
        public Badge(string id, Color c)
        {
            m_color = c;
            m_id = id;
        }
    }
}
