/*
 * Binds one squad player to a UI slot and its 3D model. It shows the player's name, the initial of
 * their position, and either skill stars or a recovery countdown, and it turns button clicks and
 * drags into player events. Init must run after PlayerModelView is assigned, because it writes the
 * model's name and may play effects at its position. The Timer's increment and finish callbacks
 * move the player's fitness state toward InForm, and Heal can buy those steps with coins. On the
 * Team screen, an unfit player's label switches every five seconds between the countdown and the
 * coin cost to heal.
 */
using UnityEngine;
using System;
using DarkTonic.MasterAudio;

public class PlayerView : MonoBehaviour {
	public delegate void PlayerOnClickHandler(Player p);
	public event PlayerOnClickHandler PlayerOnClick;
	
	public delegate void PlayerOnDragStartHandler(Player p);
	public event PlayerOnDragStartHandler PlayerOnDragStart;

	public delegate void PlayerOnDropHandler(Player p);
	public event PlayerOnDropHandler PlayerOnDrop, PlayerOnDragOver, PlayerOnDragOut, PlayerOnDragEnd;

	public delegate void PlayerOnDragOverHandler(Player p);
	public delegate void PlayerOnDragOutHandler(Player p);
	public delegate void PlayerOnDragEndHandler(Player p);
	
	/// <summary>
	/// isFull is true when the heal reached InForm and false when it only advanced one fitness
	/// step.
	/// </summary>
	public delegate void PlayerOnHealHandler(Player p, bool isFull);
	public event PlayerOnHealHandler PlayerOnHeal;

	[SerializeField]
	private UILabel m_playerName;

	[SerializeField]
	private UILabel m_timerText;
	
	[SerializeField]
	private UILabel m_positionLabel;
	
	[SerializeField]
	private UIButton m_playerButton;
public UIButton playerButton { get { return m_playerButton; } }
	
	[SerializeField] 
	private UIEventListener m_playerButtonTrigger;

	[SerializeField] 
	private Timer m_timer;
	
	[SerializeField]
	private GameObject m_starContainer;	
	public GameObject starContainer { get { return m_starContainer; } }
	
	[SerializeField]
	private UISprite[] m_starSprites, m_starBGSprites;

	private MainMenu3DPlayerView m_3DPlayerView;

	private Player m_PlayerAtTeamIndex;
	public Player PlayerAtTeamIndex { get { return m_PlayerAtTeamIndex; } set { m_PlayerAtTeamIndex = value; } }
	
	public MainMenu3DPlayerView PlayerModelView { get { return m_3DPlayerView; } set { m_3DPlayerView = value; } }

	public TimeSpan TimeRemaining { 
        get { 
            return m_timer.TimeRemaining; 
        } 
        set { 
			m_timer.TimeRemaining = value;
        } 
    }
    
    /// <summary>
    /// Mirrors the button's isEnabled. The click, drag-start and drop handlers check it, but the
    /// drag-over, drag-out and drag-end handlers do not.
    /// </summary>
    public bool IsInteractive{ 
        get { return m_playerButton.isEnabled; } 
        set { m_playerButton.isEnabled = value; } 
    }
	
	/// <summary>
	/// Set once a level-up effect has played and never cleared, so each view celebrates a level-up
	/// at most once.
	/// </summary>
	private bool m_hasAwardedLevelUp;
	/// <summary>
	/// While this is true, the timer's text reaches the label; CarouselTimerAndCost flips it so the
	/// heal cost shows instead.
	/// </summary>
	private bool m_isFitnessTimeShowing = true;
	
	void Start() 
	{
		// Each subscription below is guarded by Unity's null check on the serialized reference and
		// is undone in OnDestroy in the same shape.
		MonoSingleton<MainMenuManager>.Instance.MainMenuScreenChanged += HandleMainMenuScreenChanged;
				
        
		if (m_timer)
		{
			m_timer.TimerReachedIncrement += HandleTimerReachedIncrement;
			m_timer.TimerChanged += HandleTimerChanged;
	        m_timer.TimerFinished += HandleTimerFinished;
		}
        
	    if (m_playerButton)
		{
        	EventDelegate.Add(m_playerButton.onClick, HandlePlayerButtonClick);
		}
        
        if (m_playerButtonTrigger)
		{
			m_playerButtonTrigger.onDragStart += HandlePlayerDragStart;
			m_playerButtonTrigger.onDrop += HandlePlayerDrop;
			m_playerButtonTrigger.onDragOver += HandlePlayerDragOver;
			m_playerButtonTrigger.onDragOut += HandlePlayerDragOut;
			m_playerButtonTrigger.onDragEnd += HandlePlayerDragEnd;
		}
	}
	
