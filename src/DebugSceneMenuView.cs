/*
 * Debug scene controller for trying match chances and tuning the shooting graph. Start wires the
 * buttons and stat sliders, seeds their values, builds one button per chance name and shows the
 * server's graph ranges. Picking a chance hides the menu and asks MatchChanceManager to import it.
 * Its MatchChanceLoaded event unmasks the background and plays the chance, and MatchChanceFinished
 * brings back the end view with Replay. The curves have two sources, toggled by the graph button:
 * in normal mode the player-skill slider interpolates them between config min/max values; in graph
 * edit mode four sliders set the power and precision X offset and scale directly.
 */
using UnityEngine;

public class DebugSceneMenuView : MonoBehaviour
{
    [SerializeField] private UILabel m_HeadingLabel;
    [SerializeField] private UILabel m_SwitchModeButtonLabel;
    [SerializeField] private UILabel m_powerGraphServerValues;
    [SerializeField] private UILabel m_precisionGraphServerValues;
    [SerializeField] private UIButton m_backToMainMenuButton;
    [SerializeField] private UIButton m_PickChanceButton;
    [SerializeField] private UIButton m_ReplayButton;
    [SerializeField] private UIButton m_refreshConfigData;
    [SerializeField] private UIButton m_graphSkillButton;
    [SerializeField] private GuiStatSettingView m_goalie_skill_stat;
    [SerializeField] private GuiStatSettingView m_shooting_player_stat;
    [SerializeField] private GuiStatSettingView m_power_curve_x_offset;
    [SerializeField] private GuiStatSettingView m_power_curve_x_scale;
    [SerializeField] private GuiStatSettingView m_precision_curve_x_offset;
    [SerializeField] private GuiStatSettingView m_precision_curve_x_scale;
    [SerializeField] private Transform m_chanceNamesGridContainer;
    [SerializeField] private GameObject m_chanceButtonPrefab;
    [SerializeField] private GameObject m_submitShotDataButton;
    [SerializeField] private UIScrollView m_chanceButtonsScrollView;
    [SerializeField] private MatchChanceManager m_matchChanceManager;
    [SerializeField] private TweenPosition m_ChancesListTween;
    [SerializeField] private TweenPosition m_StatsContainerTween;
    [SerializeField] private TweenPosition m_menuButtonsTween;
    [SerializeField] private GameObject m_chanceSelectionMenuContainer;

    /// <summary>
    /// Whether the chance list is showing instead of the console; flipped by PickChanceButtonPress
    /// and passed to the list tween.
    /// </summary>
    private bool m_consoleVisible;
    /// <summary>
    /// True while the four curve sliders drive the graph instead of the player-skill slider; also
    /// forces the flick controller to use the skill graph.
    /// </summary>
    private bool m_inGraphEditMode;

    private void Start()
    {
        m_matchChanceManager.MatchChanceLoaded += MatchChanceLoaded;
        m_matchChanceManager.MatchChanceFinished += MatchChanceFinished;
        m_goalie_skill_stat.StatChangedEvent += GoalieSkillChanged;
        m_shooting_player_stat.StatChangedEvent += PlayerSkillChanged;
        EventDelegate.Add(m_backToMainMenuButton.onClick, HandleMainMenuButtonPress);
        EventDelegate.Add(m_ReplayButton.onClick, ReplayButtonPress);
        EventDelegate.Add(m_PickChanceButton.onClick, PickChanceButtonPress);
        EventDelegate.Add(m_refreshConfigData.onClick, RefreshConfigData);
        EventDelegate.Add(m_graphSkillButton.onClick, GraphSkillButtonPressed);

        m_goalie_skill_stat.Value = Goalie.Instance.m_skill_level;
        m_shooting_player_stat.Value = 20;

        m_power_curve_x_offset.Value = 0.0f;
        m_power_curve_x_scale.Value = 2.0f;
        m_precision_curve_x_offset.Value = 0.0f;
        m_precision_curve_x_scale.Value = 2.0f;

        m_power_curve_x_offset.StatChangedEvent += SetLatestGraphOverrideValues;
        m_power_curve_x_scale.StatChangedEvent += SetLatestGraphOverrideValues;
        m_precision_curve_x_offset.StatChangedEvent += SetLatestGraphOverrideValues;
        m_precision_curve_x_scale.StatChangedEvent += SetLatestGraphOverrideValues;

        // Must run before SetupChanceButtons, which reads the chance names from
        // match_chance_json_list.
        GameData.Instance.SetupChanceJSONDataLists();
        StartCoroutine(SetupChanceButtons());
        // With edit mode off this shows the skill slider and applies its curves through
        // PlayerSkillChanged.
        SetStatsControllerButtonsView(m_inGraphEditMode);
        SetLatestServerDataValues();
    }

