using UnityEngine;
using System.Collections;
using Parse;
using System.Threading.Tasks;
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;

public class ParseManager : MonoSingleton<ParseManager> {
	public enum DatabaseEnvironment {
		DebugBelviFen,
		Staging,
		Beta,
		Live
	}

	public enum LogInType {
		Native,
		Facebook
	}

	[System.Serializable]
	private struct ParseDBKeyData {
		public string m_appID;
		public string m_dotNetKey;
	}

	// Only lets a plain string through when reading the local user file
	private sealed class StringOnlyBinder : SerializationBinder {
		public override Type BindToType(string assemblyName, string typeName) {
			if (typeName == typeof(string).FullName) {
				return typeof(string);
			}
			throw new SerializationException("Unexpected type in user data: " + typeName);
		}
	}

	public const int m_migrationVersion = 1;

	[SerializeField]
	private ParseInitializeBehaviour m_parseInitBehaviour;

	[SerializeField]
	private ParseDBKeyData m_debugBelviFenKeys;
	[SerializeField]
	private ParseDBKeyData m_stagingKeys;
	[SerializeField]
	private ParseDBKeyData m_betaKeys;
	[SerializeField]
	private ParseDBKeyData m_liveKeys;

	[SerializeField]
	private DatabaseEnvironment m_databaseEnvironment;

    private Dictionary<DatabaseEnvironment, ParseDBKeyData> databaseKeys = new Dictionary<DatabaseEnvironment, ParseDBKeyData>();

	public DatabaseEnvironment CurrentDatabaseEnvironment {
		get { return m_databaseEnvironment; }
	}

	public bool HasSignedUpViaFB {
		get;
		private set;
	}

	public bool IsUsingDebugDB {
		get { return CurrentDatabaseEnvironment != DatabaseEnvironment.Beta && CurrentDatabaseEnvironment != DatabaseEnvironment.Live; }
	}

	private static bool m_loggedIn = false;

	private string m_userName = null;
	private string m_password = null;
	private static string m_userInfoFilePath = "/userInfo.dat";

	private Team m_recoveredTeam = null;

	[SerializeField]
	private InitView m_initView = null;

	private Action<bool, DateTime> m_currentServerTimeChanged = null;

	public Action<bool, DateTime> CurrentServerTimeRefreshed {
		set { m_currentServerTimeChanged = value; }
		get { return m_currentServerTimeChanged; }
	}

	public static bool IsLoggedIn {
		get { return m_loggedIn; }
	}

	public static IEnumerator WaitForParseReady() {
		if (!IsInitialized) {
			while (!IsInitialized) {
				yield return false;
			}
		}
	}
		
	public static IEnumerator WaitForParseUserLogin() {
		if (!IsLoggedIn) {
			// Save if this context was interupted from another level. 
			// Redirect to the init view, then load back into the callback level afterwards.
			if (!PlayerPrefs.HasKey("CallbackLevelName")) {
				PlayerPrefs.SetString("CallbackLevelName", Application.loadedLevelName);
				Application.LoadLevel("Init");
			}
			while (!IsLoggedIn) {
				yield return false;
			}
		}
	}

	private void Awake() {
		// Created the singleton
        MonoSingleton<ParseManager>.Instance = this;
        DontDestroyOnLoad(MonoSingleton<ParseManager>.Instance);
		
		// Registers the Parse Sub Classes
		ParseObject.RegisterSubclass<Team>();
		ParseObject.RegisterSubclass<Player>();
		ParseObject.RegisterSubclass<Fixture>();

        // populate the project environment keys.
        if (databaseKeys.Count != 0) {
            databaseKeys.Clear();
        }

        databaseKeys.Add(DatabaseEnvironment.DebugBelviFen, m_debugBelviFenKeys);
        databaseKeys.Add(DatabaseEnvironment.Staging, m_stagingKeys);
        databaseKeys.Add(DatabaseEnvironment.Beta, m_betaKeys);
        databaseKeys.Add(DatabaseEnvironment.Live, m_liveKeys);

        m_parseInitBehaviour.applicationID = databaseKeys[m_databaseEnvironment].m_appID;
        m_parseInitBehaviour.dotnetKey = databaseKeys[m_databaseEnvironment].m_dotNetKey;
	}

