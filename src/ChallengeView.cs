using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Challenge view.
/// </summary>
public class ChallengeView : MonoBehaviour
{
	[SerializeField]
	private UIButton m_acceptChallengeButton;
	[SerializeField]
	private UIButton m_skipOpponentButton;
	[SerializeField]
	private TeamView m_passiveTeamView;
	[SerializeField]
	private UISprite m_teamLoadSpinner;
	[SerializeField]
	private UISprite m_levelLoadSpinner;
	[SerializeField]
	private UILabel m_costToSkipOpponentLabel;
	[SerializeField]
	private UILabel m_currencyLabel;
	[SerializeField]
	private Timer m_timer;
	[SerializeField]
	private UILabel m_timerText;
	[SerializeField]
	private TeamIDView m_passiveTeamIDView;
	[SerializeField]
	private GameObject m_passiveTeamModelView;

	private int m_costToSkipOpponent;
	private Fixture m_currentFixture;
	private bool m_isLadderMatch;

	/// <summary>
	/// Countdown expiry goes to the same handler as the accept button, so when time runs out the
	/// match is accepted automatically.
	/// </summary>
	private void Start()
	{
		// Accept fixture button click event listener
		EventDelegate.Add(m_acceptChallengeButton.onClick, HandleAcceptChallengeClick);

		// Skip opponent button click event listener
		EventDelegate.Add(m_skipOpponentButton.onClick, HandleGetNextOpponentClick);

		// Timer changed event listener
		m_timer.TimerChanged += HandleTimerChanged;

		// Timer finished callback
		m_timer.TimerFinished += HandleAcceptChallengeClick;
	}