    /// <summary>
    /// Pushes the four manual slider values into the shooting graph; called on any of their changes
    /// and when edit mode is entered.
    /// </summary>
    void SetLatestGraphOverrideValues()
    {
        m_matchChanceManager.m_flick_controller.m_shooting_graph.SetCurveOffsetX("POWER", m_power_curve_x_offset.Value);
        m_matchChanceManager.m_flick_controller.m_shooting_graph.SetCurveScaleX("POWER", m_power_curve_x_scale.Value);
        m_matchChanceManager.m_flick_controller.m_shooting_graph.SetCurveOffsetX("PRECISION", m_precision_curve_x_offset.Value);
        m_matchChanceManager.m_flick_controller.m_shooting_graph.SetCurveScaleX("PRECISION", m_precision_curve_x_scale.Value);
    }

    /// <summary>
    /// Shows the config min/max offset and scale ranges that PlayerSkillChanged interpolates
    /// between; a missing key reads as the 0 fallback given here.
    /// </summary>
    void SetLatestServerDataValues()
    {
        m_precisionGraphServerValues.text =
            "Prec: off[" + ConfigData.GetMC<float>("precisionGraphOffsetMin", 0.0f) +
            " , " + ConfigData.GetMC<float>("precisionGraphOffsetMax", 0.0f) +
            "] Scale[" + ConfigData.GetMC<float>("precisionGraphScaleMin", 0.0f) +
            " , " + ConfigData.GetMC<float>("precisionGraphScaleMax", 0.0f) + "]";

        m_powerGraphServerValues.text =
            "Power: off[" + ConfigData.GetMC<float>("powerGraphOffsetMin", 0.0f) +
            " , " + ConfigData.GetMC<float>("powerGraphOffsetMax", 0.0f) +
            "] Scale[" + ConfigData.GetMC<float>("powerGraphScaleMin", 0.0f) +
            " , " + ConfigData.GetMC<float>("powerGraphScaleMax", 0.0f) + "]";
    }

    /// <summary>
    /// Builds one active copy of the hidden template button per chance name, stacked down the grid,
    /// then resets the scroll view.
    /// </summary>
    System.Collections.IEnumerator SetupChanceButtons()
    {
        // The template stays inactive so only the clones show as list entries.
        m_chanceButtonPrefab.SetActive(false);
        int chance_idx = 0;
        foreach (var chanceName in GameData.Instance.match_chance_json_list.GetKeys())
        {
            GameObject chanceNameObj = (GameObject)Object.Instantiate(m_chanceButtonPrefab);
            chanceNameObj.SetActive(true);
            chanceNameObj.transform.parent = m_chanceNamesGridContainer;
            chanceNameObj.transform.localScale = Vector3.one;

            var button_view = chanceNameObj.GetComponent<ChanceNameButtonView>();
            button_view.ChanceName = chanceName;
            button_view.ButtonPressedCallback += PlayMatchChance;

            const int button_height = 55; //< pixels - Must match prefab height setting!
            const int button_spacing = 10; //< pixels
            UISprite sprite_ref = chanceNameObj.GetComponent<UISprite>();
            // Each button's top sits 10 px below the previous slot and its bottom 55 px down, so
            // index 0 spans -10 to -55 and index 1 spans -65 to -110, giving 45 px high buttons on
            // a 55 px pitch.
            sprite_ref.topAnchor.absolute = -button_spacing - (chance_idx * button_height);
            sprite_ref.bottomAnchor.absolute = -button_height - (chance_idx * button_height);
            EventDelegate.Add(chanceNameObj.GetComponent<UIButton>().onClick, button_view.ChanceButtonPressed);
            chance_idx++;
        }
        // Each yield waits one frame, so the scroll view resets three frames later, after the new
        // anchors have had frames to update.
        yield return false;
        yield return false;
        yield return false;
        m_chanceButtonsScrollView.ResetPosition();
    }

