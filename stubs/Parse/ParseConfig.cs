// Stand-in for Parse's ParseConfig: the app's config fetched from the server stand-in's settings, the last one kept.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse {
	public class ParseConfig {
		readonly Dictionary<string, object> m_values;

		internal ParseConfig(Dictionary<string, object> values) {
			m_values = values;
		}

		internal Dictionary<string, object> Values {
			get { return m_values; }
		}

		public static ParseConfig CurrentConfig {
			get { return ParseClient.CurrentConfig; }
		}

		public static Task<ParseConfig> GetAsync() {
			return ParseClient.Run(() => {
				var values = (Dictionary<string, object>)ParseWire.Decode(ParseServer.Config(), new Dictionary<string, ParseObject>());
				var config = new ParseConfig(values);
				ParseClient.CurrentConfig = config;
				return config;
			});
		}

		public T Get<T>(string key) {
			object value;
			if (!m_values.TryGetValue(key, out value)) {
				throw new KeyNotFoundException("The config has no key '" + key + "'.");
			}
			return ParseWire.ConvertOrThrow<T>(value, key);
		}

		public bool TryGetValue<T>(string key, out T result) {
			object value;
			if (m_values.TryGetValue(key, out value)) {
				return ParseWire.TryConvert(value, out result);
			}
			result = default(T);
			return false;
		}
	}
}