	private void Start() {
		ParsePush.ParsePushNotificationReceived += HandlePushNotifactionReceived;

		StartCoroutine(WaitForInternetAndLogin());
	}

	private void OnDestroy() {
		ParsePush.ParsePushNotificationReceived -= HandlePushNotifactionReceived;
	}

	public IEnumerator WaitForInternetAndLogin() {
		while (Application.internetReachability == NetworkReachability.NotReachable) {
			SetInitViewStatus("Not Connected To Internet", InitView.StatusType.Error);
			yield return new WaitForSeconds(2f);
		}
		if (File.Exists(Application.persistentDataPath + m_userInfoFilePath)) {
			LoadUserData();
		}
		else {
			m_userName = Guid.NewGuid().ToString();
			m_password = Guid.NewGuid().ToString();
			SaveUserData();
		}

        while (!FB.IsInitialized) {
            yield return null;
        }

		StartCoroutine(ConfigData.Instance.FetchConfigDataFromServer((isConfigFetchSuccessful) => {
			if (isConfigFetchSuccessful) {				
				if (ParseUser.CurrentUser != null) {
					SetInitViewStatus("Logged In", InitView.StatusType.Successful);
					StartCoroutine(FetchCurrentUserDetails((isFetchUserDetailsSuccessful) => {
						// Load team if one exists
						if (isFetchUserDetailsSuccessful && ParseUser.CurrentUser.ContainsKey("team") && ParseUser.CurrentUser.Get<Team>("team") != null) {
							MigrateUserAndLoadTeam();
						}
						// Else logout it's a stale account
						else {
							StartCoroutine(LogOut((isLogOutSuccessful) => {
								if (isLogOutSuccessful && m_initView) {
									m_initView.ToggleLogInButtons(true);
								}
							}));
						}
					}));
				}
				else if (FB.IsLoggedIn) {
					StartCoroutine(LogIn(LogInType.Facebook, false, null));
				}
				else {
					// Offer to create a new team or restore one
					if (m_initView) {
						m_initView.ToggleLogInButtons(true);
					}
					// If there's no init screen then go immediately into a new team
					else {
						StartCoroutine(LogIn(LogInType.Native, false, null));
					}
				}
			}
		}));
	}

	private void HandleFBLogin(FBResult result) {
		if (result.Error == null && FB.IsLoggedIn) {
			StartCoroutine(LogIn(LogInType.Facebook, false, null));
		}
		else {
			m_initView.ToggleLogInButtons(true);
		}
	}
		
	public IEnumerator LogIn(LogInType loginType, bool hasJustSignedUp, Action<bool> taskSuccessful = null) {
		Task<ParseUser> parseUserLoginTask = null;

		// Initiate Facebook Login
		if (loginType == LogInType.Facebook) {
			// If not already logged in, this will prompt the player to login with a Facebook account
			if (!FB.IsLoggedIn) {
				FB.Login(string.Empty, HandleFBLogin);
				yield break;
			}

			parseUserLoginTask = ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt);
		}
		// Initiate Native Login
		else {
			parseUserLoginTask = ParseUser.LogInAsync(m_userName, m_password);
		}

		if (parseUserLoginTask == null)
			yield break;

		// Wait for the task to complete
		while (!parseUserLoginTask.IsFaulted && !parseUserLoginTask.IsCanceled && !parseUserLoginTask.IsCompleted) {
			yield return null;
		}