    /// <summary>
    /// Button callback: hides the selection menu without touching the mask, then imports the chance
    /// by name; playback starts when MatchChanceLoaded fires.
    /// </summary>
    void PlayMatchChance(string chance_name)
    {
        ToggleMainMenuView(false, false);
        m_matchChanceManager.ImportMatchChance(GameData.Instance.GetMatchChanceDataByName(chance_name));
    }

    void MatchChanceLoaded()
    {
        BackgroundMask.MaskToAmount(0.0f, 0.5f);
        PlayChance();
    }

    /// <summary>
    /// The skill override is only set when the chance has a human player.
    /// </summary>
    private void PlayChance()
    {
        if (m_matchChanceManager.m_human_player != null)
        {
            m_matchChanceManager.m_human_player.DebugSkill = m_shooting_player_stat.ValueInt;
        }

        m_matchChanceManager.m_flick_controller.m_force_use_skill_graph = m_inGraphEditMode;
        m_matchChanceManager.PlayChance();
        Debug.Log("*** Playing Match Chance ***");
    }

    void MatchChanceFinished(bool goal_scored)
    {
        Debug.Log("Goal Score : " + goal_scored);
        StartCoroutine(MenuResetAfterChanceFinished());
    }

    /// <summary>
    /// Masks the background fully over 2 s, and after 0.5 s shows the end view with Replay and Pick
    /// Chance buttons.
    /// </summary>
    System.Collections.IEnumerator MenuResetAfterChanceFinished()
    {
        BackgroundMask.MaskToAmount(1.0f, 2.0f);
        yield return new WaitForSeconds(0.5f);
        ToggleChanceEndView(true, false);
    }

    void HandleMainMenuButtonPress()
    {
        UIButton.current.enabled = false; //< So we can't press it more than once
        Application.LoadLevel("MainMenu");
    }

    void GoalieSkillChanged()
    {
        Goalie.Instance.m_skill_level = m_goalie_skill_stat.ValueInt;
    }

    void PlayerSkillChanged()
    {
        // Slider value as a 0..1 fraction; Mathf.Lerp clamps it, so values above 100 act as 100.
        // At 20, if GetMC returns the fallbacks given here, power offset is -0.5 + (0.7 - -0.5) *
        // 0.2 = -0.26.
        float player_skill = (float)m_shooting_player_stat.ValueInt / 100.0f;
        m_matchChanceManager.m_flick_controller.m_shooting_graph.SetCurveOffsetX("POWER", Mathf.Lerp(ConfigData.GetMC<float>("powerGraphOffsetMin", -0.5f), ConfigData.GetMC<float>("powerGraphOffsetMax", 0.7f), player_skill));
        m_matchChanceManager.m_flick_controller.m_shooting_graph.SetCurveScaleX("POWER", Mathf.Lerp(ConfigData.GetMC<float>("powerGraphScaleMin", 2.0f), ConfigData.GetMC<float>("powerGraphScaleMax", 2.0f), player_skill));
        m_matchChanceManager.m_flick_controller.m_shooting_graph.SetCurveOffsetX("PRECISION", Mathf.Lerp(ConfigData.GetMC<float>("precisionGraphOffsetMin", -0.2f), ConfigData.GetMC<float>("precisionGraphOffsetMax", -1.4f), player_skill));
        m_matchChanceManager.m_flick_controller.m_shooting_graph.SetCurveScaleX("PRECISION", Mathf.Lerp(ConfigData.GetMC<float>("precisionGraphScaleMin", 2.0f), ConfigData.GetMC<float>("precisionGraphScaleMax", 2.0f), player_skill));
    }

    /// <summary>
    /// Flips between the chance list and the console; showing the list goes through the end view,
    /// hiding it returns to the main menu view, both without changing the mask.
    /// </summary>
    void PickChanceButtonPress()
    {
        m_consoleVisible = !m_consoleVisible;
        m_SwitchModeButtonLabel.text = m_consoleVisible ? "Pick Chance" : "Show Console";

        if (m_consoleVisible)
        {
            ToggleChanceEndView(true, false);
        }
        else
        {
            ToggleMainMenuView(true, false);
        }

        m_ChancesListTween.Play(m_consoleVisible);
    }

