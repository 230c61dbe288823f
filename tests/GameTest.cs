using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Parse;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh data folder and drives the game through the console, as a player would.
/// </summary>
public abstract class GameTest : IDisposable {
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringBuilder Output = new StringBuilder();
	protected GameConsole Game;

	/// <summary>
	/// Starts the program (the engine on the data folder, then the scene), unless Prepare already
	/// started the engine.
	/// </summary>
	protected GameConsole Start(string scene = "Init", bool network = true) {
		if (Game == null) {
			Prepare(network);
		}
		Game.Begin(scene);
		return Game;
	}

	/// <summary>
	/// Starts the engine on the data folder without a scene, so a test can set up the server first.
	/// </summary>
	protected void Prepare(bool network = true) {
		Game = new GameConsole(DataPath, network, line => Output.AppendLine(line));
		// The engine's Random and the game's own shuffle start from one seed, so a test plays the same
		// card deck every run.
		UnityEngine.Random.InitState(0);
		typeof(ArrayShuffle).GetField("_random", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new System.Random(0));
		// What an earlier test left in the game's statics (the engine's reset throws objects away
		// without OnDestroy): handlers on its match events, a paused chance. A new start has none.
		typeof(MatchStateController).GetField("MatchEventOccured", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		ScoreboardVideoView.ScoreboardEndedCallback = null;
		GameData.isChancePaused = false;
	}

	/// <summary>
	/// Creates the account on the server as sign-up does (a user, then game_InitialiseUser), so the
	/// program's start logs in and opens MainMenu with the new team. Returns the team's id.
	/// </summary>
	protected string CreateTeam(string teamName = "Rovers") {
		Prepare();
		new ParseUser() { Username = "manager", Password = "manager" }.SignUpAsync().Wait();
		Dictionary<string, object> result = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("game_InitialiseUser", new Dictionary<string, object> {
			{ "teamName", teamName },
			{ "badge", new Dictionary<string, object> { { "id", "badge_01" }, { "color", Color.red.ToString() }, { "colorSliderValue", 0f } } },
			{ "kit", new Dictionary<string, object> {
				{ "shirtColor", Color.red.ToString() }, { "shirtSecondColor", Color.white.ToString() }, { "shortsColor", Color.white.ToString() },
				{ "socksColor", Color.red.ToString() }, { "numberColor", Color.black.ToString() }, { "patternIndex", 0 },
				{ "colorSliderValues", new List<float> { 0f, 0f, 0f, 0f, 0f } } } },
			{ "captain", new Dictionary<string, object> { { "name", "Bobby" }, { "model", "player_01" } } },
			{ "migrationVersion", 1 }
		}).Result;
		return ((ParseObject)result["team"]).ObjectId;
	}

	/// <summary>
	/// Quits and starts the program again on the same data folder.
	/// </summary>
	protected void Restart() {
		Game.Do("quit");
		Game = null;
		Start();
		Game.Do("wait 1");
	}

	protected string Screen() {
		return Game.Screen();
	}

	public void Dispose() {
		try {
			Directory.Delete(DataPath, true);
		}
		catch (IOException) {
		}
	}
}
