// Stand-in for Parse's ParseCloud: calls the server stand-in's cloud functions and converts their results.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse {
	public static class ParseCloud {
		public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters) {
			return ParseClient.Run(() => {
				var encoded = (Dictionary<string, object>)ParseWire.Encode(parameters ?? new Dictionary<string, object>());
				object answer = ParseCloudFunctions.Call(name, encoded, ParseClient.SessionToken);
				object decoded = ParseWire.Decode(answer, new Dictionary<string, ParseObject>());
				return ParseWire.ConvertOrThrow<T>(decoded, name);
			});
		}
	}
}