    void OnDestroy() 
	{
		// Only unsubscribes when the manager singleton reports that it is initialized.
		if (MonoSingleton<MainMenuManager>.IsInitialized) {
			MonoSingleton<MainMenuManager>.Instance.MainMenuScreenChanged -= HandleMainMenuScreenChanged;
		}

		if (m_timer)
		{
			m_timer.TimerReachedIncrement -= HandleTimerReachedIncrement;
			m_timer.TimerChanged -= HandleTimerChanged;
            m_timer.TimerFinished -= HandleTimerFinished;
		}
		
        if (m_playerButton)
		{
        	EventDelegate.Remove(m_playerButton.onClick, HandlePlayerButtonClick);
		}
        
        if (m_playerButtonTrigger)
		{
			m_playerButtonTrigger.onDragStart -= HandlePlayerDragStart;
			m_playerButtonTrigger.onDrop -= HandlePlayerDrop;
			m_playerButtonTrigger.onDragOver -= HandlePlayerDragOver;
			m_playerButtonTrigger.onDragOut -= HandlePlayerDragOut;
			m_playerButtonTrigger.onDragEnd -= HandlePlayerDragEnd;
		}
    }

	void OnDisable()
	{
		// Stops the five-second label carousel while the view is disabled; Init or a switch to the
		// Team screen starts it again.
		if (IsInvoking("CarouselTimerAndCost"))
        {
            CancelInvoke("CarouselTimerAndCost");
        }
	}
	
	public void Init(Player p)
	{
		PlayerAtTeamIndex = p;
		m_playerName.text = PlayerAtTeamIndex.Name;
		SetPositionLabel(PlayerAtTeamIndex.Position);

        // The Challenge screen skips the fitness look on the 3D model and, further down, shows
        // stars instead of a countdown.
        if (MonoSingleton<MainMenuManager>.Instance.CurrentScreen != MainMenuManager.MainMenuScreens.Challenge)
        {
            RefreshFitness(PlayerAtTeamIndex.CurrentFitnessState);
        }
        
        // A timer that still holds time resumes from it. Otherwise stars appear only for an
        // in-form player or on the Challenge screen, and an unfit player with no time left keeps
        // whatever was already showing.
        if (m_timer && m_timer.TimeRemaining != TimeSpan.Zero)
        {
            ResolveTimer(TimeRemaining);
        }
        else
        {
            if (PlayerAtTeamIndex.CurrentFitnessState == Player.FitnessState.InForm || 
                MonoSingleton<MainMenuManager>.Instance.CurrentScreen == MainMenuManager.MainMenuScreens.Challenge)
            {
                SetSkillStars();
            }
        }
        m_3DPlayerView.name = PlayerAtTeamIndex.Name;
        
        // Compares whole skill points: SkillBeforeMatch 39.8 and Skill 40.1 give 39 < 40 and
        // trigger the effect, while 40.2 to 40.9 does not. A zero SkillBeforeMatch skips the
        // check.
        if (PlayerAtTeamIndex.SkillBeforeMatch != 0f && (int)PlayerAtTeamIndex.Skill > (int)PlayerAtTeamIndex.SkillBeforeMatch && !m_hasAwardedLevelUp &&
            MonoSingleton<MainMenuManager>.Instance.CurrentScreen == MainMenuManager.MainMenuScreens.Team) {
            m_hasAwardedLevelUp = true;
            MonoSingleton<AOEManager>.Instance.PlayAOEEffect(AOEManager.EffectType.LevelUp,m_3DPlayerView.CachedTransform.position, 2.5f);
            MasterAudio.PlaySoundAndForget("LevelUpFE");
        }

        // The IsInvoking check stops a repeated Init from stacking a second carousel; the first
        // switch happens five seconds after the call.
        if (MonoSingleton<MainMenuManager>.Instance.CurrentScreen == MainMenuManager.MainMenuScreens.Team &&
            m_PlayerAtTeamIndex.CurrentFitnessState != Player.FitnessState.InForm &&
            !IsInvoking("CarouselTimerAndCost")) {
            InvokeRepeating("CarouselTimerAndCost", 5f, 5f);
        }
	}
	
