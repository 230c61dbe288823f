/*
 * Keeps game-wide settings and data on one persistent instance. Awake registers the first copy,
 * destroys any later duplicate, sets the physics step and frame rate, and caches screen size, DPI
 * and native resolution. Most static accessors read through Instance, and the screen ones fall
 * back to live Screen values when no instance exists. Shot inputs flow from InitCurrentActionInput
 * to SaveCurrentActionInput, then into PlayerPrefs as a JSON array of at most twenty; each current
 * input can be uploaded once as a Parse object. It also loads chance JSON lists on demand,
 * collects colour-tagged log text, and switches scenes and resolutions.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using Parse;

public class GameData : MonoBehaviour
{
    #region Constants
    public static readonly Vector3 GOAL_CENTER_BASE = new Vector3(52.0f, 0, 0);
    /// <summary>
    /// Equals 1/60 as a float, one frame at the 60 fps target set in Awake.
    /// </summary>
    public const float FRAME_DELTA = 0.016666668f;

    public const float BALL_START_Y = 0.165f;
    public const float SLOW_MOTION_TIME_SCALE = 0.2f;
    /// <summary>
    /// Base physics step; SetTimeScale multiplies it by the time scale.
    /// </summary>
    public const float FIXED_DELTA_TIME = 0.02f;
    private const int APP_TARGET_FRAMERATE = 60;
    /// <summary>
    /// Cap for the stored list; SaveActionInputsToPrefs drops the oldest entries beyond it.
    /// </summary>
    private const int MAX_SAVED_ACTION_INPUTS = 20;

    public const string SCENE_NAME_INIT_LEVEL = "Init";
    public const string SCENE_NAME_MAIN_LEVEL = "MainMenu";
    public const string SCENE_NAME_MATCHCHANCE_LEVEL = "MatchChanceScene";
    public const string SCENE_NAME_FLICK_TEST_LEVEL = "FlickTest";
    public const string SCENE_NAME_DEBUG = "DebugTestScene";
    public const string SCENE_NAME_DAY_STADIUM_LEVEL = "RP_home_Day";
    public const string SCENE_NAME_TUTORIAL = "TutorialChanceScene";

    public const float MIN_KIT_COLOUR_SATURATION = 0.0f;
    public const float MAX_KIT_COLOUR_SATURATION = 0.9f;
    public const float MIN_KIT_COLOUR_BRIGHTNESS = 0.2f;
    public const float MAX_KIT_COLOUR_BRIGHTNESS = 0.85f;

    public const string TUTORIAL_DEFAULT_CHANCE = "TUT_Warmup_Penalty";
    public const int TUTORIAL_DEFAULT_ATTEMPTS = 3;

    /// <summary>
    /// Upper bound on the factor SetToLowerRes applies to the cached screen size.
    /// </summary>
    [SerializeField]
    private float                               m_resolutionPercentage                  = 0.75f;

    //Stadiums
    private string[] m_stadium_level_names = new string[] { GameData.SCENE_NAME_DAY_STADIUM_LEVEL
                                                           , "RP_home_Night"
                                                          };
    #endregion

    #region Enums

    public enum MatchType : int{
        Ladder,
        Cup
    };

    #endregion

    #region Properties
    private MatchType m_currentMatchType;
    public MatchType CurrentMatchType
    {
        set { m_currentMatchType = value; }
        get { return m_currentMatchType; }
    }
    
    // competiton ID
    public string FixtureID{ get; set; }

    private Resolution m_nativeResolution;
    private UserActionInput m_current_action_input;
    public static UserActionInput CurrentActionInput
    {
        get { return Instance != null ? Instance.m_current_action_input : null; }
    }

    /// <summary>
    /// Marks that the list already holds the PlayerPrefs entries, so SaveActionInputsToPrefs does
    /// not prepend them a second time.
    /// </summary>
    private bool m_updated_action_inputs_from_prefs = false;

    private List<int> m_chance_ordering_list;
    public static bool isChancePaused = false;

    [SerializeField]
    private List<UserActionInput> m_user_action_inputs = new List<UserActionInput>();

    private MatchChanceJSONDataList m_tutorial_chance_json_list = new MatchChanceJSONDataList();

    private MatchChanceJSONDataList m_match_chance_json_list = new MatchChanceJSONDataList();

    public MatchChanceJSONDataList match_chance_json_list
    {
        get { return m_match_chance_json_list; }
    }

    public MatchChanceJSONDataList tutorial_chance_json_list
    {
        get { return m_tutorial_chance_json_list; }
    }

    /// <summary>
    /// InitCurrentActionInput, SubmitCurrentActionInputToServer and the current input's
    /// OnShotDataAdded event invoke these static callbacks.
    /// </summary>
    public static Action CurrentActionInputInitialised { get; set; }
    public static Action CurrentActionSubmittedToServer { get; set; }
    public static Action CurrentActionShotDataAdded { get; set; }

    public static List<UserActionInput> UserActionInputsList
    {
        get { return Instance.m_user_action_inputs; }
    }

    /// <summary>
    /// Does nothing when no instance exists. The old input is unsubscribed before it is replaced,
    /// so it stops forwarding shot events. With no argument a fresh UserActionInput is created, and
    /// listeners are told afterwards.
    /// </summary>
    public static void InitCurrentActionInput(UserActionInput new_input_state = null)
    {
        if (Instance != null)
        {
            if (Instance.m_current_action_input != null)
            {
                Instance.m_current_action_input.OnShotDataAdded -= ActionInputShotDataAdded;
            }

            Instance.m_current_action_input = new_input_state != null ? new_input_state : new UserActionInput();
            Instance.m_current_action_input.OnShotDataAdded += ActionInputShotDataAdded;

            if(CurrentActionInputInitialised != null)
            {
                CurrentActionInputInitialised();
            }
        }
    }

    /// <summary>
    /// Relays the current input's OnShotDataAdded event to the static CurrentActionShotDataAdded
    /// callback.
    /// </summary>
    private static void ActionInputShotDataAdded()
    {
        if(CurrentActionShotDataAdded != null)
        {
            CurrentActionShotDataAdded();
        }
    }

    /// <summary>
    /// Appends the current input object to the in-memory list only; nothing reaches PlayerPrefs
    /// until SaveActionInputsToPrefs.
    /// </summary>
    public static void SaveCurrentActionInput()
    {
        if (Instance != null)
        {
            Instance.m_user_action_inputs.Add(Instance.m_current_action_input);
        }
    }

    /// <summary>
    /// Replaces the in-memory list with the stored one, discarding entries not yet saved, and marks
    /// it merged. Needs a loaded instance.
    /// </summary>
    public static void UpdateActionInputsFromPrefs()
    {
        Instance.m_user_action_inputs = GetActionInputsFromPrefs();
        Instance.m_updated_action_inputs_from_prefs = true;
    }

    public static void SaveActionInputsToPrefs()
    {
        // On the first save, stored entries are put in front of this session's, so the list stays
        // oldest first.
        if (!Instance.m_updated_action_inputs_from_prefs)
        {
            Instance.m_user_action_inputs.InsertRange(0, GetActionInputsFromPrefs());
            Instance.m_updated_action_inputs_from_prefs = true;
        }

        // make sure the data we're saving isn't too big (way too slow to save when too big!)
        if (Instance.m_user_action_inputs.Count > MAX_SAVED_ACTION_INPUTS)
        {
            Instance.m_user_action_inputs.RemoveRange(0, Instance.m_user_action_inputs.Count - MAX_SAVED_ACTION_INPUTS);
        }

        JSONArray user_action_arr = new JSONArray();

        foreach (UserActionInput ual in Instance.m_user_action_inputs)
        {
            user_action_arr.Add(ual.ExportData());
        }

        string data = user_action_arr.ToString();
        PlayerPrefs.SetString("WRF_UserActionInputs", data);
    }

    private static List<UserActionInput> GetActionInputsFromPrefs()
    {
        // With nothing stored, the empty default array yields an empty list.
        string s = PlayerPrefs.GetString("WRF_UserActionInputs", "[]");
        JSONArray a = JSONArray.Parse(s);

        List<UserActionInput> arr = new List<UserActionInput>();
        foreach (var item in a)
        {
            arr.Add(new UserActionInput(item.Obj));
        }

        return arr;
    }

    public static void SubmitCurrentActionInputToServer()
    {
        // Uploads each input at most once, via its m_submittedToServer flag.
        if (CurrentActionInput == null || CurrentActionInput.m_submittedToServer)
            return;

        string export = CurrentActionInput.ExportData().ToString();

        Debug.Log("Export shot data : " + export);

        ParseObject shot_object = new ParseObject("UserShotUploads");
        shot_object["shotJsonData"] = export;
        // The save task is not waited on; the flag is set and listeners are told as soon as the
        // request starts.
        shot_object.SaveAsync();

        CurrentActionInput.m_submittedToServer = true;

        if (CurrentActionSubmittedToServer != null)
        {
            CurrentActionSubmittedToServer();
        }
    }

    /// <summary>
    /// Loads the tutorial list on first use, recreating it if null, and returns null for an unknown
    /// name.
    /// </summary>
    public JSONObject GetTutorialChanceDataByName(string chance_name)
    {
        if (m_tutorial_chance_json_list == null)
        {
            m_tutorial_chance_json_list = new MatchChanceJSONDataList();
        }
        if (!m_tutorial_chance_json_list.isDataLoaded)
        {
            m_tutorial_chance_json_list.LoadData("TutorialChanceJSONFiles");
        }
        if (!m_tutorial_chance_json_list.HasData(chance_name))
        {
            return null;
        }
        return m_tutorial_chance_json_list.GetJSONData(chance_name).base_data;
    }

    /// <summary>
    /// Does not load the match list itself; SetupChanceJSONDataLists, as called by
    /// PlayInitMatchChance, must have loaded it first.
    /// </summary>
    public JSONObject GetMatchChanceDataByName(string chance_name)
    {
        if (!match_chance_json_list.HasData(chance_name))
        {
            return null;
        }
        return match_chance_json_list.GetJSONData(chance_name).base_data;
    }

    #endregion

    #region Members

    private static GameData m_Instance = null;

    public static GameData Instance
    {
        get { return m_Instance; }
    }

    public static MATCH_STADIUM StadiumID { get; set; }

    /// <summary>
    /// The screen getters return sizes cached in Awake, so they keep the startup values after a
    /// resolution change. Without an instance they read Screen directly.
    /// </summary>
    public static float ScreenWidth
    {
        get { return Instance != null ? Instance.m_screen_width : Screen.width; }
    }

    public static float ScreenHeight
    {
        get { return Instance != null ? Instance.m_screen_height : Screen.height; }
    }

    public static float ScreenDPI
    {
        get { return Instance != null ? Instance.m_screen_dpi : GetScreenDPI();  }
    }

    public static float ScreenHeightInches
    {
        // Height in inches is pixels over DPI: 1536 pixels at 320 DPI gives 4.8.
        get { return Instance != null ? Instance.m_screen_height / Instance.m_screen_dpi : Screen.height / GetScreenDPI(); }
    }

    private float m_screen_width;
    private float m_screen_height;
    /// <summary>
    /// Stands until Awake replaces it with GetScreenDPI's value.
    /// </summary>
    private float m_screen_dpi = 200; // default to a low dpi if not set

    /// <summary>
    /// Static buffer written by HandleLog and Log and read through DebugLogText; ClearLog empties
    /// it.
    /// </summary>
    private static StringWriter m_debug_log_string = new StringWriter();
    
    public static string DebugLogText
    {
        get { return m_debug_log_string.ToString(); }
    }
    
    private static int m_debug_line_count = 0;

    private static bool DEBUG_MODE = false;
    public static bool IsDebugMode
    {
        get { return DEBUG_MODE; }
        // Enabling writes an error-level entry, which HandleLog tags red when the console is
        // active.
        set
        {
            DEBUG_MODE = value;
            if(DEBUG_MODE)
            {
                Debug.LogError("DEBUG_MODE_ENABLED");
            }
        }
    }

    private static bool METHOD_CACHE_MODE = false;
    public static bool IS_METHOD_CACHE_MODE
    {
        get { return METHOD_CACHE_MODE; }
        set { METHOD_CACHE_MODE = value; }
    }

    /// <summary>
    /// Must be true before Awake for Unity log messages to reach the buffer; Log checks it on each
    /// call.
    /// </summary>
    private static bool CONSOLE_ACTIVE = false;
    public static bool ConsoleActive
    {
        get { return CONSOLE_ACTIVE; }
        set { CONSOLE_ACTIVE = value; }
    }

    private static bool POST_EFFECTS = true;
    public static bool IsPostEffects
    {
        get { return POST_EFFECTS; }
        set { POST_EFFECTS = value; }
    }
    
    public static Action LogTextChanged { get; set; }

    public static void CheckInstance()
    {
        if (Instance == null)
        {
            Debug.LogError("Requesting GameData instance but none is loaded.");
        }
    }


    /// <summary>
    /// Indexes the stadium name array by the enum's integer value, so that array's order must
    /// follow the enum. Values outside 0 and 1 throw IndexOutOfRangeException.
    /// </summary>
    public string GetStadiumSceneName(MATCH_STADIUM stadium)
    {
        return Instance.m_stadium_level_names[(int)stadium];
    }

    /// <summary>
    /// Seconds left during which Escape is ignored after the on-screen keyboard closes.
    /// </summary>
    static float m_android_keyboard_lock = 0;

    /// <summary>
    /// Unity event - one-time setup part 1
    /// </summary>
    void Awake()
	{	
		// A later copy destroys itself before touching any global setting, leaving the first
		// instance in charge.
		if(m_Instance != null)
		{
			Debug.LogWarning("only one GameData is allowed, destroying " + gameObject.name);
			Destroy(gameObject);
            return;
		}

        // The log callback is registered only if the console flag is already set here.
        if (CONSOLE_ACTIVE)
        {
            Application.RegisterLogCallback(HandleLog);
        }
        
        m_Instance = this;

		// Setup the frame step
		Time.fixedDeltaTime = FIXED_DELTA_TIME;
		Time.timeScale = 1;

		// Set target framerate
		Application.targetFrameRate = APP_TARGET_FRAMERATE;

		// Keeps the instance across scene loads, so the static accessors keep working in later
		// scenes.
		DontDestroyOnLoad (Instance);

		m_screen_width = Screen.width;
		m_screen_height = Screen.height;
		
		m_screen_dpi = GetScreenDPI();

		// Recorded for SetToNativeRes to restore later.
		m_nativeResolution = Screen.currentResolution;
	}

	/// <summary>
	/// Gets the device screen dpi.
	/// </summary>
	/// <returns>The screen DPI.</returns>
	private static float GetScreenDPI()
	{
		// Screen.dpi is 0 when the platform cannot report it. Then the editor uses 90 and devices
		// guess from pixel height: 600 pixels gives 320, 1200 gives 500.
		if (Screen.dpi > 0)
		{
			return Screen.dpi;
		}
		else if (Application.isEditor)
		{
			// in the editor, use a fixed DPI
			return 90;
		}
		else if (Screen.height < 480)
		{ 
			// set the other DPIs based on heights that we think targets first generation iphone screens
			return 250;
		}
		else if (Screen.height < 750)
		{
			return 320;
		}
		else if (Screen.height < 1100)
		{
			return 440;
		}
		
		return 500;
	}

    /// <summary>
    /// Unity event - per frame update
    /// </summary>
    void Update()
	{
		// While the keyboard is visible, a 0.3 s lockout is renewed. Escape quits only once that
		// lockout has run out, or when the keyboard was never shown.
		if (TouchScreenKeyboard.visible) 
		{
			m_android_keyboard_lock = 0.3f;
		}
		else if (m_android_keyboard_lock > 0)
		{
			m_android_keyboard_lock -= Time.deltaTime;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) && m_android_keyboard_lock <= 0)
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Each list loads only once; later calls leave loaded data alone.
	/// </summary>
	public void SetupChanceJSONDataLists()
	{
		if(!m_match_chance_json_list.isDataLoaded)
		{
			m_match_chance_json_list.LoadData("ChanceJSONFiles");
		}
		
		if (!m_tutorial_chance_json_list.isDataLoaded)
		{
			m_tutorial_chance_json_list.LoadData("TutorialChanceJSONFiles");
		}
	}

    /// <summary>
    /// The physics step shrinks with time scale, so physics updates as often per real second: 0.2
    /// gives a 0.004 s step. At 0 the step is left unchanged. Returns true in every case.
    /// </summary>
    public static bool SetTimeScale(float timeScale, bool bForce = true)
    {
        if (timeScale == Time.timeScale)
            return true;
        Time.timeScale = timeScale;

        if (timeScale > 0)
            Time.fixedDeltaTime = FIXED_DELTA_TIME * timeScale;
        return true;
    }

	
	/// <summary>
	/// Drops messages containing "External Call" and tags errors red, warnings yellow and every
	/// other type white. It then notifies LogTextChanged.
	/// </summary>
	private void HandleLog(string logString, string stackTrace, LogType type)
    {
		if (logString.Contains("External Call"))
		{
			return;
		}
		
        string color_string = string.Empty;
        switch (type)
        {
            case LogType.Error:
                color_string = "[ff0000]";
                break;
            case LogType.Warning:
                color_string = "[ffff00]";
                break;
            default:
                color_string = "[ffffff]";
                break;
        }

        m_debug_log_string.WriteLine(color_string + type + " - " + logString);
        ++m_debug_line_count;

        if (LogTextChanged != null)
        {
            LogTextChanged();
        }
    }

	
	/// <summary>
	/// Ignored unless the console is active; custom lines are tagged yellow.
	/// </summary>
	public static void Log(string log_message)
	{
		if (CONSOLE_ACTIVE)
		{
	        string color_string = "[ffff00]";
	        m_debug_log_string.WriteLine(color_string + "Custom - " + log_message);
	        ++m_debug_line_count;
	       
	        if (LogTextChanged != null)
	        {
	            LogTextChanged();
	        }
		}
    }
    
    public static void ClearLog()
    {
        // Setting the builder length to zero empties the shared buffer in place.
        m_debug_log_string.GetStringBuilder().Length = 0;
        m_debug_line_count = 0;
    }
    
    public void ReturnToMainMenuScene()
    {
        Application.LoadLevel(GameData.SCENE_NAME_MAIN_LEVEL);
    }
    
    /// <summary>
    /// Waits a frame at a time until the level can be loaded, then waits for the asynchronous load
    /// to finish.
    /// </summary>
    private IEnumerator LoadLevel(string level_name)
    {
        while (!Application.CanStreamedLevelBeLoaded(level_name))
        {
			yield return false;
        }

        yield return Application.LoadLevelAsync(level_name);
		yield return true;
    }

    public void PlayShootPracticeScene()
    {
        Application.LoadLevel(GameData.SCENE_NAME_FLICK_TEST_LEVEL);
    }

    public void PlayInitMatchChance(int jsonNumber)
    {
        // Chance lists are loaded before the scene switch.
        GameData.Instance.SetupChanceJSONDataLists();
        Application.LoadLevel(GameData.SCENE_NAME_MATCHCHANCE_LEVEL);
    }

    public static void SetToNativeRes()
    {
        // Switches to fullscreen at the resolution cached in Awake, with the 60 Hz target as
        // refresh rate.
        Screen.SetResolution(Instance.m_nativeResolution.width, Instance.m_nativeResolution.height, true, APP_TARGET_FRAMERATE);
    }

    public static void SetToLowerRes()
    {
        // The factor is the smaller of m_resolutionPercentage and 1024 over the cached height:
        // 1920 x 1080 gives min(0.75, 0.948), so 1440 x 810. Because the sizes are cached,
        // repeated calls do not compound.
        float targetHeight = 1024.0f;
        float ratio = targetHeight / ScreenHeight;
        float scaler = System.Math.Min(Instance.m_resolutionPercentage, ratio);
        Screen.SetResolution((int)(ScreenWidth * scaler), (int)(ScreenHeight * scaler), true, APP_TARGET_FRAMERATE);
    }
    #endregion
}
