using UnityEngine;
using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

/// <summary>
/// Switches between menu screens. Exactly one main menu button stays highlighted, and the heal-all
/// button shows only on the Team screen while a match-day player is not fully fit.
/// </summary>
public class MainMenuManager : MonoSingleton<MainMenuManager> {
	#region Serialized Private Instance Fields
	[SerializeField]
	private ScreenView[] m_screens;
	[SerializeField]
	private MainMenuButtonView[] m_mainMenuButtons;
	[SerializeField]
	private UILabel m_loadingTime;
	[SerializeField]
	private GameObject m_debugButtonGO;
	[SerializeField]
	private GameObject[] m_sideMenuElements;
	[SerializeField]
	private Camera m_3DPlayerCam;
	[SerializeField]
	private TeamView m_fitnessView;
	[SerializeField]
	private ChallengeView m_challengeView;	
	[SerializeField]
	private ReputationView m_activeTeamReputationView;
	[SerializeField]
	private UICamera m_UICamera;
	[SerializeField]
	private UIButton m_healAllPlayersButton;
	#endregion

	#region Private Instance Fields
	private MainMenuScreens m_currentScreen = MainMenuScreens.Team;
	#endregion

	#region Public Instance Properties
	/// <summary>
	/// Gets or sets the main menu screen changed event delegate.
	/// </summary>
	/// <value>The main menu screen changed.</value>
	public Action<MainMenuScreens, MainMenuScreens> MainMenuScreenChanged { get; set; }

	/// <summary>
	/// Gets the active team reputation view.
	/// </summary>
	/// <value>The active team reputation view.</value>
	public ReputationView ActiveTeamReputationView {
		get {
			return m_activeTeamReputationView;
		}
	}

	/// <summary>
	/// Gets the fitness view.
	/// </summary>
	/// <value>The fitness view.</value>
	public TeamView FitnessView {
		get {
			return m_fitnessView;
		}
	}

	/// <summary>
	/// Gets or sets the current screen.
	/// </summary>
	/// <value>The current screen.</value>
	public MainMenuScreens CurrentScreen {
		get {
			return m_currentScreen;
		}
		set {
			// A request for the screen already shown is ignored, as is any request while the
			// fitness view is swapping. Neither fires the event nor toggles anything.
			if (value != m_currentScreen && !m_fitnessView.IsSwapping) {
				MainMenuScreens previousScreen = m_currentScreen;
				m_currentScreen = value;

				// Invoke the main menu screen changed event handler.
				if (MainMenuScreenChanged != null) {
					// Handlers get the old screen first and the new one second, and they run
					// before the screens are toggled.
					MainMenuScreenChanged.Invoke(previousScreen, value);
				}

				ToggleScreen(value);
				DisableMainMenuButtons();
				// GetMainMenuButtonView returns null when no button maps to the screen, so every
				// screen set here needs a matching button.
				GetMainMenuButtonView(value).ToggleButton(true);

				// Recomputed on every screen change because healing can only be offered from the
				// Team screen.
				NGUITools.SetActiveSelf(m_healAllPlayersButton.gameObject, value == MainMenuScreens.Team && !TeamManager.ActiveTeam.AreAllMatchDayPlayersFullyFit);
			}
		}
	}

	public DateTime LatestFetchedTime { get; set; }

	#endregion

	#region Enums
	public enum MainMenuScreens {
		Team,
		Squad,
		League,
		TransferMarket,
		Shop,
		Challenge,
		KitSetup,
		HubView,
		Options,
	}
	#endregion

	#region Instance Methods
	
	#region Unity Callbacks
	private void Awake() {
		Instance = this;
	}

	/// <summary>
	/// Called when the mainmenu scene is fully initialized
	/// </summary>
	private void Start() 
	{
		GameData.CheckInstance();
		GameData.SetToNativeRes();

		if (ParseManager.IsInitialized) {

			ParseManager.Instance.CurrentServerTimeRefreshed += HandleCurrentServerTimeRefreshed;
			// The callback ignores isTimeReceived, so the background is unmasked and the music
			// starts even when no server time arrives.
			StartCoroutine (ParseManager.Instance.GetCurrentUTCServerTime(delegate(bool isTimeReceived, DateTime time) {
				BackgroundMask.UnmaskBackground(1f);
				MasterAudio.PlaySoundAndForget("MainMenuBGMusic");
			}));

			NGUITools.SetActiveSelf(m_debugButtonGO, ParseManager.Instance.IsUsingDebugDB);
		}

		m_loadingTime.text = "Loading Time: " + Time.realtimeSinceStartup.ToString("0.00");

		// m_currentScreen starts as Team, so only fitness decides visibility at startup.
		NGUITools.SetActiveSelf(m_healAllPlayersButton.gameObject, !TeamManager.ActiveTeam.AreAllMatchDayPlayersFullyFit);
		EventDelegate.Add(m_healAllPlayersButton.onClick, HandleHealAllPlayersButtonClicked);
	}

