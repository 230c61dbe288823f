/*
 * Runs a simulated football match on a repeating Tick that adds half a match minute per call,
 * draws match chance cards from MatchStateManager at evenly spaced minutes, and reports its steps
 * through the static MatchEventOccured event. Start runs an intro coroutine that fires WalkOnPitch
 * with an action that schedules KickOff, and KickOff picks possession, draws the first card and
 * starts ticking. A card for the active team becomes an interactive chance that stops the ticker
 * until MatchChanceManager reports back through HandleMatchChanceFinished. A card for the passive
 * team may become a goal that Tick resolves without player input. Play resumes only when a
 * listener invokes the action passed with WalkOnPitch or ReKickOff, and ResolveMatchResult sends
 * the score, scorers and assists to a Parse cloud function.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using DarkTonic.MasterAudio;
using Parse;
using UnityEngine;
using Random = UnityEngine.Random;

public class MatchStateController : MonoSingleton<MatchStateController>
{
	#region Data structures

	// Event signal handler that allows any script to listen to important match events. Supplies the responder with the
	//  match event that took place, the current minute of the match, and any additional parameters related to the event
	public delegate void MatchEventOccuredHandler (MatchStateController.MatchEvent matchEvent, float minute, params object[] args);
	/// <summary>
	/// Static, so the subscribers are shared by every instance. The args are the per-event array
	/// built in FireMatchEvent, so a listener must know each event's layout.
	/// </summary>
	public static event MatchEventOccuredHandler MatchEventOccured;

	/// <summary>
	/// Up and Down move between rows. Forward and Back move between columns, relative to the team
	/// in possession; see PassBallInDirection.
	/// </summary>
	public enum Direction
	{
		Up,
		Down,
		Forward,
		Back
	}

	// The zone of the pitch where the ball currently sits at (equally segmented into 9 zones for now)
	public enum PitchZone
	{
		/// <summary>
		/// Numbered column by column: value / 3 gives the column (0 left, 1 center, 2 right) and
		/// value % 3 gives the row (0 top, 1 center, 2 bottom). For example, CenterRight = 7 is
		/// column 2, row 1. BallPitchArea and PassBallInDirection rely on this order.
		/// </summary>
		TopLeft,
		CenterLeft,
		BottomLeft,
		
		TopCenter,
		Center,
		BottomCenter,
			
		TopRight,
		CenterRight,
		BottomRight,
		
		/// <summary>
		/// Count and None are not zones; used as a quad index they would fall past the nine quads
		/// that Start caches.
		/// </summary>
		Count,
		None
	}

	// The left, center, or right sector of the pitch where the ball is at
	public enum PitchArea
	{
		Left,
		Center,
		Right
	}

	/// <summary>
	/// Outcome queued by the last drawn card and resolved at the next card minute in Tick; reset to
	/// None once it has been handled.
	/// </summary>
	private enum ChanceToTrigger
	{
		None,
		Active,
		Passive
	}

	// The possible match events that the MatchStateController can notify other classes about
	public enum MatchEvent
	{
		Tick,
		WalkOnPitch,
		MatchStart,
		KickOff,
		ReKickOff,
		PauseMatch,
		ResumeMatch,
		GoalScored,
		GoalMissed,
		PossessionGained,
		PossessionLost,
		CounterAttack,
		MatchChance,
		MatchChanceBuildUp,
		MatchEnded,
		MatchResolved,
		BallZoneChanged,
		PlayInPitchZone,
		HalfTime
	}

	#endregion

	/// <summary>
	/// Seconds between Ticks. Each Tick is half a match minute, so 0.25 s gives 0.5 s per minute
	/// and 45 s for all 90 minutes; the slower rate applies while a chance is building up.
	/// </summary>
	private const float DEFAULT_TICK_DELTA = 0.25f;
	private const float SLOWED_DOWN_TICK_DELTA = 0.35f;
	private const int m_numOfEvents = 20;

	/// <summary>
	/// Advances by 0.5 per Tick from 0 and stops advancing once it reaches 90.
	/// </summary>
	private float m_currentMinute;
	/// <summary>
	/// Set when an active chance is queued; the next Tick consumes it and fires MatchChanceBuildUp.
	/// </summary>
	private bool m_matchChanceSoundNotification;
	private ChanceToTrigger m_chanceToTrigger = ChanceToTrigger.None;
	/// <summary>
	/// Tick compares this with m_oldTickRepeatRate. When a handler changes it, the next Tick
	/// reschedules itself at the new rate and copies that rate into m_oldTickRepeatRate.
	/// </summary>
	private float m_tickRepeatRate;
	private float m_oldTickRepeatRate;
	
	private int m_activeTeamScore;
	private int m_passiveTeamScore;

	private Team m_activeTeam;
	private Team m_passiveTeam;

	/// <summary>
	/// Chosen per card: the passive pair in ProcessPassiveChance and the active pair when
	/// MatchChanceBuildUp fires. The GoalScored tally credits whichever pair is current.
	/// </summary>
	private Player m_activeTeamShootingPlayer;
	private Player m_passiveTeamShootingPlayer;

	private Player m_activeTeamAssistingPlayer;
	private Player m_passiveTeamAssistingPlayer;

	/// <summary>
	/// Set only by the coin flip in InitPossession; it decides which way Forward and Back move the
	/// ball.
	/// </summary>
	private bool doesActiveTeamHavePossession;

	/// <summary>
	/// Start reads the first nine entries, one per zone, so at least nine renderers must be
	/// assigned.
	/// </summary>
	[SerializeField] private MeshRenderer[] m_possessionQuads;
	private Transform[] m_cachedPossessionQuadTransforms = new Transform[9];

	/// <summary>
	/// Index of the quad currently shown, so the next zone change can hide it before showing the
	/// new one.
	/// </summary>
	private int m_lastActivePosessionQuadIndex;
	[SerializeField] private bool m_showPossessionQuads;
	private PitchZone m_currentBallZone = PitchZone.Center;

	/// <summary>
	/// Filled with the active players' skills each time MatchEnded fires; it is never cleared here.
	/// </summary>
	private List<float> m_previousActiveSkills = new List<float>();

	/// <summary>
	/// Goal and assist counts per player, later keyed by ObjectId in MatchDetails.
	/// </summary>
	private Dictionary<Player, int> m_activeTeamGoalScorers = new Dictionary<Player, int>();
	private Dictionary<Player, int> m_passiveTeamGoalScorers = new Dictionary<Player, int>();

	private Dictionary<Player, int> m_activeAssisters = new Dictionary<Player, int>();
	private Dictionary<Player, int> m_passiveAssisters = new Dictionary<Player, int>();

	#region Accessor Fields
	public float CurrentMinute { 
		get
		{
			return m_currentMinute;
		}
	}

	public bool IsFirstHalf { 
		get
		{
			// Minute 45 itself already counts as the second half. This flips the attack direction
			// in PassBallInDirection and the chance column in ProcessActiveChance.
			return m_currentMinute < 45;
		}
	}

	public int ActiveTeamScore {
		get
		{
			return m_activeTeamScore;
		}
		// Every assignment, not just an increment, is reported as an active-team GoalScored and
		// adds to the current shooter and assister tallies. The field is set first, so the event
		// carries the new score.
		set
		{
			m_activeTeamScore = value;
			FireMatchEvent (MatchEvent.GoalScored, new object[] {true});
		}
	}

	public int PassiveTeamScore {
		get
		{
			return m_passiveTeamScore;
		}
		// Same as ActiveTeamScore for the passive side; the false argument marks the goal as
		// theirs.
		set
		{
			m_passiveTeamScore = value;
			FireMatchEvent (MatchEvent.GoalScored, new object[] {false});
		} 
	}

	public Team TeamWithPossession { 
		get
		{
			return doesActiveTeamHavePossession ? m_activeTeam : m_passiveTeam;
		}
	}

	public Player ActiveTeamShootingPlayer {
		get
		{
			return m_activeTeamShootingPlayer;
		}
	}
	
	public PitchZone CurrentBallZone {
		get
		{
			return m_currentBallZone;
		}
		// The event fires before the field changes, so a listener reading CurrentBallZone during
		// BallZoneChanged still sees the old zone. The new zone travels in the arguments.
		set
		{
			FireMatchEvent(MatchEvent.BallZoneChanged, value);
			m_currentBallZone = value;
			
			if (m_showPossessionQuads) 
			{
				m_possessionQuads[m_lastActivePosessionQuadIndex].enabled = false;
				m_lastActivePosessionQuadIndex = (int)value;
				m_possessionQuads [(int)value].enabled = true;
			}
		}
	}

	public PitchArea BallPitchArea {
		get
		{
			// Maps zone numbers 0-2 to Left, 3-5 to Center and the rest to Right. For example,
			// BottomCenter = 5 is Center, while Count and None fall into Right.
			PitchArea currentBallArea = PitchArea.Center;
			int currentBallZoneNum = (int)CurrentBallZone;
			
			if (currentBallZoneNum < 3)
			{
				currentBallArea = PitchArea.Left;
			}
			else if (currentBallZoneNum >= 3 && currentBallZoneNum < 6)
			{
				currentBallArea = PitchArea.Center;
			}
			else
			{
				currentBallArea = PitchArea.Right;
			}
			
			return currentBallArea;
		}
	}

	/// <summary>
	/// Returns the live list, so callers can see and change the stored skills.
	/// </summary>
	public List<float> PreviousActiveSkills {
		get {
			return m_previousActiveSkills;
		}
	}

	/// <summary>
	/// Set from outside to cut short the intro wait in FadeToWalkOnPitch.
	/// </summary>
	public bool SkipIntroView { get; set; }
	#endregion

	// Use this for initialization
	void Awake ()
	{
		// Caches both teams from TeamManager, which must already hold them when this object wakes.
		MonoSingleton<MatchStateController>.Instance = this;

		m_activeTeam = TeamManager.ActiveTeam;
		m_passiveTeam = TeamManager.PassiveTeam;
	}

	void Start() {
		// Subscribes here and unsubscribes in OnDestroy; MatchChanceManager.Instance must exist at
		// both times.
		MatchChanceManager.Instance.MatchChanceFinished += HandleMatchChanceFinished;
		StartCoroutine(FadeToWalkOnPitch());
		ScoreboardVideoView.ScoreboardEndedCallback += ScoreboardEndedCallback;

		// Caches the quad transforms that KickOff sends with MatchStart.
		m_cachedPossessionQuadTransforms = new Transform[9];
		for (var i = 0; i < 9; i++) {
			m_cachedPossessionQuadTransforms[i] = m_possessionQuads[i].transform;
		}
	}

	void OnDestroy() {
		MatchChanceManager.Instance.MatchChanceFinished -= HandleMatchChanceFinished;
		ScoreboardVideoView.ScoreboardEndedCallback -= ScoreboardEndedCallback;
	}

	/// <summary>
	/// Resumes play and passes an action that runs ReKickOff through Invoke once a listener invokes
	/// it. Invoke finds methods by name, so renaming ReKickOff breaks this without a compile error.
	/// </summary>
	private void ScoreboardEndedCallback() {
		CameraManager.SwitchCamera (CameraType.EyeInTheSky);
		FireMatchEvent(MatchEvent.ResumeMatch);
		FireMatchEvent(MatchEvent.ReKickOff, new Action(() => {
			Invoke("ReKickOff", 0);
		}), 5f);
	}

	/// <summary>
	/// Checks once per frame until 10 seconds of fixed time pass or SkipIntroView is set.
	/// </summary>
	public IEnumerator FadeToWalkOnPitch() {
		var startingTime = Time.fixedTime;
		while (Time.fixedTime - startingTime < 10 && !SkipIntroView) {
			yield return null;
		}
     	
		BackgroundMask.MaskBackground (0.5f);
		// Waits slightly longer than the 0.5 s mask fade, so the background is fully covered
		// before it is unmasked.
		yield return new WaitForSeconds (0.55f);
		BackgroundMask.UnmaskBackground (0.5f);
		
		// KickOff is scheduled 0.1 s later, but only when a listener invokes this action.
		FireMatchEvent(MatchEvent.WalkOnPitch, new Action(() => {
			Invoke("KickOff", 0.1f);
		}));
	}

	/// <summary>
	/// Announces a pause, then restarts ticking half a second later through ResumeMatch.
	/// </summary>
	private void ReKickOff() {
		FireMatchEvent(MatchEvent.PauseMatch);
		Invoke("ResumeMatch", 0.5f);
	}
	
	private void ResumeMatch() {
		FireMatchEvent(MatchEvent.ResumeMatch);
		// Restarts at the current rate, which may still be the slowed one; Tick reconciles it with
		// m_oldTickRepeatRate.
		InvokeRepeating("Tick", 0.001f, m_tickRepeatRate);
	}
	
	private void KickOff() {
		// Both rates start equal, so the first Tick does not reschedule.
		m_oldTickRepeatRate = m_tickRepeatRate = DEFAULT_TICK_DELTA;
        // The transform array is sent as a single argument; FireMatchEvent puts the two team names
        // in front of it.
        FireMatchEvent(MatchEvent.MatchStart, new object[] { m_cachedPossessionQuadTransforms });
		InitPossession();

		// The first card is drawn at minute 0, so its outcome is resolved at the first card
		// minute.
		ProcessEvent(MonoSingleton<MatchStateManager>.Instance.DrawMatchChanceCard());

		// Assigned to the field directly, bypassing the setter, so no BallZoneChanged fires and
		// the quads stay as they are.
		m_currentBallZone = PitchZone.Center;
        InvokeRepeating("Tick", 0.001f, m_tickRepeatRate);
		
		MasterAudio.PlaySoundAndForget("RefWhistle");
	}
	
	void InitPossession()
	{
		// Even coin flip between the two teams.
		Team teamToGainInitialPossession = UnityEngine.Random.value < 0.5 ? m_activeTeam : m_passiveTeam;
		
		if (teamToGainInitialPossession == m_activeTeam)
		{
			doesActiveTeamHavePossession = true;
		}
		else
		{
			doesActiveTeamHavePossession = false;
		}
		
		// Shows the quad for the current zone and hides whichever one was shown last.
		if (m_showPossessionQuads) 
		{
            m_possessionQuads[m_lastActivePosessionQuadIndex].enabled = false;
			m_lastActivePosessionQuadIndex = (int)m_currentBallZone;
            m_possessionQuads[(int)m_currentBallZone].enabled = true;
		}
	}
	
	void Tick()
	{
		// Each call adds half a minute, so 180 calls take the match from 0 to 90.
		if (m_currentMinute < 90)
		{
			m_currentMinute += 0.5f;

			// First notify that a match chance is about to occur. This notice is given two Ticks (of length s_tickDelta each) before it actually occurs
			if (m_matchChanceSoundNotification)
			{
				m_matchChanceSoundNotification = false;
				FireMatchEvent(MatchEvent.MatchChanceBuildUp);
				MasterAudio.PlaySoundAndForget("MatchChanceBuildUp");
			}

			// The build-up just above slows the rate, so the slowdown takes effect from this Tick
			// on. Restarting with an initial delay equal to the rate avoids an immediate extra
			// Tick.
			if (m_tickRepeatRate != m_oldTickRepeatRate) {
				m_oldTickRepeatRate = m_tickRepeatRate;
				CancelInvoke("Tick");
				InvokeRepeating("Tick", m_tickRepeatRate, m_tickRepeatRate);
			}
			
			// The argument is real seconds per match minute, for example 0.25 * 2 = 0.5.
			FireMatchEvent(MatchEvent.Tick, m_tickRepeatRate * 2);

			// if it's time for a card to occur...
			if (MonoSingleton<MatchStateManager>.IsInitialized && m_currentMinute % (90f / MonoSingleton<MatchStateManager>.Instance.NumOfCards) == 0)
			{
				// Stops ticking for the break and passes a ReKickOff action plus 15.
				// ToTriggerChance never queues a chance for minute 45, but the next card is still
				// drawn below.
				if (m_currentMinute == 45)
				{
					FireMatchEvent(MatchEvent.HalfTime);
					FireMatchEvent(MatchEvent.ReKickOff, new Action(() => {
						Invoke("ReKickOff", 0);
					}), 15f);
					MasterAudio.PlaySoundAndForget("RefWhistle");
					CancelInvoke("Tick");
				}
				
				if (m_chanceToTrigger != ChanceToTrigger.None)
				{
					// An active chance hands control to the chance view; the MatchChance case in
					// FireMatchEvent stops the ticker.
					if (m_chanceToTrigger == ChanceToTrigger.Active)
					{
						FireMatchEvent(MatchEvent.MatchChance);
					}
					else if (m_chanceToTrigger == ChanceToTrigger.Passive)
					{
						// A passive chance scores with no player input. The rate returns to
						// normal, the goal is counted, and ticking stops until the ReKickOff
						// action is invoked.
						m_tickRepeatRate = DEFAULT_TICK_DELTA;
						PassiveTeamScore++;
						FireMatchEvent(MatchEvent.ReKickOff, new Action(() => {
							Invoke("ReKickOff", 0);
						}), 5f);
						CancelInvoke("Tick");
					}
					
					m_chanceToTrigger = ChanceToTrigger.None;
				}

				// No card is drawn at minute 90, because no later card minute would resolve it.
				if (m_currentMinute != 90 && MonoSingleton<MatchStateManager>.IsInitialized) {
                    ProcessEvent(MonoSingleton<MatchStateManager>.Instance.DrawMatchChanceCard());
				}
			}
		}
		else 
		{
            // Reached on the Tick after the one that reaches 90. A drawn cup match gets one forced
            // active chance instead of ending, and HandleMatchChanceFinished settles it.
            CancelInvoke("Tick");
            if (GameData.Instance.CurrentMatchType == GameData.MatchType.Cup && m_activeTeamScore == m_passiveTeamScore) {
                StartCoroutine(ForceActiveChanceForCupDraw());
            }
            else {
                FireMatchEvent(MatchEvent.MatchEnded);
            }
		}
	}

	/// <summary>
	/// Halts the ticker without changing the minute or any queued chance.
	/// </summary>
	public void StopTicker() {
		CancelInvoke("Tick");
	}
	
	/// <summary>
	/// A card whose team matches neither side is ignored and queues nothing.
	/// </summary>
	private void ProcessEvent(MatchStateManager.MatchChanceCard matchChanceCard)
	{
		// Check to see which team has the chance, update the ball zone, and notify an upcoming match chance
		if (matchChanceCard.m_affectedTeam == m_activeTeam)
		{
			ProcessActiveChance(matchChanceCard);
		}
		else if (matchChanceCard.m_affectedTeam == m_passiveTeam)
		{
			ProcessPassiveChance(matchChanceCard);
		}
	}
	
	private void ProcessActiveChance(MatchStateManager.MatchChanceCard matchChanceCard)
	{
		// Places the chance in the column the active team attacks: right (6-8) in the first half,
		// left (0-2) in the second. Integer Random.Range excludes its upper bound, hence the +1.
		CurrentBallZone = IsFirstHalf ? (PitchZone)Random.Range ((int)PitchZone.TopRight, (int)PitchZone.BottomRight + 1) :
			(PitchZone)Random.Range ((int)PitchZone.TopLeft, (int)PitchZone.BottomLeft + 1);

		ToTriggerChance(ChanceToTrigger.Active);
	}
	
	private void ProcessPassiveChance(MatchStateManager.MatchChanceCard matchChanceCard)
	{
        // Returns a chance name, plus a value that is used below as the percentage chance of a
        // goal.
        KeyValuePair<string, float> nextChanceForPassiveTeam = MonoSingleton<MatchChanceOrganizer>.Instance.GetNextChanceByDifficultyTier(
																	matchChanceCard.m_difficultyIndex, 
																	MatchChanceOrganizer.ChanceTableType.PassiveTeam);
        JSONObject matchChanceDetails = GameData.Instance.GetMatchChanceDataByName(nextChanceForPassiveTeam.Key);

		// Positions are clamped to 1-10 before indexing MatchDayPlayers, so index 0 is never
		// picked and a value of 14 becomes 10.
		int playerPosition = 1;
		int supportingPlayerPosition = 1;

		// Cleared per card, so a chance without positions does not credit the previous card's
		// players.
		m_passiveTeamShootingPlayer = null;
		m_passiveTeamAssistingPlayer = null;
		
		// We need to decide the player who will score. We need to determine whether a supporting player exist to assist in this goal
		if (matchChanceDetails.ContainsKey("human_player_position"))
		{
            playerPosition = Mathf.Clamp(Convert.ToInt32(matchChanceDetails["human_player_position"].Number), 1, 10);
			m_passiveTeamShootingPlayer = TeamManager.PassiveTeam.MatchDayPlayers[playerPosition];
		}
		
		if (matchChanceDetails.ContainsKey("supporting_player_position"))
		{
            supportingPlayerPosition = Mathf.Clamp(Convert.ToInt32(matchChanceDetails["supporting_player_position"].Number), 1, 10);
			m_passiveTeamAssistingPlayer = TeamManager.PassiveTeam.MatchDayPlayers[supportingPlayerPosition];
		}
		
		// With a value of 30, about 30 draws in 100 queue a passive goal. The shooter and assister
		// stay set even when nothing is queued.
		if (Random.Range(0, 100f) <= nextChanceForPassiveTeam.Value)
		{
			ToTriggerChance(ChanceToTrigger.Passive);
		}
	}
	
	private void ToTriggerChance(ChanceToTrigger type)
	{
		// It only triggers a match chance if the next card does not fall on half time
		if (m_currentMinute + 90f / MonoSingleton<MatchStateManager>.Instance.NumOfCards != 45)
		{
			m_chanceToTrigger = type;
			
			if (type == ChanceToTrigger.Active)
			{
				// An active chance gets its build-up on the next Tick; the slowdown comes from the
				// MatchChanceBuildUp case.
				m_matchChanceSoundNotification = true;
			}
			else if (type == ChanceToTrigger.Passive)
			{
				// A passive chance slows play from the next Tick until its goal minute.
				m_tickRepeatRate = SLOWED_DOWN_TICK_DELTA;
			}
		}
	}

	/// <summary>
	/// Rewrites args per event before broadcasting, so listeners get the layout built here rather
	/// than what the caller passed. Events without a case pass through unchanged.
	/// </summary>
	void FireMatchEvent(MatchEvent eventID, params object[] args)
	{
		switch (eventID)
		{
		case MatchEvent.MatchEnded:
			{
				// Appends, so each firing of MatchEnded adds another set of skills.
				foreach (var player in m_activeTeam.MatchDayPlayers) {
					m_previousActiveSkills.Add(player.Skill);
				}
				StartCoroutine(MonoSingleton<MatchChanceOrganizer>.Instance.SaveMatchStats());
				break;
			}

		case MatchEvent.MatchStart:
		case MatchEvent.KickOff: 
			{
				// Becomes [active team name, passive team name, caller's first argument], so the
				// caller must pass at least one argument.
				args = new object[] { m_activeTeam.Name, m_passiveTeam.Name, args [0] }; 
				break; 
			}
			
		case MatchEvent.GoalScored:
			{
				// true -> goal for the active team; false -> goal for the passive team
				bool isActiveTeamScoring = (bool)args[0];
				if (isActiveTeamScoring) {
					if (m_activeTeamShootingPlayer != null) {
						if (m_activeTeamGoalScorers.ContainsKey(m_activeTeamShootingPlayer)) {
							m_activeTeamGoalScorers[m_activeTeamShootingPlayer]++;
						}
						else {
							m_activeTeamGoalScorers.Add(m_activeTeamShootingPlayer, 1);
						}
					}

					if (m_activeTeamAssistingPlayer != null) {
						if (m_activeAssisters.ContainsKey(m_activeTeamAssistingPlayer)) {
							m_activeAssisters[m_activeTeamAssistingPlayer]++;
						}
						else {
							m_activeAssisters.Add(m_activeTeamAssistingPlayer, 1);
						}
					}
				}
				else {
					if (m_passiveTeamShootingPlayer != null) {
						if (m_passiveTeamGoalScorers.ContainsKey(m_passiveTeamShootingPlayer)) {
							m_passiveTeamGoalScorers[m_passiveTeamShootingPlayer]++;
						}
						else {
							m_passiveTeamGoalScorers.Add(m_passiveTeamShootingPlayer, 1);
						}
					}

					if (m_passiveTeamAssistingPlayer != null) {
						if (m_passiveAssisters.ContainsKey(m_passiveTeamAssistingPlayer)) {
							m_passiveAssisters[m_passiveTeamAssistingPlayer]++;
						}
						else {
							m_passiveAssisters.Add(m_passiveTeamAssistingPlayer, 1);
						}
					}
				}
				// Built after the tallies so listeners receive the updated score.
				// A passive goal may have no shooter (a chance without positions, or a forced
				// cup-draw goal before any passive card), so its name is then empty.
				args = new object[] { 
					isActiveTeamScoring ? m_activeTeamShootingPlayer.Name : (m_passiveTeamShootingPlayer != null ? m_passiveTeamShootingPlayer.Name : string.Empty),
					isActiveTeamScoring ? m_activeTeam.Name : m_passiveTeam.Name,
					m_activeTeamScore,
					m_passiveTeamScore,
					isActiveTeamScoring
				}; 
				break;
			}
			
		case MatchEvent.PossessionLost:
			break;
		case MatchEvent.GoalMissed:
			{
				// Without a shooter, the caller's args are broadcast as given.
				if (m_activeTeamShootingPlayer != null) 
				{
					args = new object[] { m_activeTeamShootingPlayer.Name}; 
				}
				break;
			}
			
		case MatchEvent.CounterAttack:
			{ 
				// Expects the caller to pass one argument, which is kept after the team name.
				if (TeamWithPossession != null) 
				{
					args = new object[] { TeamWithPossession.Name, args[0] };
				}
				break; 
			}

		case MatchEvent.MatchChanceBuildUp:
			{
				// Uses the card drawn last, which is the one ProcessActiveChance queued.
				var matchChanceCard = MonoSingleton<MatchStateManager>.Instance.GetDrawnMatchCard();
                var nextChanceForActiveTeam = MonoSingleton<MatchChanceOrganizer>.Instance.GetNextChanceByDifficultyTier(
																				matchChanceCard.m_difficultyIndex, 
																				MatchChanceOrganizer.ChanceTableType.ActiveTeam);
				
                var matchChanceName = nextChanceForActiveTeam.Key;
				// For tier 3 cards, once the active chances are populated, the first unplayed
				// chance replaces the organizer's pick.
				if (MonoSingleton<MatchChanceOrganizer>.Instance.AreActiveTeamChancesPopulated && matchChanceCard.m_difficultyIndex == 3) {
                    var unplayedChances = MonoSingleton<MatchChanceOrganizer>.Instance.GetActiveTeamUnplayedChanceNames();
					if (unplayedChances.Count > 0) {
                        matchChanceName = unplayedChances[0];
                    }
				}
                JSONObject matchChanceDetails = GameData.Instance.GetMatchChanceDataByName(matchChanceName);
				// Loaded into MatchChanceManager now, ahead of the MatchChance event that starts
				// it.
				MatchChanceManager.Instance.ImportMatchChance(matchChanceDetails);
				
				int playerPosition = 1;
				int supportingPlayerPosition = 1;
				
				// A chance without a shooter position is taken by the player at the default
				// position, since the build-up and the goal name the shooter.
				m_activeTeamShootingPlayer = TeamManager.ActiveTeam.MatchDayPlayers[playerPosition];
				m_activeTeamAssistingPlayer = null;
				
				// We need to decide the player who will score. We need to determine whether a supporting player exist to assist in this goal
				if (matchChanceDetails.ContainsKey("human_player_position")) 
                {
                    playerPosition = Mathf.Clamp(Convert.ToInt32(matchChanceDetails["human_player_position"].Number), 1, 10);

					m_activeTeamShootingPlayer = TeamManager.ActiveTeam.MatchDayPlayers[playerPosition];
				}
				
				if (matchChanceDetails.ContainsKey("supporting_player_position")) 
				{
                    supportingPlayerPosition = Mathf.Clamp(Convert.ToInt32(matchChanceDetails["supporting_player_position"].Number), 1, 10);

					m_activeTeamAssistingPlayer = TeamManager.ActiveTeam.MatchDayPlayers[supportingPlayerPosition];
				}

				// Listeners get [shooter position, shooter name, shooter skill with team
				// modifiers].
				args = new object [] {
					m_activeTeamShootingPlayer.Position, 
					m_activeTeamShootingPlayer.Name, 
					TeamManager.ActiveTeam.GetPlayerSkillWithModifiers(m_activeTeamShootingPlayer)
				};
				// This runs before Tick's rate check, so Tick reschedules at the slower rate in
				// the same call.
				m_tickRepeatRate = SLOWED_DOWN_TICK_DELTA;
				break; 
			}
			
		case MatchEvent.MatchChance:
			{
				if (m_activeTeamShootingPlayer != null) 
				{
					args = new object[] { m_activeTeamShootingPlayer.Position }; 
				}
				// Stops ticking until play is resumed, and resets the rate so play resumes at
				// normal speed.
				CancelInvoke("Tick");
				m_tickRepeatRate = DEFAULT_TICK_DELTA;

				if (m_showPossessionQuads) 
				{
					// Only hides the quad and keeps the index, so the next zone change hides the
					// same quad again.
					m_possessionQuads[m_lastActivePosessionQuadIndex].enabled = false;
				}
				break;
			}
		}
		
		// Fire a match event on any script that's listening for these events, along with the current minute and the event's arguments
		if (MatchEventOccured != null) {
			MatchEventOccured (eventID, m_currentMinute, args);
		}
	}

	/// <summary>
	/// Moves the ball one zone. Up and Down change the row and stop at the top or bottom. Forward
	/// and Back shift by three to the next column: the active team attacks right in the first half
	/// and left in the second, and the passive team does the opposite. For example, an active-team
	/// Forward from Center (4) in the first half goes to CenterRight (7), and a further Forward
	/// stays put.
	/// </summary>
	public void PassBallInDirection(Direction direction)
	{
		switch (direction)
		{
		case Direction.Up:
			if (((int)CurrentBallZone) % 3 != 0)
			{
				CurrentBallZone = CurrentBallZone - 1;
			}
			break;
			
		case Direction.Down:
			// BottomLeft is 2, the remainder of every bottom-row zone.
			if (((int)CurrentBallZone) % 3 != (int)PitchZone.BottomLeft)
			{
				CurrentBallZone = CurrentBallZone + 1;
			}
			break;
			
		case Direction.Back:
			if (TeamWithPossession == m_activeTeam)
			{
				if (IsFirstHalf && BallPitchArea != PitchArea.Left) 
				{
					CurrentBallZone = CurrentBallZone - 3;
				}
				else if (!IsFirstHalf && BallPitchArea != PitchArea.Right) 
				{
					CurrentBallZone = CurrentBallZone + 3;
				}
			}
			else
			{
				if (IsFirstHalf && BallPitchArea != PitchArea.Right) 
				{
					CurrentBallZone = CurrentBallZone + 3;
				}
				else if (!IsFirstHalf && BallPitchArea != PitchArea.Left) 
				{
					CurrentBallZone = CurrentBallZone - 3;
				}
			}
			break;
			
		case Direction.Forward:
			if (TeamWithPossession == m_activeTeam)
			{
				if (IsFirstHalf && BallPitchArea != PitchArea.Right) 
				{
					CurrentBallZone = CurrentBallZone + 3;
				}
				else if (!IsFirstHalf && BallPitchArea != PitchArea.Left) 
				{
					CurrentBallZone = CurrentBallZone - 3;
				}
			}
			else
			{
				if (IsFirstHalf && BallPitchArea != PitchArea.Left) 
				{
					CurrentBallZone = CurrentBallZone - 3;
				}
				else if (!IsFirstHalf && BallPitchArea != PitchArea.Right) 
				{
					CurrentBallZone = CurrentBallZone + 3;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Called by MatchChanceManager when the active team's chance ends.
	/// </summary>
	private void HandleMatchChanceFinished(bool goalScored)
	{
		BackgroundMask.UnmaskBackground(1f);

		// If a goal was scored, notify that a goal just occured the time when this match chance was set
		if (goalScored)
		{
			// A goal only updates the score and leaves the ticker stopped. Play resumes when a
			// ReKickOff action, such as the one ScoreboardEndedCallback sends, is invoked. At
			// minute 90, the resumed Tick then sees unequal scores and ends the match.
			ActiveTeamScore++;
		}
		// otherwise, the match chance was missed! Notify that a goal was missed
		else
		{
			CameraManager.SwitchCamera (CameraType.EyeInTheSky);
			FireMatchEvent(MatchEvent.GoalMissed);
			FireMatchEvent(MatchEvent.ResumeMatch);

			// At minute 90 a miss ends the match, except in a drawn cup match, where the passive
			// side is given a goal so there is a winner.
			if (m_currentMinute < 90) {
				InvokeRepeating("Tick", 0.001f, m_tickRepeatRate);
			}
			else if (GameData.Instance.CurrentMatchType == GameData.MatchType.Cup && m_activeTeamScore == m_passiveTeamScore) {
				StartCoroutine(ForcePassiveGoalForCupDraw());
			}
			else {
				FireMatchEvent(MatchEvent.MatchEnded);
			}
		}
	}

	/// <summary>
	/// Gives the active team a last chance in a drawn cup match, with the usual build-up and a
	/// 3-second gap before it starts.
	/// </summary>
	private IEnumerator ForceActiveChanceForCupDraw() {
		FireMatchEvent(MatchEvent.MatchChanceBuildUp);
		MasterAudio.PlaySoundAndForget("MatchChanceBuildUp");
		yield return new WaitForSeconds(3);
		FireMatchEvent(MatchEvent.MatchChance);
	}

	/// <summary>
	/// Scores for the passive team after 3 seconds and ends the match; GoalScored credits any
	/// passive shooter left from the last passive card.
	/// </summary>
	private IEnumerator ForcePassiveGoalForCupDraw() {
		yield return new WaitForSeconds(3);
		PassiveTeamScore++;
		FireMatchEvent(MatchEvent.MatchEnded);
	}

	/// <summary>
	/// Keys the tallies by Player.ObjectId for the server; two players sharing an ObjectId would
	/// make Add throw.
	/// </summary>
	private Dictionary<string, int> GetScorersByParseIDs (bool isActiveTeam) {
		Dictionary<string, int> scorers = new Dictionary<string, int>();
		Dictionary<Player, int> goalScorers = isActiveTeam ? m_activeTeamGoalScorers : m_passiveTeamGoalScorers;
		
		foreach (var goalScorer in goalScorers) {
			scorers.Add (goalScorer.Key.ObjectId, goalScorer.Value);
		}
		
		return scorers;
	}

	private Dictionary<string, int> GetAssistersByParseIDs(bool isActiveTeam) {
		Dictionary<string, int> assisters = new Dictionary<string, int>();
		Dictionary<Player, int> goalAssisters = isActiveTeam ? m_activeAssisters : m_passiveAssisters;
		
		foreach (var goalAssister in goalAssisters) {
			assisters.Add (goalAssister.Key.ObjectId, goalAssister.Value);
		}
		
		return assisters;
	}

	/// <summary>
	/// Payload sent as "details" to the cloud function; it is built when read, so it reflects the
	/// tallies at that moment.
	/// </summary>
	public Dictionary<string, object> MatchDetails
	{
		get {
			Dictionary<string, object> entityMatchDetails = new Dictionary<string, object>();
			entityMatchDetails.Add("activeScore", MonoSingleton<MatchStateController>.Instance.ActiveTeamScore);
			entityMatchDetails.Add("passiveScore", MonoSingleton<MatchStateController>.Instance.PassiveTeamScore);

			entityMatchDetails.Add("midfieldScore", MonoSingleton<MatchStateManager>.Instance.MidfieldDifference);
			entityMatchDetails.Add("activeScorers", GetScorersByParseIDs(true));
			entityMatchDetails.Add("passiveScorers", GetScorersByParseIDs(false));
			entityMatchDetails.Add("activeAssists", GetAssistersByParseIDs(true));
			entityMatchDetails.Add("passiveAssists", GetAssistersByParseIDs(false));
			entityMatchDetails.Add("matchChanceStats", TeamManager.ActiveTeam.MatchChanceStats);

			return entityMatchDetails;
		}
	}
	
	/// <summary>
	/// The callback receives a success flag and a map with reputation and coins.
	/// </summary>
	public void ResolveMatchResult(Action<bool, Dictionary<string, int>> taskSuccessful = null)
	{
		StartCoroutine(DoResolveMatchResult(taskSuccessful));
	}

	private IEnumerator DoResolveMatchResult(Action<bool, Dictionary<string, int>> taskSuccessful)
	{
        var isLadderMatch = GameData.Instance.CurrentMatchType == GameData.MatchType.Ladder;

		#region Resolve match on Parse and check for prizes

        Dictionary<string, object> matchParams = new Dictionary<string, object>();
        // Ladder matches send the opponent's ObjectId as oppositionID and call
        // game_ResolveMatchResult; other match types send the fixture ID and call
        // game_ResolveFixture.
        matchParams.Add(isLadderMatch ? "oppositionID" : "fixture", isLadderMatch ? m_passiveTeam.ObjectId : GameData.Instance.FixtureID);
        matchParams.Add("details", MatchDetails);

		// send a request to the server! call the cloud function that resolves a match and return the results to the closure
        var task = ParseCloud.CallFunctionAsync<Dictionary<string, object>>(GameData.Instance.CurrentMatchType == GameData.MatchType.Ladder ? 
																			"game_ResolveMatchResult" : "game_ResolveFixture", matchParams);
		
		// Polls once per frame until the Parse task finishes.
		while (!task.IsFaulted && !task.IsCanceled && !task.IsCompleted) 
		{
			yield return null;
		}
		
		if (task.IsFaulted || task.IsCanceled) 
		{
			Debug.LogError("Parse: Failed to resolve match");

			// Nothing was awarded, but the caller and listeners still learn that the match is over.
			if (taskSuccessful != null) {
				taskSuccessful(false, new Dictionary<string, int> { { "reputation", 0 }, { "coins", 0 } });
			}
			FireMatchEvent(MatchEvent.MatchResolved);
		}
		else 
		{
			int coins = 0;
			int reputation = 0;

			// Expects prize.active to be a list whose first entry holds reputation and whose
			// second holds coins, each under details. Without a prize key, both stay 0.
			if (task.Result != null && task.Result.ContainsKey("prize")) {
				var prizes = (Dictionary<string, object>)task.Result["prize"];
				var rewards = (List<object>)prizes["active"];
				
				var repReward = (Dictionary<string, object>)rewards[0];
				var repDetails = (Dictionary<string, object>)repReward["details"];
				reputation = int.Parse(repDetails["reputation"].ToString());
				
				var coinReward = (Dictionary<string, object>)rewards[1];
				var coinDetails = (Dictionary<string, object>)coinReward["details"];
				coins = int.Parse(coinDetails["coins"].ToString());
			}

			var prizeDetails = new Dictionary<string, int> {
				{ "reputation", reputation },
				{ "coins", coins }
			};

			if (taskSuccessful != null) {
				// This branch excludes faulted and cancelled tasks, so the condition passes true.
				taskSuccessful(task.IsFaulted && task.IsCanceled ? false : true, prizeDetails);
			}

			FireMatchEvent(MatchEvent.MatchResolved);
			// Only ladder matches report finishLadderMatch analytics, with the final score and
			// rewards.
			if (isLadderMatch)
			{
				var eventName = "finishLadderMatch";
				Dictionary<string, object> parameters = new Dictionary<string, object>();
				parameters.Add("playerTotalChances", MonoSingleton<MatchStateManager>.Instance.ActiveNumChances);
				parameters.Add("playerGoals", m_activeTeamScore);
				parameters.Add("oppoGoals", m_passiveTeamScore);
				parameters.Add("coinReward", coins);
				parameters.Add("reputationReward", reputation);
				AnalyticsManager.TrackEvent(eventName, parameters);
			}
			Debug.Log("Parse: Successfully resolved match");
		}
	}

	#endregion
}
