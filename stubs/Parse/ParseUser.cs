// Stand-in for Parse's ParseUser: sign up, log in and out, and the current user kept between starts.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse {
	[ParseClassName("_User")]
	public class ParseUser : ParseObject {
		string m_password;

		public ParseUser() {
		}

		internal string SessionToken { get; set; }

		public string Username {
			get {
				string name;
				return TryGetValue<string>("username", out name) ? name : null;
			}
			set { this["username"] = value; }
		}

		public string Password {
			set { m_password = value; }
		}

		public static ParseUser CurrentUser {
			get { return ParseClient.CurrentUser; }
		}

		public Task SignUpAsync() {
			return ParseClient.Run(() => {
				// Parse throws InvalidOperationException for a sign-up with an empty username or
				// password, and for a user that already has an objectId. This stub checks neither
				// name nor password before the server call, and throws ParseException OtherCause
				// for the signed-up case.
				if (ObjectId != null) {
					throw new ParseException(ParseException.ErrorCode.OtherCause, "This user has already signed up.");
				}
				var operations = BuildOperations();
				var answer = ParseServer.SignUp(operations);
				m_password = null;
				TakeLogin(answer);
				ParseClient.CurrentUser = this;
			});
		}

		public static Task<ParseUser> LogInAsync(string username, string password) {
			return ParseClient.Run(() => {
				var user = FromLogin(ParseServer.LogIn(username, password));
				ParseClient.CurrentUser = user;
				return user;
			});
		}

		public static Task LogOutAsync() {
			LogOut();
			return Task.FromResult(true);
		}

		public static void LogOut() {
			ParseUser user = ParseClient.CurrentUser;
			if (user != null) {
				ParseServer.LogOut(user.SessionToken);
				ParseClient.CurrentUser = null;
			}
		}

		internal static ParseUser FromLogin(Dictionary<string, object> answer) {
			var user = (ParseUser)ParseObject.CreateInstance("_User", typeof(ParseUser));
			user.TakeLogin(answer);
			return user;
		}

		void TakeLogin(Dictionary<string, object> answer) {
			var seen = new Dictionary<string, ParseObject>();
			if (ObjectId != null) {
				seen["_User:" + ObjectId] = this;
			}
			MergeFromServer(answer, seen);
			ApplySaveAnswer(new Dictionary<string, object>());
		}

		internal override bool ReadPrivate(string key, object value) {
			if (key == "sessionToken") {
				SessionToken = (string)value;
				return true;
			}
			return false;
		}

		internal override bool IsDirty {
			get { return m_password != null || base.IsDirty; }
		}

		internal override Dictionary<string, object> BuildOperations() {
			var operations = base.BuildOperations();
			if (m_password != null) {
				operations["password"] = m_password;
			}
			return operations;
		}

		internal override void SaveSelf() {
			if (ObjectId == null) {
				throw new ParseException(ParseException.ErrorCode.OtherCause, "A new user must be saved with SignUpAsync.");
			}
			base.SaveSelf();
			m_password = null;
		}
	}
}