    /// <summary>
    /// Shows either the recovery countdown or the stars, and does nothing when the timer or its
    /// label is missing.
    /// </summary>
    public void ResolveTimer(TimeSpan timeRemaining)
	{
		if (m_timer && m_timerText)
		{
			if (PlayerAtTeamIndex.CurrentFitnessState != Player.FitnessState.InForm)
			{
	            // Marks at 30, 20, 10 and 0 minutes remaining are handed to the timer as its
	            // intervals; Heal later jumps between them through GetNextInterval and
	            // SetToNextIntervalTime.
	            TimeSpan[] intervalTimes = new TimeSpan[4] {
	                new TimeSpan(0,30,0),
	                new TimeSpan(0,20,0),
	                new TimeSpan(0,10,0),
	                new TimeSpan(0,0,0) };
	            
	            // A zero or negative remaining time, or the Challenge screen, leaves an unfit
	            // player's display as it is.
	            if (timeRemaining > TimeSpan.Zero && MonoSingleton<MainMenuManager>.Instance.CurrentScreen != MainMenuManager.MainMenuScreens.Challenge)
	            {
					NGUITools.SetActiveSelf (m_starContainer, false);		
					NGUITools.SetActiveSelf (m_timerText.cachedGameObject, true);
	                m_timer.StartTimer(timeRemaining, intervalTimes);
	            }
			}
			else
			{
				NGUITools.SetActiveSelf(m_timerText.cachedGameObject, false);		
				SetSkillStars();
			}
		}
	}
	
    /// <summary>
    /// Remaining time is TimeWhenFullyFit minus currentTime. Being fully fit 25 minutes after
    /// currentTime gives a 25-minute countdown, while a time already past gives a negative span
    /// that starts nothing.
    /// </summary>
    public void ResolveTimer(DateTime currentTime)
	{
		ResolveTimer(PlayerAtTeamIndex.TimeWhenFullyFit - currentTime);
	}
    
	public void ResetTimer()
	{
		m_timer.Reset();
	}
	
	/// <summary>
	/// Writes only while the carousel is on its time phase, so the coin-cost text stays until the
	/// next flip.
	/// </summary>
	void HandleTimerChanged (string time)
	{
		if (m_isFitnessTimeShowing && m_timerText)
		{
			m_timerText.text = time;
		}
	}
	
    /// <summary>
    /// Raises fitness one step per interval mark, relying on the states being ordered so that
    /// adding one moves toward InForm. With no time left it does nothing, and HandleTimerFinished
    /// sets InForm directly.
    /// </summary>
    void HandleTimerReachedIncrement ()
    {
        if (m_timer.TimeRemaining != TimeSpan.Zero)
        {
            PlayerAtTeamIndex.CurrentFitnessState += 1;
            RefreshFitness(PlayerAtTeamIndex.CurrentFitnessState);
        }
    }

    void HandleTimerFinished ()
	{				
		NGUITools.SetActiveSelf(m_timerText.cachedGameObject, false);
		PlayerAtTeamIndex.CurrentFitnessState = Player.FitnessState.InForm;
		RefreshFitness(PlayerAtTeamIndex.CurrentFitnessState);
		SetSkillStars();		
	}

	/// <summary>
	/// The click event fires before Heal, and Heal does nothing unless the player is unfit and the
	/// Team screen is current.
	/// </summary>
	void HandlePlayerButtonClick()
	{
		if (IsInteractive)
		{
			if (PlayerOnClick != null)
			{
				PlayerOnClick(PlayerAtTeamIndex);
			}
			Heal();
		}
	}

