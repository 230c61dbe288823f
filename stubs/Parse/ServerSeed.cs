// Stand-in for the game server's starting world: the rows of Parse/seed.json, loaded into an empty store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Parse {
	internal static class ParseServerSeed {
		internal static void Load() {
			string path = Path.Combine(AppContext.BaseDirectory, "Parse", "seed.json");
			if (!File.Exists(path)) {
				return;
			}
			var seed = (Dictionary<string, object>)ParseWire.FromJson(File.ReadAllText(path));
			DateTime now = ParseServer.Now;
			foreach (var entry in seed) {
				foreach (object row in (List<object>)entry.Value) {
					ParseServer.Put(entry.Key, (Dictionary<string, object>)Dated(row, now));
				}
			}
		}

		// {__type: "RelativeDate", minutes: m} in the seed becomes the date m minutes after seeding.
		static object Dated(object value, DateTime now) {
			var d = value as Dictionary<string, object>;
			if (d != null) {
				if (ParseWire.TypeOf(d) == "RelativeDate") {
					return ParseWire.Date(now.AddMinutes(Convert.ToDouble(d["minutes"])));
				}
				return d.ToDictionary(e => e.Key, e => Dated(e.Value, now));
			}
			var list = value as List<object>;
			if (list != null) {
				return list.Select(item => Dated(item, now)).ToList();
			}
			return value;
		}
	}
}
