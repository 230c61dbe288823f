using System;
using System.IO;
using System.Text;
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