	private void OnDestroy() {
		if (ParseManager.IsInitialized) {
			ParseManager.Instance.CurrentServerTimeRefreshed -= HandleCurrentServerTimeRefreshed;
		}
		EventDelegate.Remove(m_healAllPlayersButton.onClick, HandleHealAllPlayersButtonClicked);
	}

	private void HandleCurrentServerTimeRefreshed(bool didReceiveTime, DateTime currentServerTime) {
		LatestFetchedTime = currentServerTime;
	}
	#endregion Unity Callbacks

	/// <summary>
	/// Disables all the main menu buttons.
	/// </summary>
	public void DisableMainMenuButtons() {
		foreach (MainMenuButtonView button in m_mainMenuButtons) {
			button.ToggleButton(false);
		}
	}
	/// <summary>
	/// Gets the main menu button view.
	/// </summary>
	/// <returns>The main menu button view.</returns>
	/// <param name="screen">Screen.</param>
	public MainMenuButtonView GetMainMenuButtonView(MainMenuScreens screen) {

		foreach (MainMenuButtonView button in m_mainMenuButtons) {
			if (button.ScreenToShow == screen) {
				return button;
			}
		}
		// Null when no button has this ScreenToShow.
		return null;
	}
	
	public ScreenView GetScreenView(MainMenuScreens screen) {

		foreach (var view in m_screens) {		
			if (view.ScreenID == screen) {
				return view;
			}
		}
		// Null when no view has this ScreenID.
		return null;
	}
	
	/// <summary>
	/// Toggles the screen.
	/// </summary>
	/// <param name="screenToToggleOn">Screen to toggle on.</param>
	public void ToggleScreen(MainMenuScreens screenToToggleOn) {
		// Hides every screen first so only the requested one remains visible. A screen with no
		// view makes the next line throw.
		foreach (var view in m_screens) {
			view.ToggleContents(false);
		}
		GetScreenView(screenToToggleOn).ToggleContents(true);
	}
	
	/// <summary>
	/// Switchs to challenge screen.
	/// </summary>
	/// <returns>The to challenge screen.</returns>
	/// <param name="isLadderMatch">If set to <c>true</c> is ladder match.</param>
	/// <param name="fixture">Fixture.</param>
	public void SwitchToChallengeScreen(bool isLadderMatch, Fixture fixture = null) {
		// Writes the backing field directly, so MainMenuScreenChanged does not fire, button
		// highlights stay unchanged and the IsSwapping check is skipped.
		m_currentScreen = MainMenuScreens.Challenge;
		ToggleScreen(MainMenuScreens.Challenge);
		m_challengeView.Init(isLadderMatch, fixture);
		m_3DPlayerCam.transform.parent.transform.localPosition = new Vector3(7.22f, 4.73f, -6.68f);
		m_3DPlayerCam.fieldOfView = 25.8f;
		ToggleSideMenuElements(false);
	}

	/// <summary>
	/// Toggles the side menu elements.
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	public void ToggleSideMenuElements(bool isActive) {
		foreach (var go in m_sideMenuElements) {
			NGUITools.SetActiveSelf(go, isActive);
		}
	}

	/// <summary>
	/// Toggles the input.
	/// </summary>
	/// <param name="isEnabled">If set to <c>true</c> is enabled.</param>
	public void ToggleInput(bool isEnabled) {
		// With the UICamera disabled, NGUI receives no touches or clicks.
		m_UICamera.enabled = isEnabled;
	}
	#endregion Methods

	private void HandleHealAllPlayersButtonClicked() {
		StartCoroutine(UnityAdsManager.ShowAd(delegate(UnityEngine.Advertisements.ShowResult showResult) {
			// Only a fully watched ad heals. Skipped or failed ads are still tracked, with
			// adFinished false.
			if (showResult == UnityEngine.Advertisements.ShowResult.Finished) {
				NGUITools.SetActiveSelf(m_healAllPlayersButton.gameObject, false);
				m_fitnessView.HealAll();
			}

			AnalyticsManager.TrackEvent("unityAds", new Dictionary<string, object> {
				{ "adFinished", showResult == UnityEngine.Advertisements.ShowResult.Finished }
			});
		}));
	}
}
