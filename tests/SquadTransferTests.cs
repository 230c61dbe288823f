/*
 * Exercises the hub's squad list and transfer market for a team made by CreateTeam, comparing rows
 * on screen with the Player and Team rows in the Parse server store. Each test sets m_teamID
 * before it opens a list, since StoredSquad and the ownership checks filter on it. Open starts the
 * program and opens a hub tab, and Search opens the market, applies its taps and runs the search.
 * Rows reads a list's entries from the top down by their local y. BuyButton turns a result's place
 * within its page of 50 into the numbered button name that the scripted taps address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Parse;
using UnityEngine;
using Xunit;

public class SquadTransferTests : GameTest {
	/// <summary>
	/// Each test sets this from CreateTeam, and StoredSquad and the ownership checks compare
	/// against it.
	/// </summary>
	string m_teamID;

	/// <summary>
	/// Starts the program with the team made (and set up) before, then opens a hub list.
	/// </summary>
	void Open(string button) {
		Start();
		Game.Do("tap HubButton");
		Game.Do("tap " + button);
	}

	void Search(params string[] taps) {
		Open("TransferMarketButton");
		foreach (string tap in taps) {
			Game.Do(tap);
		}
		// The taps set the search filters before the search runs.
		Game.Do("tap SearchButton");
	}

	static Dictionary<string, object> Stored(string objectID) {
		return ParseServerStore.Objects("Player").Single(p => (string)p["objectId"] == objectID);
	}

	static string TeamOf(Dictionary<string, object> row) {
		return (string)((Dictionary<string, object>)row["team"])["objectId"];
	}

	List<Dictionary<string, object>> StoredSquad() {
		// The team's stored players in teamIndex order, so index 0 is the first of the eleven.
		return ParseServerStore.Objects("Player").Where(p => TeamOf(p) == m_teamID).OrderBy(p => (long)p["teamIndex"]).ToList();
	}

	/// <summary>
	/// A list's rows from the top down, as its grid laid them out.
	/// </summary>
	static List<T> Rows<T>(HubListView list) where T : Component {
		// Children are ordered by descending local y, since a higher row sits further up the list;
		// their sibling order is not used.
		return list.Grid.transform.Cast<Transform>().OrderByDescending(t => t.localPosition.y).Select(t => t.GetComponent<T>()).ToList();
	}

	static List<Player> MarketRows() {
		return Rows<TransferMarketPlayerEntryView>(UnityEngine.Object.FindObjectOfType<TransferMarketPlayersView>()).Select(r => r.Player).ToList();
	}

	// A page's rows are made in the order of the results.
	static string BuyButton(Player p) {
		// The result's index modulo the page size of 50, plus one because button names count from
		// 1. For example, the 53rd result, at index 52, is m_buyButton#3 on the second page.
		return "m_buyButton#" + (TransferMarketManager.Instance.QueriedPlayers.IndexOf(p) % 50 + 1);
	}

	[Fact]
	public void SquadListSortsByEachColumnAndSavesTheChosenEleven() {
		m_teamID = CreateTeam();
		Open("SquadButton");
		SquadView squad = UnityEngine.Object.FindObjectOfType<SquadView>();
		List<Player> roster = TeamManager.ActiveTeam.Players;
		// Every roster player is listed, whatever the starting order.
		Assert.Equal(roster.Select(p => p.Name).OrderBy(n => n), Rows<SquadEntryView>(squad).Select(r => r.Player.Name).OrderBy(n => n));

		var columns = new Dictionary<string, Func<Player, Player, bool>> {
			{ "NameColumn", (a, b) => a.Name.CompareTo(b.Name) <= 0 },
			{ "PosColumn", (a, b) => a.Position >= b.Position },
			{ "SkillColumn", (a, b) => a.Skill <= b.Skill },
			{ "AgeColumn", (a, b) => a.Age <= b.Age },
			{ "InTeamColumn", (a, b) => roster.IndexOf(a) < roster.IndexOf(b) }
		};
		foreach (var column in columns) {
			Game.Do("tap " + column.Key);
			List<Player> shown = Rows<SquadEntryView>(squad).Select(r => r.Player).ToList();
			// Zipping with Skip(1) pairs each row with the next one, so every neighbouring pair
			// must keep the order.
			Assert.All(shown.Zip(shown.Skip(1)), pair => Assert.True(column.Value(pair.First, pair.Second), column.Key));
		}

		// Out goes the second of the eleven, in comes the first on the bench.
		Game.Do("slide m_inTeamToggle#2 0");
		// With ten players chosen, the update is disabled and the count prompt shows.
		Assert.Contains("button  UIRoot/Hub/HubTabs/SquadView/UpdateSquadButton (disabled)", Screen());
		Assert.Contains("NumInTeam: Pick 11 players", Screen());
		// Choosing row 12 brings the count back to eleven, which clears the prompt.
		Game.Do("slide m_inTeamToggle#12 1");
		Assert.DoesNotContain("NumInTeam", Screen());
		Game.Do("tap UpdateSquadButton");

		// The last sort tapped is the in-team column, which lists rows in roster order, so toggle
		// 2 is roster[1] and toggle 12 is roster[11].
		List<string> chosen = roster.Take(11).Where((p, i) => i != 1).Append(roster[11]).Select(p => p.ObjectId).ToList();
		List<Dictionary<string, object>> stored = StoredSquad();
		// The eleven are compared as sets, since the store keeps them in its own order.
		Assert.Equal(chosen.OrderBy(id => id), stored.Take(11).Select(p => (string)p["objectId"]).OrderBy(id => id));
		Assert.Equal("Goalkeeper", stored[0]["position"]);
		// The dropped roster[1] leads the bench, at index 11.
		Assert.Equal(roster[1].ObjectId, stored[11]["objectId"]);
	}

	[Fact]
	public void PlayerInfoShowsStatsTakesOnlyValidNamesAndPutsABenchPlayerOnSaleAndOff() {
		m_teamID = CreateTeam();
		Open("SquadButton");
		Player bench = TeamManager.ActiveTeam.Players[11];
		Game.Do("tap m_infoButton#12");
		// The price is shown with thousands separators, so 12345 reads 12,345.
		foreach (string shown in new[] { "Position: " + bench.Position, "Age: " + bench.Age, "Stat2Title: Matches Played", "Stat2: 0", "Price: " + bench.Value.ToString("#,##0"), "BuySellButton/Label: SELL" }) {
			Assert.Contains("PlayerDetail/" + shown, Screen());
		}

		string name = bench.Name;
		// An invalid name leaves the player's name unchanged.
		Game.Do("type NameInput !!");
		Assert.Equal(name, bench.Name);
		Game.Do("type NameInput Al Fish");
		Assert.Contains("SquadEntryView(Clone)/m_name: Al Fish", Screen());

		// One step up is one percent of his value; selling saves him on sale at that price.
		Game.Do("press IncreasePriceButton 0");
		Assert.Contains("ValueToPriceDiff: Increase of 1%", Screen());
		Game.Do("tap BuySellButton");
		Dictionary<string, object> stored = Stored(bench.ObjectId);
		// The price adds the truncated one percent: a value of 1250 gives 1250 + 12 = 1262.
		Assert.Equal((long)(bench.Value + (int)(bench.Value * 0.01f)), stored["price"]);
		Assert.Equal("coins", stored["currency"]);
		Assert.Equal("Al Fish", stored["name"]);
		Assert.Contains("SquadEntryView(Clone)/m_availability: On Sale", Screen());

		Game.Do("tap m_infoButton#12");
		Assert.Contains("BuySellButton/Label: DELIST", Screen());
		Game.Do("tap BuySellButton");
		// Delisting stores the price as 0.
		Assert.Equal(0L, Stored(bench.ObjectId)["price"]);
		Assert.DoesNotContain("On Sale", Screen());
	}

	[Fact]
	public void MarketSearchListsMatchingPlayersOnSaleAndBuysOne() {
		m_teamID = CreateTeam();
		// The average skill of the first eleven stored players, used in the listing rule below.
		double average = StoredSquad().Take(11).Average(p => Convert.ToDouble(p["skill"]));
		// A bench player of the team's own on sale, matching the search: never listed.
		ParseServerStore.Put("Player", new Dictionary<string, object> {
			{ "objectId", StoredSquad()[12]["objectId"] }, { "price", 500 }, { "position", "Midfield" }, { "skill", 45.0 }, { "age", 25 }
		});
		// By the expected filter below, the second star band means skill 40 to 60 and the min age
		// slider at 0.25 means age 22 to 40.
		Search("tap MidfieldButton", "tap SkillStar2", "slide MinAge 0.25");

		// The expected players belong to other teams, are on sale and match the filters. A player
		// priced in coins must also have skill minus his distance from age 27 no higher than the
		// team's average, within a small tolerance; for example, skill 50 at age 30 scores 47.
		List<string> expected = ParseServerStore.Objects("Player").Where(p =>
			(string)p["position"] == "Midfield" && (long)p["age"] >= 22 && (long)p["age"] <= 40
			&& Convert.ToDouble(p["skill"]) >= 40 && Convert.ToDouble(p["skill"]) <= 60 && (long)p["price"] > 0 && TeamOf(p) != m_teamID
			&& ((string)p["currency"] == "diamonds" || Convert.ToDouble(p["skill"]) - Math.Abs(27 - (long)p["age"]) <= average + 1e-4))
			.Select(p => (string)p["objectId"]).OrderBy(id => id).ToList();
		Assert.NotEmpty(expected);
		Assert.Equal(expected, MarketRows().Select(p => p.ObjectId).OrderBy(id => id));

		// A diamond player priced at 50 or less is affordable with a new team's 50 diamonds.
		Player bought = MarketRows().First(p => p.Currency == "diamonds" && p.Price <= 50);
		Game.Do("tap " + BuyButton(bought));
		Assert.Contains("BuySellButton/Label: BUY", Screen());
		Game.Do("tap BuySellButton");

		Assert.Equal(m_teamID, TeamOf(Stored(bought.ObjectId)));
		// The stored diamonds fall by the price paid.
		Assert.Equal(50L - bought.Price, ParseServerStore.Objects("Team").Single(t => (string)t["objectId"] == m_teamID)["diamonds"]);
		// The bought player no longer appears among the market rows.
		Assert.DoesNotContain(bought, MarketRows());
		Game.Do("tap SquadButton");
		Assert.Contains("SquadEntryView(Clone)/m_name: " + bought.Name, Screen());
		Assert.Contains("SquadEntryView(Clone)/m_newStatusGO: NEW", Screen());

		// The Team screen goes on with the reloaded team: its timers and its formation.
		Game.Do("tap FixturesButton");
		// The fixtures show straight away, without the loading text.
		Assert.DoesNotContain("Retrieving Fixtures...", Screen());
		Game.Do("tap HubExitButton");
		Game.Do("tap ScrollUp");
		// The reloaded formation puts three players in the team view's forwards row.
		Assert.Equal(3, Game.Find("UIRoot/TeamView/Forwards").transform.childCount);
	}

	[Fact]
	public void SquadUpdateNeedsExactlyElevenWithAChangeAndPutsTheKeeperFirst() {
		m_teamID = CreateTeam();
		Open("SquadButton");
		List<Player> roster = TeamManager.ActiveTeam.Players;
		// In this team, the first bench player is a goalkeeper.
		Assert.Equal(Player.PlayerPosition.Goalkeeper, roster[11].Position);

		Game.Do("slide m_inTeamToggle#1 0");
		// Taking a player out and putting him back makes no change, so the update stays disabled.
		Game.Do("slide m_inTeamToggle#1 1");
		Assert.Contains("UpdateSquadButton (disabled)", Screen());
		// Twelve chosen is too many.
		Game.Do("slide m_inTeamToggle#12 1");
		Assert.Contains("UpdateSquadButton (disabled)", Screen());
		// Swapping row 1 out for the bench keeper gives eleven with a change.
		Game.Do("slide m_inTeamToggle#1 0");
		Assert.DoesNotContain("UpdateSquadButton (disabled)", Screen());
		Game.Do("tap UpdateSquadButton");

		// The bench keeper leads the eleven, sorted by position; the rest follow in roster order.
		List<Dictionary<string, object>> stored = StoredSquad();
		Assert.Equal(roster[11].ObjectId, stored[0]["objectId"]);
		List<Player.PlayerPosition> positions = stored.Take(11).Select(p => Enum.Parse<Player.PlayerPosition>((string)p["position"])).ToList();
		Assert.Equal(positions.OrderByDescending(p => p), positions);
		// The bench keeps roster order: the dropped roster[0] first, then rows 12 to 15.
		Assert.Equal(new[] { 0, 12, 13, 14, 15 }.Select(i => roster[i].ObjectId), stored.Skip(11).Select(p => (string)p["objectId"]));
	}

	[Fact]
	public void NextPageAsksTheServerForMoreAndPreviousGoesBack() {
		m_teamID = CreateTeam();
		// By the count below, skill star 1 means skill 20 to 40.
		Search("tap SkillStar1");
		List<string> first = MarketRows().Select(p => p.ObjectId).OrderBy(id => id).ToList();
		// A page holds 50 rows.
		Assert.Equal(50, first.Count);
		Assert.DoesNotContain("PreviousPageButton", Screen());

		Game.Do("tap NextPageButton");
		List<string> second = MarketRows().Select(p => p.ObjectId).ToList();
		int onSale = ParseServerStore.Objects("Player").Count(p => (long)p["price"] > 0 && Convert.ToDouble(p["skill"]) >= 20 && Convert.ToDouble(p["skill"]) <= 40);
		// The second page holds the rest, and there is no next page after it, so this needs
		// between 51 and 100 matching players on sale.
		Assert.Equal(onSale - 50, second.Count);
		Assert.Empty(second.Intersect(first));
		Assert.DoesNotContain("NextPageButton", Screen());

		Game.Do("tap PreviousPageButton");
		Assert.Equal(first, MarketRows().Select(p => p.ObjectId).OrderBy(id => id));

		// A new search pages on from its own first page.
		Game.Do("tap NextPageButton");
		Game.Do("tap BackToSearchButton");
		Game.Do("tap SearchButton");
		Game.Do("tap NextPageButton");
		// The second page of the new search holds the same players as before.
		Assert.Equal(second.OrderBy(id => id), MarketRows().Select(p => p.ObjectId).OrderBy(id => id));
	}

	[Fact]
	public void BuyIsDisabledWhenUnaffordableAndRefusedWithAFullSquad() {
		m_teamID = CreateTeam();
		// The team holds only 100 coins, and the server settings cap the squad at 16 players.
		ParseServerStore.Put("Team", new Dictionary<string, object> { { "objectId", m_teamID }, { "coins", 100 } });
		ParseServerSettings.Override("team", new Dictionary<string, object> { { "maxPlayers", 16 } });
		Search("tap SkillStar1");

		Player dear = MarketRows().First(p => p.Currency == "coins" && p.Price > 100);
		// A coin player priced over 100 gets a red buy button, and his detail view shows buy
		// disabled.
		Assert.Equal(Color.red, Game.Find(BuyButton(dear)).GetComponent<UISprite>().color);
		Game.Do("tap " + BuyButton(dear));
		Assert.Contains("BuySellButton (disabled)", Screen());
		Game.Do("tap BuySellButton");
		Assert.NotEqual(m_teamID, TeamOf(Stored(dear.ObjectId)));

		Player cheap = MarketRows().First(p => p.Currency == "diamonds");
		Game.Do("tap " + BuyButton(cheap));
		Game.Do("tap BuySellButton");
		// A new team already holds 16 players, as the count below shows, so the diamond buy is
		// refused at the cap.
		Assert.Contains("You have reached the max team size of 16 players", Screen());
		Assert.NotEqual(m_teamID, TeamOf(Stored(cheap.ObjectId)));
		Assert.Equal(16, StoredSquad().Count);
	}

	[Fact]
	public void AFailedBuyGivesTheInputBackAndKeepsTheBuyButton() {
		m_teamID = CreateTeam();
		Search("tap SkillStar1");
		Player wanted = MarketRows().First(p => p.Currency == "diamonds" && p.Price <= 50);
		Game.Do("tap " + BuyButton(wanted));

		// The team cannot be saved, then the player is taken off the market before the transfer.
		Game.Do("network off");
		Game.Do("tap BuySellButton");
		// After the failure the UI camera is enabled again and the buy button stays active, so
		// input still works.
		Assert.True(UnityEngine.Object.FindObjectOfType<UICamera>().enabled);
		Assert.DoesNotContain("BuySellButton (disabled)", Screen());
		Game.Do("network on");
		// A price of 0 takes the player off the market before the second try.
		ParseServerStore.Put("Player", new Dictionary<string, object> { { "objectId", wanted.ObjectId }, { "price", 0 } });
		Game.Do("tap BuySellButton");
		Assert.True(UnityEngine.Object.FindObjectOfType<UICamera>().enabled);
		Assert.DoesNotContain("BuySellButton (disabled)", Screen());
		Assert.NotEqual(m_teamID, TeamOf(Stored(wanted.ObjectId)));
	}

	[Fact]
	public void ADelistWhosePlayerCannotBeFetchedReportsFailure() {
		m_teamID = CreateTeam();
		Open("SquadButton");
		Player bench = TeamManager.ActiveTeam.Players[11];
		// A price set only in memory marks the bench player as on sale for the delist call.
		bench.Price = 500;
		bool? delisted = null;
		Game.Do("network off");
		// The delist coroutine reports its result through the callback, which sets delisted.
		TransferMarketManager.Instance.StartCoroutine(TransferMarketManager.Instance.DelistPlayerForSale(bench, ok => delisted = ok));
		Game.Do("wait 1");
		// A callback that never ran would leave null, which also fails this check.
		Assert.Equal(false, delisted);
	}

	[Fact]
	public void UnloadingAPlayerModelDestroysIt() {
		Prepare();
		// Loads a match player model by name, then unloads it.
		GameObject model = PlayerManager.LoadMatchPlayer("player_01").gameObject;
		PlayerManager.UnloadPlayer(model);
		Game.Do("wait 1");
		Assert.True(model == null);
		// Destroying the model logs nothing that mentions UnloadAsset.
		Assert.DoesNotContain("UnloadAsset", Output.ToString());
	}
}