		// Check for errors
		if (parseUserLoginTask.IsFaulted || parseUserLoginTask.IsCanceled) {
			if (loginType == LogInType.Native) {
				SetInitViewStatus("Get Ready to Create a New Team", InitView.StatusType.Successful);
				HasSignedUpViaFB = false;
				Application.LoadLevel("SignUp");
			}
		}
		else {

			print("Parse: Successfully logged in. Login Type = " + loginType);			

			// Check if the installation object (iOS/Android specific) is missing
			if (!ParseUser.CurrentUser.ContainsKey("installation") || 
			    ParseUser.CurrentUser.Get<ParseObject>("installation").ObjectId == null) {
				StartCoroutine(SaveCurrentInstallation());
			}

			SetInitViewStatus("Log In Successful", InitView.StatusType.Successful);

			// New FB login
			if (loginType == LogInType.Facebook) {
				StartCoroutine(UpdateIdentity(loginType, FB.UserId, (isUpdatedIdentity) => {
					if (isUpdatedIdentity) {
						StartCoroutine(FetchCurrentUserDetails((isFetchUserDetailsSuccessful) => {
							if (isFetchUserDetailsSuccessful) {
								// Existing account, load the team
								if (ParseUser.CurrentUser.ContainsKey("team") && ParseUser.CurrentUser.Get<Team>("team") != null) {
									MigrateUserAndLoadTeam();
								}
								else {
									// Otherwise create another team
									SetInitViewStatus("Get Ready to Create a New Team", InitView.StatusType.Successful);
									HasSignedUpViaFB = true;
									Application.LoadLevel("SignUp");
								}
							}
						}));
					}
				}));
			}
			// Existing native account
			else if (!hasJustSignedUp) {
				StartCoroutine(FetchCurrentUserDetails((isFetchUserDetailsSuccessful) => {
					if (isFetchUserDetailsSuccessful) {
						MigrateUserAndLoadTeam();
					}
				}));
			}
		}