	/// <summary>
	/// With isFree the player jumps straight to InForm; otherwise coins buy fitness steps. In both
	/// cases the model refresh, heal effect, sound and notification clearing follow.
	/// </summary>
	public void Heal(bool isFree = false)
	{
		if (PlayerAtTeamIndex.CurrentFitnessState != Player.FitnessState.InForm && 
		    MonoSingleton<MainMenuManager>.Instance.CurrentScreen == MainMenuManager.MainMenuScreens.Team) {
			// Paid healing needs at least 20 coins; with fewer, the pop-up shows and nothing else
			// changes.
			if (TeamManager.ActiveTeam.Coins >= 20 || isFree) {

				if (!isFree) {
					// Steps bought are coins divided by 20, clamped between 1 and the levels still
					// needed, and each step deducts 10 coins. With 65 coins and 3 levels to go, 65
					// / 20 = 3, so up to three steps are taken for 30 coins.
					int canAffordToFixLevelCount = Mathf.Clamp(TeamManager.ActiveTeam.Coins / 20, 1, PlayerAtTeamIndex.NumLevelsTillFullyFit);
					for (int i = 0; i < canAffordToFixLevelCount; i++) {
						// Stops early if an earlier step already reached InForm.
						if (PlayerAtTeamIndex.CurrentFitnessState == Player.FitnessState.InForm) {
							break;
						}
						PlayerAtTeamIndex.CurrentFitnessState += 1;
						TeamManager.ActiveTeam.ChangeCoins(-10);
					
						// The final step zeroes the timer and sets the fully-fit time to the
						// manager's latest fetched time.
						if (PlayerAtTeamIndex.CurrentFitnessState == Player.FitnessState.InForm) {
							m_timer.TimeRemaining = TimeSpan.Zero;
							PlayerAtTeamIndex.TimeWhenFullyFit = MonoSingleton<MainMenuManager>.Instance.LatestFetchedTime;
							NGUITools.SetActiveSelf(m_timerText.cachedGameObject, false);									
							SetSkillStars();	
							
							if (PlayerOnHeal != null) {
								PlayerOnHeal(PlayerAtTeamIndex, true);
							}
						} else {
							// Moves the fully-fit time earlier by the time left before the timer's
							// next interval mark. With 25 minutes remaining and the next mark at
							// 20, it moves 5 minutes earlier and the timer jumps to 20.
							TimeSpan remainingTimeAfterOneLevelFits = m_timer.TimeRemaining - m_timer.GetNextInterval;
							PlayerAtTeamIndex.TimeWhenFullyFit = PlayerAtTeamIndex.TimeWhenFullyFit.Add(-remainingTimeAfterOneLevelFits);
							m_timer.SetToNextIntervalTime();

							if (PlayerOnHeal != null) {
								PlayerOnHeal(PlayerAtTeamIndex, false);
							}
						}
					}
				} else {
					PlayerAtTeamIndex.CurrentFitnessState = Player.FitnessState.InForm;
					m_timer.TimeRemaining = TimeSpan.Zero;
					PlayerAtTeamIndex.TimeWhenFullyFit = MonoSingleton<MainMenuManager>.Instance.LatestFetchedTime;
					NGUITools.SetActiveSelf(m_timerText.cachedGameObject, false);									
					SetSkillStars();

					if (PlayerOnHeal != null) {
						PlayerOnHeal(PlayerAtTeamIndex, true);
					}
				}
				m_3DPlayerView.RefreshView(PlayerAtTeamIndex.CurrentFitnessState);	
                // The heal effect sits on the ground plane under the model's plinth, with y forced
                // to 0.
                MonoSingleton<AOEManager>.Instance.PlayAOEEffect(AOEManager.EffectType.Health, new Vector3(m_3DPlayerView.PlinthTransform.position.x, 0f, m_3DPlayerView.PlinthTransform.position.z), 0f);      
                MasterAudio.PlaySoundAndForget("HealFE");
				if (MonoSingleton<NotificationManager>.IsInitialized) {
					MonoSingleton<NotificationManager>.Instance.ClearAllNotifications();
				}
			} else {
				GenericPopUpView.Show("Insufficient funds", true, null);
			}
		}
	}
	
	void HandlePlayerDragStart(GameObject g)
	{
		if (IsInteractive && PlayerOnDragStart != null)
		{
			PlayerOnDragStart(PlayerAtTeamIndex);		
		}		
	}
	
	void HandlePlayerDrop(GameObject g, GameObject t)
	{
		if (IsInteractive && PlayerOnDrop != null)
		{
			PlayerOnDrop(PlayerAtTeamIndex);
		}
	}
	
