using System;
using System.IO;

/// <summary>
/// Starts the game as a device would, then reads console commands from standard input.
/// Options: --scene NAME (default Init), --data DIR (default $GAME_DATA_DIR or ~/.football-game),
/// --network off (start without a connection).
/// </summary>
public static class Program {
	public static int Main(string[] args) {
		string scene = "Init";
		string data = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		if (string.IsNullOrEmpty(data)) {
			data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".football-game");
		}
		bool network = true;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			switch (args[i]) {
				case "--scene": scene = args[i + 1]; break;
				case "--data": data = args[i + 1]; break;
				case "--network": network = args[i + 1] != "off"; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}

		GameConsole console = new GameConsole(data, network, Console.WriteLine);
		console.Begin(scene);
		string line;
		while (!console.HasQuit && (line = Console.ReadLine()) != null) {
			if (line.Trim().Length > 0) {
				console.Do(line);
			}
		}
		if (!console.HasQuit) {
			console.Do("quit");
		}
		return 0;
	}
}