		// Invoke the callback if something's listing
		if (taskSuccessful != null) {
			taskSuccessful.Invoke(!parseUserLoginTask.IsFaulted && !parseUserLoginTask.IsCanceled);
		}
	}

	public IEnumerator LogOut(Action<bool> taskSuccessful = null) {
		var logOutTask = ParseUser.LogOutAsync();

		// Wait for the task to complete
		while (!logOutTask.IsFaulted && !logOutTask.IsCanceled && !logOutTask.IsCompleted) {
			yield return null;
		}

		// Check for errors
		if (logOutTask.IsFaulted || logOutTask.IsCanceled) {
			SetInitViewStatus("Logout Failed", InitView.StatusType.Error);
		}
		else {
			SetInitViewStatus("Logout Successful", InitView.StatusType.Successful);
		}	
		
		// Invoke the callback if something's listing
		if (taskSuccessful != null) {
			taskSuccessful.Invoke(!logOutTask.IsFaulted && !logOutTask.IsCanceled);
		}
	}

	public IEnumerator SignUp(Dictionary<string, object> initParams, Action<bool> taskSuccessful = null) {
		ParseUser user = new ParseUser() {
			// Player doesn't use a username, so just use their unique machine id
			Username = m_userName,
			// And a random password of its own, kept beside it in the user file
			Password = m_password
		};

		// Set the device name in the database in case they delete the app without delteing their account
		user["deviceID"] = SystemInfo.deviceName;

		// Wait for the task to complete
		var signUpTask = user.SignUpAsync();
		while (!signUpTask.IsFaulted && !signUpTask.IsCanceled && !signUpTask.IsCompleted) {
			yield return null;
		}

		// Check for errors
		if (signUpTask.IsFaulted || signUpTask.IsCanceled) {
			SetInitViewStatus("Sign Up Failed", InitView.StatusType.Error);

			if (taskSuccessful != null) {
				taskSuccessful.Invoke(false);
			}
		}
		else {
			SetInitViewStatus("Sign Up Successful", InitView.StatusType.Successful);

			StartCoroutine(LogIn(LogInType.Native, true, (isSignUpSuccessful) => {
				if (isSignUpSuccessful) {					
					StartCoroutine(InitialiseUser(initParams, (isInitSuccessful) => {
						if (taskSuccessful != null) {
							taskSuccessful.Invoke(isInitSuccessful);
						}
					}));
				}
			}));
		}

	}

	public IEnumerator InitialiseUser(Dictionary<string, object> initParams, Action<bool> taskSuccessful = null) {
		var initialiseUserTask = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("game_InitialiseUser", initParams);

		// Wait for the task to complete
		while (!initialiseUserTask.IsFaulted && !initialiseUserTask.IsCanceled && !initialiseUserTask.IsCompleted) {
			yield return null;
		}

		// Check for errors
		if (initialiseUserTask.IsFaulted || initialiseUserTask.IsCanceled) {
			print("Parse: Failed to initialise user");
		}
		else {
			print("Parse: Successfully initialised user");

			var initTeam = (Team)initialiseUserTask.Result["team"];
			TeamManager.ActiveTeam = initTeam;
			TeamManager.ActiveTeam.Coins = initTeam.Get<int>("coins");
			TeamManager.ActiveTeam.Diamonds = initTeam.Get<int>("diamonds");
		}

		// Invoke the callback if something's listing
		if (taskSuccessful != null) {
			taskSuccessful.Invoke(!initialiseUserTask.IsFaulted && !initialiseUserTask.IsCanceled);
		}
	}

	public IEnumerator MigrateUser(Action<bool> taskSuccessful = null) {
		var migrationParams = new Dictionary<string, object> {
			{ "migrationVersion", m_migrationVersion }
		};

		var migrateUserTask = ParseCloud.CallFunctionAsync<Dictionary<string, object>>("game_MigrateUser", migrationParams);

		// Wait for the task to complete
		while (!migrateUserTask.IsFaulted && !migrateUserTask.IsCanceled && !migrateUserTask.IsCompleted) {
			yield return null;
		}

		// Check for errors
		if (migrateUserTask.IsFaulted || migrateUserTask.IsCanceled) {
			print("Parse: Failed to migrate user");
			SetInitViewStatus("Migration Failed", InitView.StatusType.Successful);
		}
		else {
			print("Parse: Successfully migrated user");
			SetInitViewStatus("Migration Successful", InitView.StatusType.Successful);
		}

		// Invoke the callback if something's listing
		if (taskSuccessful != null) {
			taskSuccessful.Invoke(!migrateUserTask.IsFaulted && !migrateUserTask.IsCanceled);
		}
	}

	void MigrateUserAndLoadTeam() {
		if (ParseUser.CurrentUser.ContainsKey("migrationVersion") && m_migrationVersion > ParseUser.CurrentUser.Get<int>("migrationVersion")) {
			StartCoroutine(MigrateUser((isMigrationSuccessful) => {
				if (isMigrationSuccessful) {
					LoadTeam();
				}
			}));
		}
		else {
			LoadTeam();
		}
	}

	public void LoadTeam() {
		StartCoroutine(TeamManager.Instance.LoadActiveTeam((isActiveTeamLoaded) => {
			if (isActiveTeamLoaded) {
				// Simulate an incomplete match that has been completed whilst the app was not open
				if (TeamManager.ActiveTeam.ContainsKey("incompleteMatch") && TeamManager.ActiveTeam.IncompleteMatch != null) {
					StartCoroutine(TeamManager.Instance.SimulateIncompleteMatch((succesfullySimulatedMatch) => {
						HandleUserLoggedIn();
					}));
				}
				else {
					HandleUserLoggedIn();
				}
			}
		}));
	}

	void HandleUserLoggedIn () {
		SetInitViewStatus("Loading Main Menu", InitView.StatusType.Successful);

		// In editor and loading from an alternative level
		if (Application.isEditor && !PlayerPrefs.GetString("CallbackLevelName", string.Empty).Equals(string.Empty)) {
			var currentLevelName = PlayerPrefs.GetString("CallbackLevelName");
			Debug.Log("Finished PARSE LOGIN. Now loading back into : " + currentLevelName);
			PlayerPrefs.DeleteKey("CallbackLevelName");
			Application.LoadLevel(currentLevelName);
		}
		else {
			Application.LoadLevel("MainMenu");
		}
	}

	public IEnumerator GetTeamWithFBUserID(string fbUserID, Action<bool, Team> taskSuccessful = null) {
		if (IsInitialized) {
			var getIdentityTask = new ParseQuery<ParseObject>("Identity")
				.WhereEqualTo("type", "Facebook")
				.WhereEqualTo("identifier", fbUserID)
				.Include("user")
				.FirstAsync();

			// Wait for the task to complete
			while (!getIdentityTask.IsFaulted && !getIdentityTask.IsCanceled && !getIdentityTask.IsCompleted) {
				yield return null;
			}

			// Check for errors
			if (getIdentityTask.IsFaulted || getIdentityTask.IsCanceled) {
				print("Parse: Failed to get identity");

				if (taskSuccessful != null) {
					taskSuccessful.Invoke(false, null);
				}
			}
			else {
				print("Parse: Got identity");

				ParseUser user = getIdentityTask.Result.Get<ParseUser>("user");

				var getTeam = new ParseQuery<Team>("Team")
					.WhereEqualTo("user", user)
					.Include("players")
					.Include("matchResults")
					.Include("playersForSale")
					.FirstAsync();

				// Wait for the task to complete
				while (!getTeam.IsFaulted && !getTeam.IsCanceled && !getTeam.IsCompleted) {
					yield return null;
				}

				// Check for errors
				if (getTeam.IsFaulted || getTeam.IsCanceled) {
					UnityEngine.Debug.LogError("Parse: Failed to get team with Facebook ID");

					if (taskSuccessful != null) {
						taskSuccessful.Invoke(false, null);
					}
				}
				else {
					if (taskSuccessful != null) {
						print("Parse: Successfully got team with Facebook ID");
						m_recoveredTeam = getTeam.Result;
						m_recoveredTeam.Coins = m_recoveredTeam.Get<int>("coins");
						m_recoveredTeam.Diamonds = m_recoveredTeam.Get<int>("diamonds");

						taskSuccessful.Invoke(!getTeam.IsFaulted && !getTeam.IsCanceled && getTeam.Result != null, getTeam.Result);
					}
				}

			}
		}
	}

	public IEnumerator LinkAccountToFB(Action<bool> taskSuccessful = null) {
		if (!ParseFacebookUtils.IsLinked(ParseUser.CurrentUser)) {
			var linkFBTask = ParseFacebookUtils.LinkAsync(ParseUser.CurrentUser, FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt);

			// Wait for the task to complete
			while (!linkFBTask.IsFaulted && !linkFBTask.IsCanceled && !linkFBTask.IsCompleted) {
				yield return null;
			}

			// Check for errors
			if (linkFBTask.IsFaulted || linkFBTask.IsCanceled) {
				print("Parse: Failed to link user to Facebook");
			}
			else {
				print("Parse: Successfully linked user to Facebook");
			}

			// Invoke the callback if something's listing
			if (taskSuccessful != null) {
				taskSuccessful.Invoke(!linkFBTask.IsFaulted && !linkFBTask.IsCanceled);
			}
		}
	}

	public IEnumerator UpdateIdentity(LogInType loginType, string identifier, Action<bool> taskSuccessful = null) {
		if (ParseUser.CurrentUser != null) {			
			var getIdentityTask = new ParseQuery<ParseObject>("Identity")
				.WhereEqualTo("user", ParseUser.CurrentUser)
				.WhereEqualTo("type", loginType.ToString())
				.FirstAsync();

			// Wait for the task to complete
			while (!getIdentityTask.IsFaulted && !getIdentityTask.IsCanceled && !getIdentityTask.IsCompleted) {
				yield return null;
			}

			// Check for errors
			if (getIdentityTask.IsFaulted || getIdentityTask.IsCanceled) {
				if (GetException(getIdentityTask).Code == ParseException.ErrorCode.ObjectNotFound) {
					var identity = new ParseObject("Identity");
					identity["type"] = loginType.ToString();
					identity["identifier"] = identifier;
					identity["login"] = DateTime.UtcNow;
					identity["user"] = ParseUser.CurrentUser;

					var newIDSave = identity.SaveAsync();
					while (!newIDSave.IsFaulted && !newIDSave.IsCanceled && !newIDSave.IsCompleted) {
						yield return null;
					}

					// Invoke the callback if something's listing
					if (taskSuccessful != null) {
						taskSuccessful.Invoke(!newIDSave.IsFaulted && !newIDSave.IsCanceled);
					}
				}
				else {
					print("Parse: Failed to get identity");
					SetInitViewStatus("Fetch User ID Failed", InitView.StatusType.Error);
				}
			}
			else {
				print("Parse: Successfully got identity");
				SetInitViewStatus("Fetch User ID Successful", InitView.StatusType.Successful);

				// Update the login date of the identity
				getIdentityTask.Result["login"] = DateTime.UtcNow;
				var updateIDSave = getIdentityTask.Result.SaveAsync();
				while (!updateIDSave.IsFaulted && !updateIDSave.IsCanceled && !updateIDSave.IsCompleted) {
					yield return null;
				}

				// Invoke the callback if something's listing
				if (taskSuccessful != null) {
					taskSuccessful.Invoke(!updateIDSave.IsFaulted && !updateIDSave.IsCanceled);
				}
				
			}
		}			
	}

	public IEnumerator FetchCurrentUserDetails(Action<bool> taskSuccessful = null) {
		if (ParseUser.CurrentUser != null) {
			var fetchUserDetailsTask = ParseUser.CurrentUser.FetchAsync();

			// Wait for the task to complete
			while (!fetchUserDetailsTask.IsFaulted && !fetchUserDetailsTask.IsCanceled && !fetchUserDetailsTask.IsCompleted) {
				yield return null;
			}

			// Check for errors
			if (fetchUserDetailsTask.IsFaulted || fetchUserDetailsTask.IsCanceled) {
				// Note: This will kick in when trying to fetch a deleted user
				print("Parse: Failed to fetch current user details");
			}
			else {
				print("Parse: Successfully fetched current user details");
				SetInitViewStatus("Fetch User Successful", InitView.StatusType.Successful);
			}

			// Invoke the callback if something's listing
			if (taskSuccessful != null) {
				taskSuccessful.Invoke(!fetchUserDetailsTask.IsFaulted && !fetchUserDetailsTask.IsCanceled);
			}
		}
	}

	public IEnumerator SaveCurrentUser(Action<bool> taskSuccessful = null) {
		if (ParseUser.CurrentUser != null) {
			var saveUserTask = ParseUser.CurrentUser.SaveAsync();
			// Wait for the task to complete
			while (!saveUserTask.IsFaulted && !saveUserTask.IsCanceled && !saveUserTask.IsCompleted) {
				yield return null;
			}

			// Check for errors
			if (saveUserTask.IsFaulted || saveUserTask.IsCanceled) {
				print("Parse: Failed to save current user");
			}
			else {
				print("Parse: Successfully saved current user");
			}

			// Invoke the callback if something's listing
			if (taskSuccessful != null) {
				taskSuccessful.Invoke(!saveUserTask.IsFaulted && !saveUserTask.IsCanceled);
			}
		}
	}

	public IEnumerator DeleteCurrentUser(Action<bool> taskSuccessful = null) {
		var deleteParams = new Dictionary<string, object> () {
			{ "activeTeamObjectID", TeamManager.ActiveTeam.ObjectId }
		};
		// Delete the user
		var deleteUserTask = ParseCloud.CallFunctionAsync<string>("game_DeleteUser", deleteParams);
		// Wait for the task to complete
		while (!deleteUserTask.IsFaulted && !deleteUserTask.IsCanceled && !deleteUserTask.IsCompleted) {
			yield return null;
		}

		// Check for errors
		if (deleteUserTask.IsFaulted || deleteUserTask.IsCanceled) {
			print("Parse: Failed to delete current user");
		}
		else {
			print("Parse: Successfully deleted current user");

			// Delete the local user data persisten file
			DeleteUserData();
			// Log out the user from parse
			ParseUser.LogOut();
		}

		// Invoke the callback if something's listing
		if (taskSuccessful != null) {
			taskSuccessful.Invoke(!deleteUserTask.IsFaulted && !deleteUserTask.IsCanceled);
		}	
	}

	public IEnumerator GetIfCurrentUserIsAdmin(Action<bool> isUserAdmin = null) {
		if (IsInitialized) {
			var getCurrentUserIsAdmin = new ParseQuery<ParseRole>("_Role")
				.WhereEqualTo("name", "Administrator")
				.WhereEqualTo("users", ParseUser.CurrentUser)
				.FirstAsync();

			// Wait for the task to complete
			while (!getCurrentUserIsAdmin.IsFaulted && !getCurrentUserIsAdmin.IsCanceled && !getCurrentUserIsAdmin.IsCompleted) {
				yield return null;
			}

			// Check for errors
			if (getCurrentUserIsAdmin.IsFaulted || getCurrentUserIsAdmin.IsCanceled) {
				print("Parse: User is not an admin");
			}
			else {
				print("Parse: User is an admin");
			}

			// Invoke the callback if something's listing
			if (isUserAdmin != null) {
				isUserAdmin.Invoke(!getCurrentUserIsAdmin.IsFaulted && !getCurrentUserIsAdmin.IsCanceled);
			}
		}
	}

	public IEnumerator RecoverTeam(Action<bool> taskSuccessful = null) {
		if (m_recoveredTeam != null) {
			TeamManager.ActiveTeam = m_recoveredTeam;
			m_recoveredTeam = null;

			// Link it to this account
			TeamManager.ActiveTeam["user"] = ParseUser.CurrentUser;
			var linkParseTeamToUserTask = TeamManager.ActiveTeam.SaveAsync();

			// Wait for the task to complete
			while (!linkParseTeamToUserTask.IsFaulted && !linkParseTeamToUserTask.IsCanceled && !linkParseTeamToUserTask.IsCompleted) {
				yield return null;
			}

			// Check for errors
			if (linkParseTeamToUserTask.IsFaulted || linkParseTeamToUserTask.IsCanceled) {
				Debug.LogError("Parse: Failed to save active team");
			}
			else {
				print("Parse: Successfully saved active team");
			}

			Application.LoadLevel("MainMenu");
		}
	}

	public IEnumerator GetCurrentUTCServerTime(Action<bool, DateTime> taskSuccessful = null) {
		var getServerTimeTask = ParseCloud.CallFunctionAsync<string>("game_GetCurrentTime", new Dictionary<string, object>());

		// Wait for the task to complete
		while (!getServerTimeTask.IsFaulted && !getServerTimeTask.IsCanceled && !getServerTimeTask.IsCompleted) {
			yield return null;
		}

		// Check for errors
		if (getServerTimeTask.IsFaulted || getServerTimeTask.IsCanceled) {
			Debug.LogError("Parse: Failed to get server time");

			if (taskSuccessful != null) {
				taskSuccessful.Invoke(false, DateTime.MinValue);
			}
		}
		else {
			// The date time is sent in miliseconds
			var currentTime = new DateTime(1970, 1, 1).AddTicks(long.Parse(getServerTimeTask.Result) * TimeSpan.TicksPerMillisecond);

			// Invokr events
			if (m_currentServerTimeChanged != null) {
				m_currentServerTimeChanged.Invoke(!getServerTimeTask.IsFaulted && !getServerTimeTask.IsCanceled, currentTime);
			}
			if (taskSuccessful != null) {
				taskSuccessful.Invoke(!getServerTimeTask.IsFaulted && !getServerTimeTask.IsCanceled, currentTime);
			}
		}
	}
		
	public void HandlePushNotifactionReceived(object sender, ParsePushNotificationEventArgs args) {
		#if UNITY_ANDROID
		AndroidJavaClass javaClass = new AndroidJavaClass("com.parse.ParsePushUnityHelper");
		AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity");
		javaClass.CallStatic("handleParsePushNotificationReceived", activityObject, args.StringPayload);
		#endif
	}

	public IEnumerator SaveCurrentInstallation() {
		ParseInstallation installation = ParseInstallation.CurrentInstallation;
		var saveInstallationTask = installation.SaveAsync();

		// Wait for the task to complete
		while (!saveInstallationTask.IsFaulted && !saveInstallationTask.IsCanceled && !saveInstallationTask.IsCompleted) {
			yield return null;
		}

		// Check for errors
		if (saveInstallationTask.IsFaulted || saveInstallationTask.IsCanceled) {
			Debug.LogError("Parse: Failed to save installation object");
		}
		else {
			print("Parse: Successfully saved installation object");

			// Assign it to the user
			if (ParseUser.CurrentUser != null) {
				ParseUser.CurrentUser["installation"] = installation;

				var saveUser = ParseUser.CurrentUser.SaveAsync();
				while (!saveUser.IsFaulted && !saveUser.IsCanceled && !saveUser.IsCompleted) {
					yield return null;
				}

				if (saveUser.IsFaulted || saveUser.IsCanceled) {
					Debug.LogError("Parse: Failed to set installation object on user and save user");
				}
				else {
					print("Parse: Saved user and set installation object on user");
				}
			}
		}
	}

	public static T GetParseObjectData<T>(ParseObject p, string key, T defaultValue) {
		if (p.ContainsKey(key)) {
			return p.Get<T>(key);
		}

		return defaultValue;
	}

	public static void BackOffAndRetryCoroutine(IEnumerator coroutine, float delayTime = 3f) {
		MonoSingleton<ParseManager>.Instance.StartCoroutine(MonoSingleton<ParseManager>.Instance.BackOffAndRertyCoroutine(coroutine, delayTime));
	}

	IEnumerator BackOffAndRertyCoroutine(IEnumerator coroutine, float delayTime = 3f) {
		StopCoroutine(coroutine);
		yield return new WaitForSeconds(delayTime);
		StartCoroutine(coroutine);
	}

	public ParseException GetException(Task t) {
		foreach (var e in t.Exception.InnerExceptions) {
			return (ParseException)e;
		}
		return null;
	}

	public static void SetInitViewStatus(string msg, InitView.StatusType statusType) {
		m_loggedIn = ParseUser.CurrentUser != null;
		if (MonoSingleton<ParseManager>.Instance.m_initView) {
			MonoSingleton<ParseManager>.Instance.m_initView.SetStatus(msg, statusType);
		}
	}

	void LoadUserData() {		
		if (File.Exists(Application.persistentDataPath + m_userInfoFilePath)) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new StringOnlyBinder();
			FileStream file = File.Open(Application.persistentDataPath + m_userInfoFilePath, FileMode.Open);
			m_userName = (string)bf.Deserialize(file);
			// A file written before the password was kept holds the name alone, which was that
			// account's password
			m_password = file.Position < file.Length ? (string)bf.Deserialize(file) : m_userName;
			file.Close();
		}
	}

	void SaveUserData() {		
		BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create (Application.persistentDataPath + m_userInfoFilePath);
		bf.Serialize(file, m_userName);
		bf.Serialize(file, m_password);
		file.Close();
	}

	public static void DeleteUserData() {		
		if (File.Exists(Application.persistentDataPath + m_userInfoFilePath)) {
			File.Delete(Application.persistentDataPath + m_userInfoFilePath);
		}
	}

	public void ReattachInitView() {
		m_initView = GameObject.Find("InitView").GetComponent<InitView>();
	}
}
