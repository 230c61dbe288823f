/*
 * Reads a match fixture stored in Parse: its two teams, its play window, competition details and,
 * for a second leg, the first leg's result. The play-window helpers compare a time given by the
 * caller against Start and Finish.
 */
using System;
using Parse;

[ParseClassName("Fixture")]
public class Fixture : ParseObject
{
    [ParseFieldName("home")]
    public Team Home
    {
        get { return GetProperty<Team>("Home"); }
    }
    
    [ParseFieldName("away")]
    public Team Away
    {
        get { return GetProperty<Team>("Away"); }
    }
    
    [ParseFieldName("start")]
    public DateTime Start
    {
        get { return GetProperty<DateTime>("Start"); }
    }
    
    [ParseFieldName("finish")]
    public DateTime Finish
    {
        get { return GetProperty<DateTime>("Finish"); }
    }
    
    [ParseFieldName("competition")]
    public ParseObject Competition
    {
        get { return GetProperty<ParseObject>("Competition"); }
    }
    
    public string CompetitionName
    {
        get { return Competition.Get<ParseObject>("type").Get<string>("name");}
    }
    
    public int CurrentRound
    {
        // Adds 1 to the stored currentRound, so a stored 0 reads as round 1.
        get { return Competition.Get<int>("currentRound")+1;}
    }
    
    public TimeSpan Duration
    {
        get { return Finish.Subtract(Start);}
    }
    
    public bool IsPlayable(DateTime currentTime)
    {
        // Both bounds are exclusive, so at exactly Start or Finish the fixture is not playable.
        return currentTime > Start && currentTime < Finish;
    }
    
    public TimeSpan TimeToPlay(DateTime currentTime)
    {
        // Inside the window this gives the time left until Finish; otherwise the time until Start,
        // which is negative once Start has passed. With Start 10:00, Finish 12:00 and now 13:00,
        // the result is -3 hours.
        return IsPlayable(currentTime) ? Finish.Subtract(currentTime) : Start.Subtract(currentTime);
    }
    
    public bool IsFirstLeg
    {
        get { return ! ContainsKey("firstLeg");}
    }
    
    public bool FirstLegHasResult
    {
        // The && stops before reading firstLeg when that key is absent.
        get { return !IsFirstLeg && Get<Fixture>("firstLeg").ContainsKey("result");}
    }
    
    public int HomeAggregateScore
    {
        // Both score getters read the first leg's result with no checks, so call them only when
        // FirstLegHasResult is true.
        get { return Get<Fixture>("firstLeg").Get<ParseObject>("result").Get<int>("homeTeamScore");}
    }
    
    public int AwayAggregateScore
    {
        get { return Get<Fixture>("firstLeg").Get<ParseObject>("result").Get<int>("awayTeamScore");}
    }
}