    void RefreshConfigData()
    {
        // Reloads config, then refreshes the displayed server ranges; curves already applied are
        // left until a slider changes.
        ConfigData.RefreshConfigData();
        SetLatestServerDataValues();
    }

    void ReplayButtonPress()
    {
        // Replays the last imported chance and hides the end view, fading the mask out.
        PlayChance();
        ToggleChanceEndView(false, true);
    }

    void GraphSkillButtonPressed()
    {
        m_inGraphEditMode = !m_inGraphEditMode;
        SetStatsControllerButtonsView(m_inGraphEditMode);
    }

    /// <summary>
    /// Shows only the controls for the active mode and reapplies that mode's curves, so the graph
    /// matches the visible sliders after every switch.
    /// </summary>
    void SetStatsControllerButtonsView(bool in_graph_edit_mode)
    {
        NGUITools.SetActiveSelf(m_shooting_player_stat.gameObject, !in_graph_edit_mode);
        NGUITools.SetActiveSelf(m_power_curve_x_offset.gameObject, in_graph_edit_mode);
        NGUITools.SetActiveSelf(m_power_curve_x_scale.gameObject, in_graph_edit_mode);
        NGUITools.SetActiveSelf(m_precision_curve_x_offset.gameObject, in_graph_edit_mode);
        NGUITools.SetActiveSelf(m_precision_curve_x_scale.gameObject, in_graph_edit_mode);

        if (in_graph_edit_mode)
        {
            SetLatestGraphOverrideValues();
        }
        else
        {
            PlayerSkillChanged();
        }
    }

    /// <summary>
    /// Shared with ToggleChanceEndView: both set the selection container; this one hides Replay
    /// when shown and sets the mode label.
    /// </summary>
    void ToggleMainMenuView(bool state, bool include_background_mask = true)
    {
        if (include_background_mask)
        {
            BackgroundMask.MaskToAmount(state ? 1.0f : 0.0f, 1.0f);
        }

        NGUITools.SetActiveSelf(m_chanceSelectionMenuContainer, state);
        if (state)
        {
            NGUITools.SetActiveSelf(m_ReplayButton.gameObject, false);
        }

        m_SwitchModeButtonLabel.text = state ? "Show Graph Stats" : "Pick Chance";
    }

    /// <summary>
    /// Showing this view reveals Replay and Pick Chance; hiding it leaves both buttons as they
    /// were.
    /// </summary>
    void ToggleChanceEndView(bool state, bool include_background_mask = true)
    {
        if (include_background_mask)
        {
            BackgroundMask.MaskToAmount(state ? 1.0f : 0.0f, 1.0f);
        }

        NGUITools.SetActiveSelf(m_chanceSelectionMenuContainer, state);
        if (state)
        {
            NGUITools.SetActiveSelf(m_ReplayButton.gameObject, true);
            NGUITools.SetActiveSelf(m_PickChanceButton.gameObject, true);
        }
    }

    /// <summary>
    /// Mirrors every subscription made in Start.
    /// </summary>
    void OnDestroy()
    {
        EventDelegate.Remove(m_backToMainMenuButton.onClick, HandleMainMenuButtonPress);
        EventDelegate.Remove(m_ReplayButton.onClick, ReplayButtonPress);
        EventDelegate.Remove(m_PickChanceButton.onClick, PickChanceButtonPress);
        EventDelegate.Remove(m_refreshConfigData.onClick, RefreshConfigData);
        EventDelegate.Remove(m_graphSkillButton.onClick, GraphSkillButtonPressed);
        m_matchChanceManager.MatchChanceLoaded -= MatchChanceLoaded;
        m_matchChanceManager.MatchChanceFinished -= MatchChanceFinished;
        m_goalie_skill_stat.StatChangedEvent -= GoalieSkillChanged;
        m_shooting_player_stat.StatChangedEvent -= PlayerSkillChanged;

        m_power_curve_x_offset.StatChangedEvent -= SetLatestGraphOverrideValues;
        m_power_curve_x_scale.StatChangedEvent -= SetLatestGraphOverrideValues;
        m_precision_curve_x_offset.StatChangedEvent -= SetLatestGraphOverrideValues;
        m_precision_curve_x_scale.StatChangedEvent -= SetLatestGraphOverrideValues;
    }
}
