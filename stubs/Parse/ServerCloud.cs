// Stand-in for the game's cloud code: the game_* functions, each computed from its parameters and the store.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Parse {
	internal static class ParseCloudFunctions {
		static readonly string[] s_squadPositions = {
			"Goalkeeper", "Defence", "Defence", "Defence", "Defence", "Midfield", "Midfield", "Midfield", "Midfield", "Attack", "Attack",
			"Goalkeeper", "Defence", "Midfield", "Midfield", "Attack"
		};
		static readonly string[] s_fitness = { "ExtremelyTired", "Tired", "OK", "Fit", "InForm" };
		static readonly string[] s_firstNames = {
			"Alex", "Ben", "Carlos", "Dan", "Eddie", "Femi", "Gary", "Hugo", "Ivan", "Jack", "Kai", "Luca", "Marco", "Niall",
			"Ollie", "Paulo", "Ryan", "Sami", "Tom", "Viktor", "Wes", "Yusuf", "Zane"
		};
		static readonly string[] s_lastNames = {
			"Adams", "Baker", "Costa", "Dunn", "Evans", "Fischer", "Grant", "Hughes", "Ivanov", "Jones", "Kane", "Lopez", "Moreno",
			"Nolan", "Owens", "Price", "Quinn", "Reyes", "Silva", "Turner", "Varga", "Walsh", "Young"
		};
		const int SquadSize = 16;
		const int CaptainIndex = 8;
		const int ViceCaptainIndex = 5;

		internal static object Call(string name, Dictionary<string, object> p, string sessionToken) {
			var user = ParseServer.UserForSession(sessionToken);
			object answer = null;
			ParseServer.Batch(() => {
				switch (name) {
					case "game_InitialiseUser": answer = InitialiseUser(p, NeedUser(user)); break;
					case "game_GetTeam": answer = TeamForClient(NeedTeam(user)); break;
					case "game_MigrateUser": answer = MigrateUser(p, NeedUser(user)); break;
					case "game_SimulateIncompleteMatch": answer = SimulateIncompleteMatch(NeedTeam(user)); break;
					case "game_UpdateOpposition": answer = UpdateOpposition(NeedTeam(user)); break;
					case "game_TransferPlayer": answer = TransferPlayer(p, NeedTeam(user)); break;
					case "game_BuyCoins": answer = BuyCoins(p, NeedTeam(user)); break;
					case "game_MakePurchase": throw Fail("The purchase could not be verified: this server has no store to check receipts with.");
					case "game_ResolveMatchResult": answer = ResolveMatchResult(p, NeedTeam(user)); break;
					case "game_ResolveFixture": answer = ResolveFixture(p, NeedTeam(user)); break;
					case "game_DeleteMessages": answer = DeleteMessages(p, NeedUser(user)); break;
					case "game_DeleteUser": answer = DeleteUser(p, NeedUser(user)); break;
					case "game_GetCurrentTime": answer = ((long)(ParseServer.Now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString(CultureInfo.InvariantCulture); break;
					default: throw Fail("Invalid function: \"" + name + "\"");
				}
			});
			return answer;
		}

		#region helpers
		static ParseException Fail(string message) {
			return new ParseException(ParseException.ErrorCode.ScriptFailed, message);
		}

		static Dictionary<string, object> NeedUser(Dictionary<string, object> user) {
			if (user == null) {
				throw Fail("This function needs a logged-in user.");
			}
			return user;
		}

		static Dictionary<string, object> NeedTeam(Dictionary<string, object> user) {
			var team = ParseServer.Get(Field(NeedUser(user), "team"));
			if (team == null) {
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "This user has no team.");
			}
			return team;
		}

		static object Field(Dictionary<string, object> row, string key) {
			object value;
			return row != null && row.TryGetValue(key, out value) ? value : null;
		}

		static long LongField(Dictionary<string, object> row, string key) {
			object value = Field(row, key);
			return ParseWire.IsNumber(value) ? Convert.ToInt64(value, CultureInfo.InvariantCulture) : 0;
		}

		static string StringField(Dictionary<string, object> row, string key) {
			return Field(row, key) as string;
		}

		static Dictionary<string, object> ObjectField(Dictionary<string, object> row, string key) {
			return Field(row, key) as Dictionary<string, object>;
		}

		static string IdOf(Dictionary<string, object> row) {
			return (string)row["objectId"];
		}

		static Dictionary<string, object> Pointer(string className, Dictionary<string, object> row) {
			return ParseServer.PointerTo(className, row);
		}

		static bool PointsTo(object pointer, Dictionary<string, object> row) {
			var p = pointer as Dictionary<string, object>;
			return p != null && row != null && p.ContainsKey("objectId") && p["objectId"] as string == IdOf(row);
		}

		static int StableHash(string text) {
			unchecked {
				uint hash = 2166136261;
				foreach (char c in text) {
					hash = (hash ^ c) * 16777619;
				}
				return (int)(hash & 0x7fffffff);
			}
		}

		static List<Dictionary<string, object>> PlayersOf(Dictionary<string, object> team) {
			var players = Field(team, "players") as List<object>;
			if (players == null) {
				return new List<Dictionary<string, object>>();
			}
			return players.Select(ParseServer.Get).Where(row => row != null).ToList();
		}

		// A team as the client reads it: players (with history) and the opposition's players fetched.
		static Dictionary<string, object> TeamForClient(Dictionary<string, object> team) {
			return ParseServerQuery.Expand("Team", team, new[] { "players", "players.history", "opposition", "opposition.players", "opposition.players.history" });
		}

		static Dictionary<string, object> NewTeamChanceStats() {
			var stats = new Dictionary<string, object>();
			foreach (var chance in ParseServer.Rows("MatchChance")) {
				string name = StringField(chance, "name");
				if (name != null) {
					stats[name] = new Dictionary<string, object> { { "timesPlayed", 0L }, { "timesConverted", 0L } };
				}
			}
			return stats;
		}

		static long PlayerValue(double skill, long age) {
			double value = skill * skill * 0.5 + Math.Max(0, 30 - age) * 20;
			return (long)Math.Round(value / 50.0) * 50;
		}

		// Computer teams and other users' teams, nearest reputation first.
		static List<Dictionary<string, object>> Opponents(Dictionary<string, object> team, bool computerOnly) {
			long reputation = LongField(team, "reputation");
			return ParseServer.Rows("Team")
				.Where(t => IdOf(t) != IdOf(team) && PlayersOf(t).Count >= 11 && (!computerOnly || Field(t, "user") == null))
				.OrderBy(t => Math.Abs(LongField(t, "reputation") - reputation))
				.ThenBy(t => IdOf(t), StringComparer.Ordinal)
				.ToList();
		}
		#endregion

		#region functions
		static object InitialiseUser(Dictionary<string, object> p, Dictionary<string, object> user) {
			if (ParseServer.Get(Field(user, "team")) != null) {
				throw Fail("This user already has a team.");
			}
			string teamName = StringField(p, "teamName");
			var badge = ObjectField(p, "badge");
			var kit = ObjectField(p, "kit");
			var captain = ObjectField(p, "captain");
			if (string.IsNullOrEmpty(teamName) || badge == null || kit == null || captain == null) {
				throw Fail("A team needs teamName, badge, kit and captain.");
			}
			DateTime now = ParseServer.Now;
			var random = new Random(StableHash(IdOf(user)));
			var team = ParseServer.Insert("Team", new Dictionary<string, object> {
				{ "name", teamName },
				{ "badge", ParseWire.Copy(badge) },
				{ "kit", ParseWire.Copy(kit) },
				{ "coins", ParseServerSettings.Number(1000, "startingCoins") },
				{ "diamonds", ParseServerSettings.Number(50, "startingDiamonds") },
				{ "reputation", ParseServerSettings.Number(100, "startingReputation") },
				{ "formationv2", "4-4-2" },
				{ "matchChanceStats", NewTeamChanceStats() },
				{ "user", Pointer("_User", user) }
			});
			var players = new List<object>();
			for (int i = 0; i < SquadSize; i++) {
				players.Add(Pointer("Player", NewSquadPlayer(random, team, i, now, StringField(captain, "name"), StringField(captain, "model"))));
			}
			team["players"] = players;
			ParseServer.Changed(team);

			user["team"] = Pointer("Team", team);
			user["migrationVersion"] = LongField(p, "migrationVersion");
			ParseServer.Changed(user);

			ParseServer.Insert("Message", new Dictionary<string, object> {
				{ "user", Pointer("_User", user) },
				{ "visible", ParseWire.Date(now) },
				{ "message", "Welcome to the league, {{teamName}}! Captain {{captainName}} leads your squad, and here are {{coins}} coins and {{diamonds}} diamonds to get you started." },
				{ "parameters", new Dictionary<string, object> {
					{ "teamName", teamName },
					{ "captainName", StringField(captain, "name") ?? "" },
					{ "coins", team["coins"] },
					{ "diamonds", team["diamonds"] }
				} }
			});
			CreateCupFixture(team, 0, now, null);
			return new Dictionary<string, object> { { "team", TeamForClient(team) } };
		}

		static Dictionary<string, object> NewSquadPlayer(Random random, Dictionary<string, object> team, int index, DateTime now, string captainName, string captainModel) {
			bool isCaptain = index == CaptainIndex;
			// A few players start tired: ten minutes per fitness level to recover.
			int levelsToFit = index == 2 ? 3 : index == 6 ? 4 : index == 13 ? 2 : 0;
			double skill = Math.Round(35 + random.NextDouble() * 20, 1);
			long age = random.Next(17, 36);
			string model = isCaptain && !string.IsNullOrEmpty(captainModel) ? captainModel : "player_" + random.Next(1, 13).ToString("00");
			string name = isCaptain && !string.IsNullOrEmpty(captainName) ? captainName
				: s_firstNames[random.Next(s_firstNames.Length)] + " " + s_lastNames[random.Next(s_lastNames.Length)];
			var history = ParseServer.Insert("PlayerHistory", new Dictionary<string, object> {
				{ "activeCleanSheets", 0L }, { "activeScore", 0L }, { "activePlayed", 0L }
			});
			return ParseServer.Insert("Player", new Dictionary<string, object> {
				{ "name", name },
				{ "teamIndex", (long)index },
				{ "playerModelID", model },
				{ "skill", skill },
				{ "potential", (long)Math.Min(99, (int)skill + random.Next(5, 30)) },
				{ "age", age },
				{ "position", s_squadPositions[index] },
				{ "specialStatus", isCaptain ? "Captain" : index == ViceCaptainIndex ? "ViceCaptain" : "None" },
				{ "fitness", s_fitness[s_fitness.Length - 1 - levelsToFit] },
				{ "timeWhenFullyFit", ParseWire.Date(now.AddMinutes(10 * levelsToFit)) },
				{ "currency", "coins" },
				{ "price", 0L },
				{ "value", PlayerValue(skill, age) },
				{ "history", Pointer("PlayerHistory", history) },
				{ "team", Pointer("Team", team) }
			});
		}

		// The next cup tie: against a computer team, playable from an hour ago for two days.
		static void CreateCupFixture(Dictionary<string, object> team, long round, DateTime now, Dictionary<string, object> lastOpponent) {
			var opponents = Opponents(team, true).Where(t => lastOpponent == null || IdOf(t) != IdOf(lastOpponent)).ToList();
			if (opponents.Count == 0) {
				return;
			}
			var opponent = opponents[(int)(round % opponents.Count)];
			var cup = ParseServer.Rows("CompetitionType").FirstOrDefault(t => StringField(t, "name") == "Cup")
				?? ParseServer.Insert("CompetitionType", new Dictionary<string, object> { { "name", "Cup" } });
			var competition = ParseServer.Insert("Competition", new Dictionary<string, object> {
				{ "type", Pointer("CompetitionType", cup) },
				{ "currentRound", round }
			});
			ParseServer.Insert("Fixture", new Dictionary<string, object> {
				{ "home", Pointer("Team", team) },
				{ "away", Pointer("Team", opponent) },
				{ "start", ParseWire.Date(now.AddHours(-1)) },
				{ "finish", ParseWire.Date(now.AddHours(48)) },
				{ "competition", Pointer("Competition", competition) }
			});
		}

		static object MigrateUser(Dictionary<string, object> p, Dictionary<string, object> user) {
			long version = Math.Max(LongField(user, "migrationVersion"), LongField(p, "migrationVersion"));
			user["migrationVersion"] = version;
			ParseServer.Changed(user);
			return new Dictionary<string, object> { { "migrationVersion", version } };
		}

		static object UpdateOpposition(Dictionary<string, object> team) {
			var opponents = Opponents(team, false);
			if (opponents.Count == 0) {
				throw Fail("There is no other team to play.");
			}
			var current = ParseServer.Get(Field(team, "opposition"));
			int next = 0;
			if (current != null) {
				// Replacing an opposition costs the NewOpposition price.
				long price = ParseServerSettings.Number(0, "transaction", "items", "NewOpposition", "price", "coins");
				if (LongField(team, "coins") < price) {
					throw Fail("Not enough coins for a new opposition.");
				}
				team["coins"] = LongField(team, "coins") - price;
				int index = opponents.FindIndex(t => IdOf(t) == IdOf(current));
				next = (index + 1) % opponents.Count;
			}
			var opponent = opponents[next];
			team["opposition"] = Pointer("Team", opponent);
			ParseServer.Changed(team);
			return ParseServerQuery.Expand("Team", opponent, new[] { "players", "players.history" });
		}

		static object TransferPlayer(Dictionary<string, object> p, Dictionary<string, object> buyer) {
			var player = ParseServer.Get("Player", StringField(p, "playerID"));
			if (player == null) {
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Player not found.");
			}
			long price = LongField(player, "price");
			if (price <= 0) {
				throw Fail("This player is not for sale.");
			}
			if (PointsTo(Field(player, "team"), buyer)) {
				throw Fail("This player is already in the team.");
			}
			string currency = StringField(player, "currency") == "diamonds" ? "diamonds" : "coins";
			if (LongField(buyer, currency) < price) {
				throw Fail("Not enough " + currency + " to buy this player.");
			}
			var buyerPlayers = PlayersOf(buyer);
			if (buyerPlayers.Count >= ParseServerSettings.Number(25, "team", "maxPlayers")) {
				throw Fail("The squad is full.");
			}
			buyer[currency] = LongField(buyer, currency) - price;
			var seller = ParseServer.Get(Field(player, "team"));
			if (seller != null) {
				seller[currency] = LongField(seller, currency) + price;
				seller["players"] = ((List<object>)seller["players"]).Where(pointer => !PointsTo(pointer, player)).ToList();
				int index = 0;
				foreach (var remaining in PlayersOf(seller).OrderBy(r => LongField(r, "teamIndex"))) {
					if (LongField(remaining, "teamIndex") != index) {
						remaining["teamIndex"] = (long)index;
						ParseServer.Changed(remaining);
					}
					index++;
				}
				ParseServer.Changed(seller);
			}
			var players = Field(buyer, "players") as List<object> ?? new List<object>();
			players.Add(Pointer("Player", player));
			buyer["players"] = players;
			player["team"] = Pointer("Team", buyer);
			player["teamIndex"] = (long)buyerPlayers.Count;
			player["price"] = 0L;
			player["specialStatus"] = "None";
			ParseServer.Changed(player);
			ParseServer.Changed(buyer);
			return new Dictionary<string, object> {
				{ "player", IdOf(player) },
				{ "coins", buyer["coins"] },
				{ "diamonds", buyer["diamonds"] }
			};
		}

		static object BuyCoins(Dictionary<string, object> p, Dictionary<string, object> team) {
			string bundle = StringField(p, "bundle");
			if (bundle == null || !bundle.Contains("Coins")
				|| ParseServerSettings.Number(-1, "transaction", "items", bundle, "data", "coins") < 0) {
				throw Fail("Unknown coin bundle: " + bundle);
			}
			long price = ParseServerSettings.Number(0, "transaction", "items", bundle, "price", "diamonds");
			long coins = ParseServerSettings.Number(0, "transaction", "items", bundle, "data", "coins");
			if (LongField(team, "diamonds") < price) {
				throw Fail("Not enough diamonds for this bundle.");
			}
			team["diamonds"] = LongField(team, "diamonds") - price;
			team["coins"] = LongField(team, "coins") + coins;
			ParseServer.Changed(team);
			return TeamForClient(team);
		}

		static object ResolveMatchResult(Dictionary<string, object> p, Dictionary<string, object> team) {
			var opposition = ParseServer.Get("Team", StringField(p, "oppositionID"));
			if (opposition == null || IdOf(opposition) == IdOf(team)) {
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Opposition not found.");
			}
			var details = ObjectField(p, "details");
			if (details == null) {
				throw Fail("Match details are needed.");
			}
			var answer = ResolveMatch(team, opposition, details, null);
			// A ladder opposition is played once; the next challenge picks a new one.
			if (PointsTo(Field(team, "opposition"), opposition)) {
				team.Remove("opposition");
				ParseServer.Changed(team);
			}
			return answer;
		}

		static object ResolveFixture(Dictionary<string, object> p, Dictionary<string, object> team) {
			var fixture = ParseServer.Get("Fixture", StringField(p, "fixture"));
			if (fixture == null) {
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Fixture not found.");
			}
			if (!PointsTo(Field(fixture, "home"), team)) {
				throw Fail("This fixture is not the team's home fixture.");
			}
			if (Field(fixture, "result") != null) {
				throw Fail("This fixture already has a result.");
			}
			var opposition = ParseServer.Get(Field(fixture, "away"));
			if (opposition == null) {
				throw new ParseException(ParseException.ErrorCode.ObjectNotFound, "Opposition not found.");
			}
			var details = ObjectField(p, "details");
			if (details == null) {
				throw Fail("Match details are needed.");
			}
			var competition = ParseServer.Get(Field(fixture, "competition"));
			var type = ParseServer.Get(Field(competition, "type"));
			var answer = ResolveMatch(team, opposition, details, type);
			fixture["result"] = answer["matchResult"];
			ParseServer.Changed(fixture);
			// A cup win brings the next round's tie.
			if (type != null && StringField(type, "name") == "Cup" && LongField(details, "activeScore") > LongField(details, "passiveScore")) {
				CreateCupFixture(team, LongField(competition, "currentRound") + 1, ParseServer.Now, opposition);
			}
			return answer;
		}

		static object SimulateIncompleteMatch(Dictionary<string, object> team) {
			var incomplete = ObjectField(team, "incompleteMatch");
			if (incomplete == null) {
				return new Dictionary<string, object>();
			}
			var details = ObjectField(incomplete, "details");
			var opposition = ParseServer.Get(Field(team, "opposition"));
			team.Remove("incompleteMatch");
			object answer = new Dictionary<string, object>();
			// The saved score stands for the minutes that were left.
			if (details != null && opposition != null) {
				answer = ResolveMatch(team, opposition, details, null);
				team.Remove("opposition");
			}
			ParseServer.Changed(team);
			return answer;
		}

		static Dictionary<string, object> ResolveMatch(Dictionary<string, object> team, Dictionary<string, object> opposition, Dictionary<string, object> details, Dictionary<string, object> competitionType) {
			long activeScore = LongField(details, "activeScore");
			long passiveScore = LongField(details, "passiveScore");
			string outcome = activeScore > passiveScore ? "win" : activeScore == passiveScore ? "draw" : "loss";
			string passiveOutcome = outcome == "win" ? "loss" : outcome == "loss" ? "win" : "draw";
			var fields = new Dictionary<string, object> {
				{ "homeTeam", Pointer("Team", team) },
				{ "awayTeam", Pointer("Team", opposition) },
				{ "homeTeamScore", activeScore },
				{ "awayTeamScore", passiveScore },
				{ "midfieldScore", LongField(details, "midfieldScore") }
			};
			if (competitionType != null) {
				fields["competition"] = Pointer("CompetitionType", competitionType);
			}
			var result = ParseServer.Insert("MatchResult", fields);

			var activePrize = ApplyPrize(team, outcome);
			var passivePrize = ApplyPrize(opposition, passiveOutcome);
			UpdateHistories(team, ObjectField(details, "activeScorers"), passiveScore == 0);
			UpdateHistories(opposition, ObjectField(details, "passiveScorers"), activeScore == 0);

			var chanceStats = ObjectField(details, "matchChanceStats");
			if (chanceStats != null) {
				var stats = ObjectField(team, "matchChanceStats") ?? new Dictionary<string, object>();
				foreach (var entry in chanceStats) {
					stats[entry.Key] = ParseWire.Copy(entry.Value);
				}
				team["matchChanceStats"] = stats;
			}
			ParseServer.Changed(team);
			ParseServer.Changed(opposition);
			return new Dictionary<string, object> {
				{ "prize", new Dictionary<string, object> { { "active", activePrize }, { "passive", passivePrize } } },
				{ "matchResult", Pointer("MatchResult", result) }
			};
		}

		// Reputation and coins for a win, draw or loss, as the settings give them.
		static List<object> ApplyPrize(Dictionary<string, object> team, string outcome) {
			long reputation = ParseServerSettings.Number(0, "matchPrizes", outcome, "reputation");
			long coins = ParseServerSettings.Number(0, "matchPrizes", outcome, "coins");
			team["reputation"] = Math.Max(0, LongField(team, "reputation") + reputation);
			team["coins"] = Math.Max(0, LongField(team, "coins") + coins);
			return new List<object> {
				new Dictionary<string, object> { { "type", "reputation" }, { "details", new Dictionary<string, object> { { "reputation", reputation } } } },
				new Dictionary<string, object> { { "type", "coins" }, { "details", new Dictionary<string, object> { { "coins", coins } } } }
			};
		}

		// The eleven played; goals go to their scorers, clean sheets to keepers and defenders.
		static void UpdateHistories(Dictionary<string, object> team, Dictionary<string, object> scorers, bool cleanSheet) {
			foreach (var player in PlayersOf(team)) {
				long goals = scorers != null ? LongField(scorers, IdOf(player)) : 0;
				bool played = LongField(player, "teamIndex") < 11;
				if (!played && goals == 0) {
					continue;
				}
				var history = ParseServer.Get(Field(player, "history"));
				if (history == null) {
					history = ParseServer.Insert("PlayerHistory", new Dictionary<string, object>());
					player["history"] = Pointer("PlayerHistory", history);
					ParseServer.Changed(player);
				}
				history["activeScore"] = LongField(history, "activeScore") + goals;
				if (played) {
					history["activePlayed"] = LongField(history, "activePlayed") + 1;
					string position = StringField(player, "position");
					if (cleanSheet && (position == "Goalkeeper" || position == "Defence")) {
						history["activeCleanSheets"] = LongField(history, "activeCleanSheets") + 1;
					}
				}
				ParseServer.Changed(history);
			}
		}

		static object DeleteMessages(Dictionary<string, object> p, Dictionary<string, object> user) {
			object date = Field(p, "date");
			if (ParseWire.TypeOf(date) != "Date") {
				throw Fail("A date is needed.");
			}
			DateTime before = ParseWire.ParseIso((string)((Dictionary<string, object>)date)["iso"]);
			var old = ParseServer.Rows("Message")
				.Where(m => PointsTo(Field(m, "user"), user) && ParseWire.ParseIso((string)ObjectField(m, "createdAt")["iso"]) < before)
				.ToList();
			foreach (var message in old) {
				ParseServer.Remove("Message", IdOf(message));
			}
			return new Dictionary<string, object> { { "deleted", (long)old.Count } };
		}

		static object DeleteUser(Dictionary<string, object> p, Dictionary<string, object> user) {
			var team = ParseServer.Get("Team", StringField(p, "activeTeamObjectID"));
			if (team != null) {
				if (!PointsTo(Field(team, "user"), user)) {
					throw Fail("This team belongs to another user.");
				}
				foreach (var player in PlayersOf(team)) {
					var history = ParseServer.Get(Field(player, "history"));
					if (history != null) {
						ParseServer.Remove("PlayerHistory", IdOf(history));
					}
					ParseServer.Remove("Player", IdOf(player));
				}
				foreach (var fixture in ParseServer.Rows("Fixture").Where(f => PointsTo(Field(f, "home"), team)).ToList()) {
					ParseServer.Remove("Fixture", IdOf(fixture));
				}
				foreach (var other in ParseServer.Rows("Team").Where(t => PointsTo(Field(t, "opposition"), team)).ToList()) {
					other.Remove("opposition");
					ParseServer.Changed(other);
				}
				ParseServer.Remove("Team", IdOf(team));
			}
			foreach (string className in new[] { "Identity", "Message", "_Session" }) {
				foreach (var row in ParseServer.Rows(className).Where(r => PointsTo(Field(r, "user"), user)).ToList()) {
					ParseServer.Remove(className, IdOf(row));
				}
			}
			ParseServer.Remove("_User", IdOf(user));
			return "Deleted user " + StringField(user, "username");
		}
		#endregion
	}
}