	/// <summary>
	/// Over, out and end fire even when the view is not interactive.
	/// </summary>
	void HandlePlayerDragOver(GameObject g)
	{
		if (PlayerOnDragOver != null)
		{
			PlayerOnDragOver(PlayerAtTeamIndex);			
		}
	}
	
	void HandlePlayerDragOut(GameObject g)
	{
		if (PlayerOnDragOut != null)
		{
			PlayerOnDragOut(PlayerAtTeamIndex);			
		}
	}
	
	void HandlePlayerDragEnd(GameObject g)
	{
		if (PlayerOnDragEnd != null)
		{
			PlayerOnDragEnd(PlayerAtTeamIndex);			
		}
	}
	
	void SetPositionLabel(Player.PlayerPosition position)
	{
		// Shows the first character of the position's enum name, upper-cased.
		m_positionLabel.text = position.ToString().Substring(0,1).ToUpper();
	}
	
    /// <summary>
    /// Each star covers 20 points of the modified skill. Stars are white when modifiers leave the
    /// skill unchanged and red otherwise.
    /// </summary>
    void SetSkillStars()
    {
		if (m_starContainer != null)
		{
			if (!m_starContainer.activeInHierarchy)
			{
	            NGUITools.SetActiveSelf(m_starContainer, true);		
			}
			
			// Players in the active team's match-day list are rated by the active team; all others
			// are rated by the passive team.
			Team playerTeam = TeamManager.ActiveTeam.MatchDayPlayers.Contains(PlayerAtTeamIndex) ? TeamManager.ActiveTeam : TeamManager.PassiveTeam;
            float battleBonusSkill = playerTeam.GetPlayerSkillWithModifiers(PlayerAtTeamIndex);
            for (int i = 0; i < m_starSprites.Length; i++)
			{
				m_starSprites[i].color = (PlayerAtTeamIndex.Skill == battleBonusSkill) ? Color.white : Color.red;
                // A modified skill of 47 gives per-star points of 20, 20, 7 and then 0 for the
                // rest, so the fills are 1, 1, 0.35 and 0.
                int playerSkillInStars = (int)battleBonusSkill - (i * 20);
                if (playerSkillInStars > 20)
                {
                    playerSkillInStars = 20;
                }
                else if (playerSkillInStars <= 0)
                {
                    playerSkillInStars = 0;
                }
				float starFill = playerSkillInStars / 20f;
				m_starSprites[i].fillAmount = starFill;      
			}      
		}
    }

	/// <summary>
	/// Does nothing when no 3D model is attached.
	/// </summary>
	public void RefreshFitness(Player.FitnessState state)
	{		
		if (m_3DPlayerView)
		{
			m_3DPlayerView.RefreshView(state);			
		}
	}

	void HandleMainMenuScreenChanged (MainMenuManager.MainMenuScreens previousScreen, MainMenuManager.MainMenuScreens screenSelected)
	{
		if (m_playerButton)
		{
			m_playerButton.enabled = screenSelected == MainMenuManager.MainMenuScreens.Team;
		}
		
		if (m_timerText)
		{
      		m_timerText.enabled = screenSelected == MainMenuManager.MainMenuScreens.Team;		
		}
        
        // Entering the Team screen with an unfit player restarts the carousel on its time phase,
        // cancelling any earlier repeat so only one runs.
        if (screenSelected == MainMenuManager.MainMenuScreens.Team &&
            m_PlayerAtTeamIndex.CurrentFitnessState != Player.FitnessState.InForm)
        {
			m_isFitnessTimeShowing = true;
			CancelInvoke("CarouselTimerAndCost");
			InvokeRepeating("CarouselTimerAndCost", 5f, 5f);
		}
	}
	
	/// <summary>
	/// Alternates between time and cost. The cost is 10 coins per remaining level, so 3 levels
	/// shows "30 coins", and the time returns on the first timer tick after flipping back.
	/// </summary>
	void CarouselTimerAndCost() {
		m_isFitnessTimeShowing = !m_isFitnessTimeShowing;
		if (!m_isFitnessTimeShowing) {
			m_timerText.text = PlayerAtTeamIndex.NumLevelsTillFullyFit*10+" coins";
		}
	}
	
	/// <summary>
	/// Rewrites the name label from the current player without re-running Init.
	/// </summary>
	public void UpdatePlayerNameLabel() {
		m_playerName.text = m_PlayerAtTeamIndex.Name;
	}
}
