/*
 * Drives the MainMenu scene of a freshly created team through the console, and checks the team
 * screen, screen switching, healing, swaps, the ad heal, tutorials and several components the menu
 * uses. StartWithNewTeam creates the team, optionally overwrites its coins on the server, then
 * starts and waits one second. The helpers read TeamManager.ActiveTeam's match-day players
 * directly, so they reflect each action at once. Some tests set private fields through
 * SceneBuilder or reflection, or raise events by hand, to reach cases the console alone cannot.
 */
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class MainMenuTests : GameTest {
	/// <summary>
	/// The colour of the button for the screen being shown; the other buttons must differ from it.
	/// </summary>
	static readonly Color Selected = new Color(125f / 255f, 117f / 255f, 21f / 255f);

	/// <summary>
	/// Creates the account on the server as sign-up does, then starts the program, which logs in
	/// and opens MainMenu with the new team.
	/// </summary>
	void StartWithNewTeam(int coins = -1) {
		// With the default of -1 the team keeps the 1000 coins it was created with. A value of
		// zero or more overwrites the coins on the server before the program starts.
		string teamID = CreateTeam();
		if (coins >= 0) {
			ParseServerStore.Put("Team", new Dictionary<string, object> { { "objectId", teamID }, { "coins", coins } });
		}
		Start();
		Game.Do("wait 1");
	}

	/// <summary>
	/// A live view of the active team, so reading it after a tap shows the new state.
	/// </summary>
	static List<Player> Eleven {
		get { return TeamManager.ActiveTeam.MatchDayPlayers; }
	}

	int FirstUnfit() {
		// Returns -1 when all eleven are in form; the tests that use it rely on the seeded squad
		// having a tired player.
		return Eleven.FindIndex(p => p.CurrentFitnessState != Player.FitnessState.InForm);
	}

	Color ButtonColor(string name) {
		return Game.Find(name).GetComponent<UISprite>().color;
	}

	[Fact]
	public void TeamScreenShowsTheElevenTheirFitnessAndTheTeamsNumbers() {
		StartWithNewTeam();
		string screen = Screen();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		for (int i = 0; i < 11; i++) {
			Assert.Contains("PlayerView" + i + "/Name: " + Eleven[i].Name, screen);
		}
		Assert.Contains("PlayerView" + FirstUnfit() + "/Timer: ", screen);
		Assert.Contains("Coins/Amount: 1000", screen);
		Assert.Contains("Diamonds/Amount: 50", screen);
		Assert.Contains("Reputation/Label: Reputation : " + TeamManager.ActiveTeam.Reputation, screen);
		Assert.Contains("NewsText: " + ConfigData.GetConfigData<string>("newsTickertape", null), screen);
		Assert.Contains("button  UIRoot/HealAllButton", screen);
		// Team is the screen shown after login, so its button carries the highlight.
		Assert.Equal(Selected, ButtonColor("TeamButton"));
	}

	[Fact]
	public void SwitchingScreensHighlightsOneButtonAndFiresTheChange() {
		StartWithNewTeam();
		List<string> changes = new List<string>();
		MainMenuManager.Instance.MainMenuScreenChanged += (from, to) => changes.Add(from + ">" + to);

		Game.Do("tap HubButton");
		Assert.Equal(MainMenuManager.MainMenuScreens.HubView, MainMenuManager.Instance.CurrentScreen);
		Assert.Contains("HubExitButton", Screen());
		Assert.DoesNotContain("PlayerButton", Screen());
		Assert.DoesNotContain("HealAllButton", Screen());
		Assert.DoesNotContain("SideMenu", Screen());
		Assert.Equal(Selected, MainMenuManager.Instance.GetMainMenuButtonView(MainMenuManager.MainMenuScreens.HubView).GetComponent<UISprite>().color);
		Assert.NotEqual(Selected, MainMenuManager.Instance.GetMainMenuButtonView(MainMenuManager.MainMenuScreens.Team).GetComponent<UISprite>().color);

		Game.Do("tap HubExitButton");
		// Tapping Hub and then exiting fires exactly two changes, each from the old screen to the
		// new one.
		Assert.Equal(new[] { "Team>HubView", "HubView>Team" }, changes);
		Assert.Contains("PlayerButton10", Screen());
		Assert.Contains("HealAllButton", Screen());
		Assert.Equal(Selected, ButtonColor("TeamButton"));
		Assert.NotEqual(Selected, ButtonColor("HubButton"));
	}

	[Fact]
	public void TheShownScreenOrOneAskedForDuringASwapChangesNothing() {
		StartWithNewTeam();
		List<string> changes = new List<string>();
		MainMenuManager.Instance.MainMenuScreenChanged += (from, to) => changes.Add(from + ">" + to);

		Game.Do("tap TeamButton");
		// A swap in progress; a tap on another screen's button during it must be ignored.
		Game.Do("drag PlayerButton1 PlayerButton9");
		Assert.True(MainMenuManager.Instance.FitnessView.IsSwapping);
		Game.Do("tap HubButton");
		// Tapping TeamButton while Team is shown fired no change either.
		Assert.Empty(changes);
		Assert.Equal(MainMenuManager.MainMenuScreens.Team, MainMenuManager.Instance.CurrentScreen);
		Assert.Equal(Selected, ButtonColor("TeamButton"));
	}

	[Fact]
	public void FormationScrollRepositionsTheLineUp() {
		StartWithNewTeam();
		// One step up from the starting formation gives 4-3-3. The line sizes in the UI and in the
		// 3D models must both follow it.
		Game.Do("tap ScrollUp");
		Assert.Contains("Formation: 4-3-3", Screen());
		Assert.Equal("4-3-3", TeamManager.ActiveTeam.CurrentFormation);
		Assert.Equal(3, Game.Find("UIRoot/TeamView/Forwards").transform.childCount);
		Assert.Equal(3, Game.Find("3D/ActiveTeamModels/Forwards").transform.childCount);

		// Two steps down from 4-3-3 land on 3-5-2.
		Game.Do("tap ScrollDown");
		Game.Do("tap ScrollDown");
		Assert.Contains("Formation: 3-5-2", Screen());
		Assert.Equal(3, Game.Find("UIRoot/TeamView/Defenders").transform.childCount);
		Assert.Equal(5, Game.Find("3D/ActiveTeamModels/Midfielders").transform.childCount);
	}

	[Fact]
	public void TappingATiredPlayerHealsHimForTenCoinsALevel() {
		StartWithNewTeam();
		int index = FirstUnfit();
		int levels = Eleven[index].NumLevelsTillFullyFit;
		Game.Do("tap PlayerButton" + index);
		Assert.Equal(Player.FitnessState.InForm, Eleven[index].CurrentFitnessState);
		// Each level healed costs ten coins; with 3 levels the team keeps 1000 - 30 = 970.
		Assert.Equal(1000 - 10 * levels, TeamManager.ActiveTeam.Coins);
		Assert.Contains("Coins/Amount: " + (1000 - 10 * levels), Screen());
		Assert.DoesNotContain("PlayerView" + index + "/Timer", Screen());
	}

	[Fact]
	public void HealingBuysALevelPerTwentyCoinsHeldAndNeedsTwenty() {
		StartWithNewTeam(50);
		// Only players with levels to gain are picked, so each tap below can buy at least one
		// level.
		List<int> unfit = Enumerable.Range(0, 11).Where(i => Eleven[i].NumLevelsTillFullyFit > 0).ToList();
		int first = unfit[0], second = unfit[1];
		Player.FitnessState firstBefore = Eleven[first].CurrentFitnessState;
		Player.FitnessState secondBefore = Eleven[second].CurrentFitnessState;

		// 50 coins buy two levels at ten each.
		Game.Do("tap PlayerButton" + first);
		// 50 coins buy two levels (one per twenty held) at ten each, leaving 30.
		Assert.Equal(firstBefore + 2, Eleven[first].CurrentFitnessState);
		Assert.Equal(30, TeamManager.ActiveTeam.Coins);

		// 30 coins buy one.
		Game.Do("tap PlayerButton" + second);
		// 30 coins buy one level, leaving 20. The next tap still buys one and leaves 10.
		Assert.Equal(secondBefore + 1, Eleven[second].CurrentFitnessState);
		Assert.Equal(20, TeamManager.ActiveTeam.Coins);
		Game.Do("tap PlayerButton" + second);
		Assert.Equal(10, TeamManager.ActiveTeam.Coins);

		// Under 20 nothing changes.
		Game.Do("tap PlayerButton" + second);
		Assert.Equal(secondBefore + 2, Eleven[second].CurrentFitnessState);
		Assert.Equal(10, TeamManager.ActiveTeam.Coins);
		Assert.Contains("Message: Insufficient funds", Screen());
	}

	[Fact]
	public void DraggingOneCardOntoAnotherSwapsTheirPlaces() {
		StartWithNewTeam();
		string first = Eleven[1].Name, second = Eleven[9].Name;
		Game.Do("drag PlayerButton1 PlayerButton9");
		// Waits for the swap animation to finish before reading the new order.
		Game.Do("wait 4");
		Assert.Equal(second, Eleven[1].Name);
		Assert.Equal(first, Eleven[9].Name);
		Assert.Contains("PlayerView1/Name: " + second, Screen());
		Assert.Contains("PlayerView9/Name: " + first, Screen());
		Assert.False(MainMenuManager.Instance.FitnessView.IsSwapping);
	}

	[Fact]
	public void AFinishedAdHealsTheWholeTeam() {
		StartWithNewTeam();
		Game.Do("tap HealAllButton");
		// The ad heal costs nothing, so coins stay at 1000, and every countdown disappears.
		Assert.True(TeamManager.ActiveTeam.AreAllMatchDayPlayersFullyFit);
		Assert.Equal(1000, TeamManager.ActiveTeam.Coins);
		Assert.DoesNotContain("HealAllButton", Screen());
		Assert.DoesNotContain("/Timer", Screen());
		Assert.Contains("unityAds {\"adFinished\":true}", Output.ToString());
	}

	[Fact]
	public void ASkippedAdHealsNobody() {
		StartWithNewTeam();
		// A skipped ad must leave everyone as they were and keep the button.
		Advertisement.StandInResult = ShowResult.Skipped;
		Game.Do("tap HealAllButton");
		Assert.False(TeamManager.ActiveTeam.AreAllMatchDayPlayersFullyFit);
		Assert.Contains("HealAllButton", Screen());
	}

	[Fact]
	public void TutorialsAdvanceEndAndAreStoredAsDone() {
		StartWithNewTeam();
		Assert.Contains("Title: WELCOME, MANAGER", Screen());
		// The intro advances on Continue, on a real swap, then on Continue twice.
		Game.Do("tap ContinueButton");
		Assert.Contains("Title: SWAP PLAYERS", Screen());
		Game.Do("drag PlayerButton5 PlayerButton9");
		Game.Do("wait 4");
		Assert.Contains("Title: FITNESS", Screen());
		Game.Do("tap ContinueButton");
		Assert.Contains("Title: READY TO PLAY", Screen());
		Game.Do("tap ContinueButton");
		Assert.DoesNotContain("TutorialUIView", Screen());

		// Next start: the intro is done, so the heal tutorial points at a tired player.
		Restart();
		Assert.DoesNotContain("WELCOME", Screen());
		Assert.Contains("Title: HEAL A PLAYER", Screen());
		// The tapped player is taken from index 6 on, matching the player the tutorial expects to
		// be tapped.
		Player tired = Eleven.First(p => p.TeamIndex > 5 && p.CurrentFitnessState != Player.FitnessState.InForm);
		Game.Do("tap PlayerButton" + tired.TeamIndex);
		Assert.DoesNotContain("TutorialUIView", Screen());
		Assert.Equal(1, PlayerPrefs.GetInt("heal"));
	}

	[Fact]
	public void SquadTutorialAdvancesOnTheRaisedToggleAndIsStoredAsDone() {
		StartWithNewTeam();
		Game.Do("tap QuitButton");
		Game.Do("tap HubButton");
		Game.Do("tap SquadButton");
		Assert.Contains("Title: CHANGE YOUR SQUAD", Screen());
		// Another row's toggle does not move it on; the one raised above the panel does.
		Game.Do("slide UIRoot/Hub/HubTabs/SquadView/ScrollView/Grid/SquadEntryView(Clone)/m_inTeamToggle 0");
		Assert.Contains("Title: CHANGE YOUR SQUAD", Screen());
		Game.Do("slide TutorialManager/TutorialUIView/m_inTeamToggle 0");
		Assert.Contains("Title: UPDATE THE SQUAD", Screen());
		Assert.DoesNotContain("TutorialManager/TutorialUIView/m_inTeamToggle", Screen());
		Game.Do("tap ContinueButton");
		Assert.DoesNotContain("TutorialUIView", Screen());
		Assert.Equal(1, PlayerPrefs.GetInt("squad_change"));

		// After the tutorial ends, a second visit to Squad must not show it again.
		Game.Do("tap HubExitButton");
		Game.Do("tap HubButton");
		Game.Do("tap SquadButton");
		Assert.DoesNotContain("CHANGE YOUR SQUAD", Screen());
	}

	[Fact]
	public void LeagueAndShopTutorialsShowOnTheFirstVisitOnly() {
		StartWithNewTeam();
		Game.Do("tap QuitButton");
		Game.Do("tap HubButton");
		Game.Do("tap LeagueButton");
		Assert.Contains("Title: THE LEAGUE", Screen());
		Game.Do("tap ContinueButton");
		Game.Do("tap HubExitButton");
		Game.Do("tap ShopButton");
		Assert.Contains("Title: THE SHOP", Screen());
		Game.Do("tap ContinueButton");

		// Both tutorials were finished once, so neither shows on a later visit.
		Game.Do("tap TeamButton");
		Game.Do("tap ShopButton");
		Assert.DoesNotContain("THE SHOP", Screen());
		Game.Do("tap HubButton");
		Game.Do("tap LeagueButton");
		Assert.DoesNotContain("THE LEAGUE", Screen());
	}

	[Fact]
	public void QuittingATutorialDoesNotStoreItAsDone() {
		StartWithNewTeam();
		// Quitting ends the tutorial without storing it, so it starts again after a restart.
		Game.Do("tap QuitButton");
		Assert.DoesNotContain("TutorialUIView", Screen());
		Restart();
		Assert.Contains("Title: WELCOME, MANAGER", Screen());
	}

	[Fact]
	public void StatesWithABlankKeyAreStoredUnderTheirOwnNames() {
		StartWithNewTeam();
		TutorialManager manager = MonoSingleton<TutorialManager>.Instance;
		TutorialState[] states = manager.GetComponentsInChildren<TutorialState>(true);
		foreach (TutorialState state in states) {
			// With every key blank, the flag data must still hold one entry per state rather than
			// merging them.
			SceneBuilder.Set(state, "m_key", "");
		}
		Assert.Equal(states.Length, manager.GetPerfsFlagData().Count);
	}

	[Fact]
	public void AHealTutorialThatEndedIsNotFiredByALaterHeal() {
		StartWithNewTeam();
		// Marks the intro as done so that the restart opens the heal tutorial, which is then quit.
		PlayerPrefs.SetInt("intro", 1);
		Restart();
		Assert.Contains("Title: HEAL A PLAYER", Screen());
		Game.Do("tap QuitButton");
		int fired = 0;
		// Counts firings of the heal trigger after its tutorial has ended; a heal must not fire
		// it.
		EventDelegate.Add(MonoSingleton<TutorialManager>.Instance.GetComponentInChildren<TutorialTriggerMainMenuHealPlayer>(true).OnTriggered, () => fired++);
		Game.Do("tap PlayerButton" + Eleven.First(p => p.TeamIndex > 5 && p.CurrentFitnessState != Player.FitnessState.InForm).TeamIndex);
		Assert.Equal(0, fired);
	}

	[Fact]
	public void SquadTutorialSkippedAtOnceLeavesTheTogglesAsTheyWere() {
		StartWithNewTeam();
		Game.Do("tap QuitButton");
		Game.Do("tap HubButton");
		// Opened without the console's second of frames, so the skip comes before the toggle is raised.
		Game.Find("SquadButton").SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		Game.Do("tap QuitButton");
		// Every row's toggle must be left at one shared depth, with none left raised.
		Assert.Single(Game.Find("SquadView").GetComponentsInChildren<SquadEntryView>().Select(row => row.InTeamToggle.GetComponent<UISprite>().depth).Distinct());
	}

	[Fact]
	public void TheCursorsClearModeHidesTheTouchPointAfterASwipe() {
		StartWithNewTeam();
		Game.Do("tap ContinueButton");
		Assert.Contains("Title: SWAP PLAYERS", Screen());
		Game.Do("wait 2");
		TutorialCursor cursor = MonoSingleton<TutorialManager>.Instance.tutorial_ui.touch_cursor;
		// Called after the cursor's swipe has had two seconds to run.
		cursor.SetClearMode();
		Assert.Equal(0f, cursor.m_tweenTouchAlpha.value);
	}

	[Fact]
	public void IdlePlayersGoOnToTheirFitnessAnimations() {
		StartWithNewTeam();
		string[] fitnessClips = { "tiredZZZ_idle", "stretches", "squats", "warmup_jump" };
		Animation[] models = Game.Find("ActiveTeamModels").GetComponentsInChildren<MainMenu3DPlayerView>().Select(v => v.GetComponent<Animation>()).ToArray();
		bool played = false;
		// Polls every half second for up to 110 seconds until any model plays one of the fitness
		// clips.
		for (int i = 0; i < 220 && !played; i++) {
			Game.Do("wait 0.5");
			played = models.Any(m => fitnessClips.Any(clip => m[clip].enabled));
		}
		Assert.True(played);
	}

	[Fact]
	public void AHealEffectWithoutAnAnimationIsRemovedOnceShown() {
		StartWithNewTeam();
		GameObject[] effects = (GameObject[])SceneBuilder.Get(AOEManager.Instance, "m_aoes");
		// Removing the health effect's Animation checks that the effect is still cleared once
		// shown.
		Object.DestroyImmediate(effects[(int)AOEManager.EffectType.Health].GetComponent<Animation>());
		Game.Do("tap PlayerButton" + FirstUnfit());
		Game.Do("wait 1");
		Assert.Equal(0, Game.Find("AOEContainer").transform.childCount);
	}

	[Fact]
	public void AModelRunsToTheLatestTargetAndReachesForTheAskedDirection() {
		StartWithNewTeam();
		MainMenu3DPlayerView model = Game.Find("ActiveTeamModels").GetComponentInChildren<MainMenu3DPlayerView>();
		Assert.NotEqual(model.GetHandPosition(Vector3.left), model.GetHandPosition(Vector3.right));

		Vector3 start = model.CachedTransform.position;
		model.RunToPosition(start + new Vector3(4f, 0f, 0f), 1f);
		Game.Do("wait 0.5");
		// The second target replaces the first halfway through the first run. After 3 seconds the
		// model must stand exactly on the latest target.
		model.RunToPosition(start + new Vector3(0f, 0f, 4f), 2f);
		Game.Do("wait 3");
		Assert.Equal(start + new Vector3(0f, 0f, 4f), model.CachedTransform.position);
	}

	[Fact]
	public void AProgressBarPastItsEndStaysFullInTheLastColour() {
		Start();
		GameObject go = new GameObject("Bar");
		ProgressBar bar = go.AddComponent<ProgressBar>();
		// Built by hand: the private mesh filter, camera and material are set directly before
		// SetupProgressBar.
		Material material = new Material(Shader.Find("Kit"));
		SceneBuilder.Set(bar, "m_mesh_filter", go.AddComponent<MeshFilter>());
		SceneBuilder.Set(bar, "m_camera", new GameObject("BarCamera").AddComponent<Camera>());
		SceneBuilder.Set(bar, "m_material", material);
		bar.m_colour_progression = new[] { Color.red, Color.green };
		bar.SetupProgressBar();
		bar.SetProgress(1f);
		Vector3[] full = go.GetComponent<MeshFilter>().mesh.vertices;
		// Progress beyond 1 is held at full: the last colour and the same vertices as at exactly
		// 1.
		bar.SetProgress(1.5f);
		Assert.Equal(Color.green, material.GetColor("_Color"));
		Assert.Equal(full, go.GetComponent<MeshFilter>().mesh.vertices);
	}

	[Fact]
	public void LosingFocusSchedulesTheTeamHealedNotificationAtTheLatestFitTime() {
		StartWithNewTeam();
		// Pausing stands for losing focus, which schedules the notifications.
		Engine.Pause(true);
		AndroidNotificationBuilder healed = AndroidNotificationManager.ScheduledNotifications.Single(n => n.Title == "Team healed");
		double latest = (Eleven.Max(p => p.TimeWhenFullyFit) - ParseServerStore.Now).TotalSeconds;
		// The notification is scheduled within five seconds of the moment the slowest of the
		// eleven is fully fit.
		Assert.InRange(healed.Time, latest - 5, latest + 5);
		Assert.True(latest > 30 * 60);
	}

	[Fact]
	public void AChangeToTeamRestartsAnUnfitCardsCostCarouselAndAddsNone() {
		StartWithNewTeam();
		int unfit = FirstUnfit();
		// The cost reads ten coins a level, so a player three levels short shows "30 coins".
		string cost = "PlayerView" + unfit + "/Timer: " + Eleven[unfit].NumLevelsTillFullyFit * 10 + " coins";
		// No screen of this scene keeps the cards shown while away from Team, so the change is
		// raised as such a screen would.
		for (int i = 0; i < 2; i++) {
			// The change is raised twice, and the checks below must still see a single cycle.
			MainMenuManager.Instance.MainMenuScreenChanged(MainMenuManager.MainMenuScreens.HubView, MainMenuManager.MainMenuScreens.Team);
			Game.Do("wait 2");
		}

		// The cost replaces the countdown five seconds in every ten; it shows at once, the
		// countdown at the timer's next tick.
		List<bool> shown = Enumerable.Range(0, 22).Select(k => { Game.Do("wait 1"); return Screen().Contains(cost); }).ToList();
		// The seconds at which the cost appears after being absent. With one carousel running,
		// these are ten apart, for example 3 and 13.
		List<int> costShows = Enumerable.Range(1, 21).Where(k => shown[k] && !shown[k - 1]).ToList();
		Assert.True(costShows.Count >= 2);
		Assert.All(costShows.Zip(costShows.Skip(1)), pair => Assert.Equal(10, pair.Second - pair.First));
	}

	[Fact]
	public void ACardDroppedOffThePlayersGoesBackAndCatchesTouchesAgain() {
		Prepare();
		GameObject card = new GameObject("DraggedCard"), spot = new GameObject("DropSpot");
		spot.transform.position = new Vector3(100f, 50f, 0f);
		BoxCollider box = card.AddComponent<BoxCollider>();
		PlayerDropDrag drag = card.AddComponent<PlayerDropDrag>();
		// Sets the private collider, which no scene wires up here.
		typeof(PlayerDropDrag).GetField("m_collider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(drag, box);

		Game.Do("drag DraggedCard DropSpot");
		// Without the player_view tag the drop spot does not count, so the card returns to its
		// start and its collider is enabled again.
		Assert.Equal(Vector3.zero, card.transform.position);
		Assert.True(box.enabled);
		spot.tag = "player_view";
		Game.Do("drag DraggedCard DropSpot");
		// Once tagged, the card and the spot trade places: the card takes the spot's position and
		// the spot takes the card's old one.
		Assert.Equal(new Vector3(100f, 50f, 0f), card.transform.position);
		Assert.Equal(Vector3.zero, spot.transform.position);
		Assert.True(box.enabled);
	}
}
