/*
 * Builds the Init scene in code: one ManagersContainer object carrying the managers that live
 * across loads, and the InitView login screen, both switched on together by the last call. Build
 * starts the Facebook SDK when it is not yet up and adds the managers in a fixed order. It fills
 * ParseManager's four key sets and its database choice, then sets the analytics, crash reporter
 * and app handler fields. The InitView is built last and handed to ParseManager before activation.
 */
using Parse;
using UnityEngine;

/// <summary>
/// The scene Init: the managers kept across loads and the login screen.
/// </summary>
public static class InitScene {
	/// <summary>
	/// The database the build is made for, as ParseManager's inspector field is saved.
	/// </summary>
	public static ParseManager.DatabaseEnvironment DatabaseEnvironment = ParseManager.DatabaseEnvironment.Staging;

	public static void Build() {
		// FB.Init runs only while the SDK reports itself uninitialised, so building the scene
		// again skips it; its callback only logs.
		if (!FB.IsInitialized) {
			FB.Init(() => Debug.Log("Facebook initialised"));
		}

		// ManagersContainer comes first, so a second copy is destroyed before its managers wake.
		GameObject managers = SceneBuilder.Create("ManagersContainer");
		managers.AddComponent<ManagersContainer>();
		ParseManager parseManager = managers.AddComponent<ParseManager>();
		SceneBuilder.Set(parseManager, "m_parseInitBehaviour", managers.AddComponent<ParseInitializeBehaviour>());
		// Each environment's key field gets values made from its prefix: "debug" gives
		// "debug-app-id" and "debug-dotnet-key".
		SetKeys(parseManager, "m_debugBelviFenKeys", "debug");
		SetKeys(parseManager, "m_stagingKeys", "staging");
		SetKeys(parseManager, "m_betaKeys", "beta");
		SetKeys(parseManager, "m_liveKeys", "live");
		// DatabaseEnvironment is read at this point, so a change to it must come before Build to
		// reach ParseManager.
		SceneBuilder.Set(parseManager, "m_databaseEnvironment", DatabaseEnvironment);
		managers.AddComponent<ConfigData>();
		managers.AddComponent<TeamManager>();
		managers.AddComponent<GameData>();
		managers.AddComponent<PlayerManager>();
		AnalyticsManager analytics = managers.AddComponent<AnalyticsManager>();
		SceneBuilder.Set(analytics, "m_stagingKey", "staging-analytics-key");
		SceneBuilder.Set(analytics, "m_betaKey", "beta-analytics-key");
		SceneBuilder.Set(analytics, "m_liveKey", "live-analytics-key");
		UnityCrashReporter crashReporter = managers.AddComponent<UnityCrashReporter>();
		SceneBuilder.Set(crashReporter, "m_stagingKey", "staging-crash-key");
		SceneBuilder.Set(crashReporter, "m_betaKey", "beta-crash-key");
		SceneBuilder.Set(crashReporter, "m_liveKey", "live-crash-key");
		managers.AddComponent<AndroidManager>();
		AppHandler appHandler = managers.AddComponent<AppHandler>();
		SceneBuilder.Set(appHandler, "m_networkCheckMinutesInterval", 1f);
		SceneBuilder.Set(appHandler, "m_checkClientValidMinutesInterval", 5f);

		InitView initView = BuildInitView();
		// This is set after BuildInitView returns, because the view only exists from then on.
		SceneBuilder.Set(parseManager, "m_initView", initView);

		SceneBuilder.Activate(managers, initView.gameObject);
	}

	/// <summary>
	/// Gets the named key object from ParseManager, writes its app id and .NET key from the
	/// environment prefix, then stores the object back into the same field, which keeps the change
	/// even if Get hands back a copy.
	/// </summary>
	static void SetKeys(ParseManager parseManager, string fieldName, string environment) {
		object keys = SceneBuilder.Get(parseManager, fieldName);
		SceneBuilder.Set(keys, "m_appID", environment + "-app-id");
		SceneBuilder.Set(keys, "m_dotNetKey", environment + "-dotnet-key");
		SceneBuilder.Set(parseManager, fieldName, keys);
	}

	static InitView BuildInitView() {
		InitView view = SceneBuilder.Add<InitView>("InitView");
		Transform root = view.transform;

		GameObject appDetails = SceneBuilder.Create("m_appDetailsContainer", root);
		GameObject login = SceneBuilder.Create("m_loginContainer", root);
		UIButton help = SceneBuilder.Button("m_helpButton", root, "Retry");
		SceneBuilder.Set(view, "m_appDetailsContainer", appDetails);
		SceneBuilder.Set(view, "m_loginContainer", login);
		SceneBuilder.Set(view, "m_helpButton", help);
		// The true argument lets GetComponentInChildren also find the label on an inactive child.
		SceneBuilder.Set(view, "m_helpButtonLabel", help.GetComponentInChildren<UILabel>(true));
		SceneBuilder.Set(view, "m_versionIDLabel", SceneBuilder.Label("m_versionIDLabel", appDetails.transform));
		SceneBuilder.Set(view, "m_DBEnvironment", SceneBuilder.Label("m_DBEnvironment", appDetails.transform));
		SceneBuilder.Set(view, "m_nativeLoginButton", SceneBuilder.Button("m_nativeLoginButton", login.transform, "Play"));
		SceneBuilder.Set(view, "m_FBLoginButton", SceneBuilder.Button("m_FBLoginButton", login.transform, "Facebook"));
		SceneBuilder.Set(view, "m_progressText", SceneBuilder.Label("m_progressText", root, "Connecting..."));
		SceneBuilder.AutoWire(view);

		// As the scene is saved: waiting for the connection, no buttons yet.
		help.gameObject.SetActive(false);
		login.SetActive(false);
		return view;
	}
}
