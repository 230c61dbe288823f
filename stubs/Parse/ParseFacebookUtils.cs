// Stand-in for Parse's ParseFacebookUtils: logs in or links a user by a Facebook id through the server stand-in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse {
	public static class ParseFacebookUtils {
		public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration) {
			return ParseClient.Run(() => {
				var user = ParseUser.FromLogin(ParseServer.FacebookLogIn(AuthData(userId, accessToken, expiration)));
				ParseClient.CurrentUser = user;
				return user;
			});
		}

		public static Task LinkAsync(ParseUser user, string userId, string accessToken, DateTime expiration) {
			return ParseClient.Run(() => {
				if (user == null || user.ObjectId == null) {
					throw new ParseException(ParseException.ErrorCode.MissingObjectId, "Only a saved user can be linked.");
				}
				var answer = ParseServer.FacebookLink(user.ObjectId, user.SessionToken, AuthData(userId, accessToken, expiration));
				user.TakeServerFields(answer);
				ParseClient.Persist(user);
			});
		}

		public static bool IsLinked(ParseUser user) {
			Dictionary<string, object> authData;
			return user != null && user.TryGetValue("authData", out authData) && authData != null && authData.ContainsKey("facebook");
		}

		static Dictionary<string, object> AuthData(string userId, string accessToken, DateTime expiration) {
			if (string.IsNullOrEmpty(userId)) {
				throw new ParseException(ParseException.ErrorCode.OtherCause, "A Facebook user id is needed.");
			}
			return new Dictionary<string, object> {
				{ "id", userId },
				{ "access_token", accessToken },
				{ "expiration_date", ParseWire.Date(expiration)["iso"] }
			};
		}
	}
}