	/// <summary>
	/// On this instance is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		// Remove button click event listeners
		EventDelegate.Remove(m_acceptChallengeButton.onClick, HandleAcceptChallengeClick);
		EventDelegate.Remove(m_skipOpponentButton.onClick, HandleGetNextOpponentClick);
		m_timer.TimerChanged -= HandleTimerChanged;
		m_timer.TimerFinished -= HandleAcceptChallengeClick;
	}

	/// <summary>
	/// Initializes the component.
	/// </summary>
	public void Init(bool isLadderMatch, Fixture fixture)
	{
		// The cost must be read before LoadPassiveTeam, because ToggleTeamViews compares the
		// team's coins against it.
		m_isLadderMatch = isLadderMatch;

		m_currentFixture = fixture;

		GetCostToSkipOpponentFromConfig();

		m_costToSkipOpponentLabel.text = "(" + m_costToSkipOpponent + " COINS TO SKIP)";

		LoadPassiveTeam();
	}

	private void GetCostToSkipOpponentFromConfig()
	{
		// Get the config data from our particular part
		System.Object itemsConfigData = ConfigData.GetConfigData<System.Object>("transaction", new System.Object());
		
		// Decode the JSON and read the skip price
		Boomlagoon.JSON.JSONObject jsonObject = Boomlagoon.JSON.JSONObject.Parse(EveryplayMiniJSON.Json.Serialize(itemsConfigData));
		
		// If the config has no "items" key, the cost keeps its earlier value, which is 0 on the
		// first Init.
		if(jsonObject.ContainsKey("items")) {
			m_costToSkipOpponent = System.Convert.ToInt32(jsonObject["items"].Obj["NewOpposition"].Obj.GetValue("price").Obj.GetNumber("coins"));
		}
	}

	/// <summary>
	/// Loads the opponent team.
	/// </summary>
	private void LoadPassiveTeam()
	{
		// If it's a ladder match
		if (GameData.Instance.CurrentMatchType == GameData.MatchType.Ladder)
		{
			// If the active team already has an opponent saved to bundle
			if (TeamManager.ActiveTeam.Opposition != null)
			{
				// Use the already loaded opponent
				TeamManager.PassiveTeam = TeamManager.ActiveTeam.Opposition;
				ToggleTeamViews(true);
			}
			else // Go get an opponent
			{
				// If loading fails, nothing is toggled and the countdown never starts.
				StartCoroutine(MonoSingleton<TeamManager>.Instance.UpdateOpposition
				(
					(bool isPassiveTeamLoaded) => 
					{
						if (isPassiveTeamLoaded)
						{
							ToggleTeamViews(true);
						}
					}
				));
			}
		}
		else // It's a cup game
		{
			// Cup opponents are always fetched by the fixture's away team ID; nothing is cached
			// between views.
			StartCoroutine(MonoSingleton<TeamManager>.Instance.GetTeamByParseID(m_currentFixture.Away.ObjectId, 
				(bool isSuccessful, Team team) =>
				{
					if (isSuccessful)
					{
						TeamManager.PassiveTeam = team;
						ToggleTeamViews(true);
					}
				}
			));
		}
	}

	/// <summary>
	/// Disables the team views while they are not available for display.
	/// </summary>
	private void ToggleTeamViews(bool isEnabled)
	{
		NGUITools.SetActiveSelf(m_teamLoadSpinner.cachedGameObject, !isEnabled);
		NGUITools.SetActiveSelf(m_passiveTeamIDView.gameObject, isEnabled);
		m_passiveTeamIDView.Init();
		NGUITools.SetActiveSelf(m_passiveTeamModelView, isEnabled);
		NGUITools.SetActiveSelf(m_passiveTeamView.gameObject, isEnabled);

		// Starts a 30 second countdown only if none is running, so showing the views again does
		// not restart it.
		if (isEnabled && !m_timer.IsCountingDown)
		{
			m_timer.StartTimer(new System.TimeSpan(0, 0, 30));
		}

		// Skipping needs both enough coins and a ladder match. For example, with a cost of 30, a
		// team on 29 coins cannot skip.
		m_skipOpponentButton.isEnabled = TeamManager.ActiveTeam.Coins >= m_costToSkipOpponent && m_isLadderMatch; // Only allow to skip opponent in ladder match
		m_acceptChallengeButton.isEnabled = isEnabled;
	}

	/// <summary>
	/// Handles the timer change.
	/// </summary>
	/// <param name="time">Time.</param>
	private void HandleTimerChanged(string time)
	{
		m_timerText.text = time;
	}

	/// <summary>
	/// Handles the accept challenge click.
	/// </summary>
	private void HandleAcceptChallengeClick()
	{
		// Both the button and timer expiry reach this method. Disabling both buttons and stopping
		// the timer first means the match can be started only once.
		if (MonoSingleton<TeamManager>.IsInitialized)
		{
			m_acceptChallengeButton.isEnabled = false;
			m_skipOpponentButton.isEnabled = false;
			m_timer.StopTimer();

			// Make sure the game isn't in debug mode
			GameData.IsDebugMode = false;	

			if (GameData.Instance.CurrentMatchType == GameData.MatchType.Ladder)
			{	
				// "Ladder Match" Tracking
				string customEvent = "startLadderMatch";
				var ladderMatchData = new Dictionary<string, object>();
				ladderMatchData.Add("reputation", TeamManager.ActiveTeam.Reputation);
				ladderMatchData.Add("averageSkill", TeamManager.ActiveTeam.AveragePlayerSkill(true, true));
				ladderMatchData.Add("averageFitness", TeamManager.ActiveTeam.AverageMatchPlayerFitness);
				AnalyticsManager.TrackEvent(customEvent, ladderMatchData);
			}
			else // It's for the cup
			{
				// "Cup Match" Tracking
				string customEvent = "startCupMatch";
				var cupMatchData = new Dictionary<string, object>();
				cupMatchData.Add("competitionName", m_currentFixture.CompetitionName);
				cupMatchData.Add("round", m_currentFixture.CurrentRound);
				AnalyticsManager.TrackEvent(customEvent, cupMatchData);
			}

			// Only the cup branch reads m_currentFixture.
			StartCoroutine(PlayWithDelay());
		}
	}

	/// <summary>
	/// Handles the get next opponent click.
	/// </summary>
	private void HandleGetNextOpponentClick()
	{
		if (MonoSingleton<TeamManager>.IsInitialized && TeamManager.ActiveTeam.Coins >= m_costToSkipOpponent)
		{
			// Stays disabled while the request runs, so repeated taps cannot charge twice.
			m_skipOpponentButton.isEnabled = false;

			StartCoroutine(MonoSingleton<TeamManager>.Instance.UpdateOpposition(
				(bool isSuccessful) => 
				{
					// Coins are deducted only after a new opponent arrives. Setting TimeRemaining
					// raises TimerChanged, so the label resets to 30s.
					if (isSuccessful)
					{
						// Reset timer
						m_timer.TimeRemaining = new System.TimeSpan(0, 0, 30);

						// Deduct the coins
						TeamManager.ActiveTeam.Coins -= m_costToSkipOpponent;
						m_currencyLabel.text = TeamManager.ActiveTeam.Coins.ToString();

						// "Reject Fixture" Tracking
						string customEvent = "rejectFixture";
						var fixtureData = new Dictionary<string, object>();
						fixtureData.Add("reputation", TeamManager.ActiveTeam.Reputation);
						fixtureData.Add("oppReputation", TeamManager.PassiveTeam.Reputation);
						fixtureData.Add("averageSkill", TeamManager.ActiveTeam.AveragePlayerSkill(true, true));
						fixtureData.Add("oppoAverageSkill", TeamManager.PassiveTeam.AveragePlayerSkill(true, true));
						fixtureData.Add("coinsSpent", m_costToSkipOpponent);
						AnalyticsManager.TrackEvent(customEvent, fixtureData);

						// The views will update with the newly assigned opponent's info
						m_passiveTeamView.Refresh3DPlayerViews();
						StartCoroutine(m_passiveTeamView.InitPlayerViews());
						m_passiveTeamView.ResolveTimers(true, MonoSingleton<MainMenuManager>.Instance.LatestFetchedTime);
						m_passiveTeamIDView.Init();
					}

					// Re-evaluated on success and failure alike. For example, 100 coins with a
					// cost of 30 leaves 70 and the button on; 20 coins turns it off.
					m_skipOpponentButton.isEnabled = (TeamManager.ActiveTeam.Coins >= m_costToSkipOpponent);
				}
			));
		}
		else
		{
			GenericPopUpView.Show("Insufficient funds", true);
		}
	}

	/// <summary>
	/// Plays audio and animation with delay.
	/// </summary>
	/// <returns>The with delay.</returns>
	public IEnumerator PlayWithDelay()
	{
		// Waits one frame before starting the transition.
		yield return null;

		// Fades the menu music to silence over one second.
		DarkTonic.MasterAudio.MasterAudio.FadeSoundGroupToVolume("MainMenuBGMusic", 0f, 1f);
		
		NGUITools.SetActiveSelf(m_levelLoadSpinner.cachedGameObject, true);
		
		// Mask the background
		if (MonoSingleton<BackgroundMask>.IsInitialized == true)
		{
			BackgroundMask.MaskBackground(1, null);

			// The save and match start wait for a fully opaque mask so the change happens behind
			// it.
			while (BackgroundMask.Opacity < 1)
			{
				yield return null;
			}
		}

		// The save is started but not awaited; match setup runs in the same frame.
		StartCoroutine(MonoSingleton<TeamManager>.Instance.SaveActiveTeam(null));

		GameData.Instance.PlayInitMatchChance(0);
	}
}
