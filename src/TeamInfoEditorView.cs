using System;
using System.Collections;
using UnityEngine;

/**
 * @file TeamInfoEditorView.cs
 */

/**
 * @brief View for editing team info like the team badge and kit
 */
public class TeamInfoEditorView : MonoBehaviour 
{
    /**
     * @brief Array of buttons for switching between different views for editing kit
     */
    [SerializeField]
    private UIButton[] m_navButtons;
    /**
     * @brief Array of gameobjects for different views for editing kit
     */
    [SerializeField]
    private GameObject[] m_screens;
    /**
     * @brief Button for saving changes made
     */
    [SerializeField]
    private UIButton m_saveButton;
    /**
     * @brief Did you have a guess what this is for? This is the view for editing team name and badge
     */
    [SerializeField]
    private TeamNameBadgeView m_teamNameBadgeView;
    /**
     * @brief Component for previewing and updating team's kit
     */
    [SerializeField]
    private KitPreviewManager m_kitPreviewManager;
    /**
     * @brief Component for selecting which kit component to edit
     */
    [SerializeField]
    private KitSectionSelectorView m_kitSectionSelectorView;
    /**
     * @brief Component for selecting which kit pattern to use
     */
    [SerializeField]
    private KitPatternPickerView m_kitPatternPickerView;
    /**
     * @brief Game object which houses the camera pointed at the player model view to show off kit
     */
    [SerializeField]
    private GameObject m_playerCamGO;
    /**
     * @brief Colour for the views' buttons to target
     */
    [SerializeField]
    private Color m_selectedButtonColor;
    /**
     * @brief View for showing off the kit on the player model
     */
    [SerializeField]
    private PlayerPreviewView m_playerPreviewView;
    /**
     * @brief View which is currently being shown
     */
    private GameObject m_currentScreen;
    /// <summary>
    /// Stays null until the kit preview model has loaded, so the rotation in
    /// HandleKitSectionSelected is skipped until then.
    /// </summary>
    private PlayerModelReferences m_captainModelRefs = null;

    void Start()
    {
        // Start does not activate or deactivate any screen, so the scene must begin with only the
        // first screen showing.
        m_currentScreen = m_screens[0];

        // Restores the slider positions saved with the active team, so the preview opens on the
        // current kit.
        m_kitPreviewManager.Init(TeamManager.ActiveTeam.KitColorSliderValues);

        foreach(UIButton button in m_navButtons)
            EventDelegate.Add(button.onClick, HandleNavButtonClicked);

        EventDelegate.Add(m_saveButton.onClick, HandleSaveButtonClicked);
        m_kitSectionSelectorView.KitSectionSelected                 += HandleKitSectionSelected;
        m_kitPatternPickerView.PatternIndexChanged                  += HandlePatternIndexChanged;
        m_kitPreviewManager.CurrentKitEditingSection                 = KitPreviewManager.KitSection.PrimaryShirtColor;
        // Init runs here and in OnEnable. Unity calls OnEnable before Start, so on the first
        // showing it runs twice.
        m_kitPatternPickerView.Init();
    }
    void OnDestroy()
    {
        foreach(UIButton button in m_navButtons)
            EventDelegate.Remove(button.onClick, HandleNavButtonClicked);

        EventDelegate.Remove(m_saveButton.onClick, HandleSaveButtonClicked);
        m_kitSectionSelectorView.KitSectionSelected                 -= HandleKitSectionSelected;
        m_kitPatternPickerView.PatternIndexChanged                  -= HandlePatternIndexChanged;
    }
    void OnEnable()
    {
        m_kitPatternPickerView.Init();

        // OnDisable switched the camera off and the preview dropped its model, so a kit view still
        // showing loads the model again, which turns the camera back on.
        if (m_currentScreen == m_screens[1])
        {
            LoadPlayerModel();
        }
    }
    void OnDisable()
    {
        // Unity's == treats a destroyed object as null, so during teardown an already destroyed
        // camera is skipped.
        if (m_playerCamGO != null)
        {
            m_playerCamGO.SetActive(false);
        }
    }
    /**
     * @brief Called when any of the nav buttons are clicked [registered for this callback in Start()]
     */
    private void HandleNavButtonClicked()
    {
        // Nav buttons and screens are parallel arrays: the button at index i must open the screen
        // at index i.
        SwitchView(m_screens[Array.IndexOf(m_navButtons, UIButton.current)]);
    }
    /**
     * @brief Handles switching views and setting active/inactive and switching button colours
     *
     * @param viewToSwitchTo View which will be activated
     */
    private void SwitchView(GameObject viewToSwitchTo)
    {
        // Clicking the button for the view already shown changes nothing, so the player model is
        // not reloaded.
        if (m_currentScreen != viewToSwitchTo)
        {
            for(int i=0; i<m_screens.Length; i++)
            {
                if (m_screens[i] != viewToSwitchTo)
                {
                    m_navButtons[i].defaultColor = Color.black;
                    NGUITools.SetActiveSelf(m_screens[i], false);
                }
                else
                {
                    m_navButtons[i].defaultColor = m_selectedButtonColor;
                    NGUITools.SetActiveSelf(m_screens[i], true);
                    m_currentScreen = m_screens[i];
                }
            }

            // m_screens[1] is treated as the kit view. The preview camera is only on while it is
            // showing.
            m_playerCamGO.SetActive(m_currentScreen == m_screens[1]);
            // On the kit view saving is always allowed. Elsewhere it needs a legal team name,
            // although saving never writes an illegal name.
            m_saveButton.isEnabled = m_currentScreen == m_screens[1] || m_teamNameBadgeView.IsInputtedTeamNameLegal;

            if (m_currentScreen == m_screens[1])
            {
                // The model is spawned again each time the kit view is entered.
                LoadPlayerModel();
            }
        }
    }
    /**
     * @brief Loads the player model for showing off the kit etc [Called in SwitchView()]
     */
    private void LoadPlayerModel()
    {
        // Tell the view to spawn the selected player
        StartCoroutine(m_playerPreviewView.Init(TeamManager.ActiveTeam.Captain != null ? TeamManager.ActiveTeam.Captain : TeamManager.ActiveTeam.RandomOutfieldPlayer, null, Color.white, (PlayerModelReferences modelRefs) =>
        {
            if (modelRefs != null)
            {
                m_captainModelRefs = modelRefs;
                // Puts the kit material in slot 0 and keeps the body's existing second material.
                // The first renderer must have at least two materials.
                m_captainModelRefs.m_body_mesh_renderers[0].materials = new Material[] { m_kitPreviewManager.KitMat, m_captainModelRefs.m_body_mesh_renderers[0].materials[1] };
            }
        }));
    }
    /**
     * @brief Handles updating the team's kit and badge and calling to save team [Registered in Start()]
     */
    private void HandleSaveButtonClicked()
    {
        // Check for the name, if it's valid, we save it :D
        if (m_teamNameBadgeView.IsInputtedTeamNameLegal)
        {
            // An illegal name leaves the old name in place, but the badge and kit below are still
            // saved.
            TeamManager.ActiveTeam.Name = m_teamNameBadgeView.InputtedTeamName;
        }

        // Save the team info
        TeamManager.ActiveTeam.BadgeInfo = new System.Collections.Generic.Dictionary<string,object>
        {
            { "id", m_teamNameBadgeView.CurrentlySelectedSprite.spriteName },
            { "color", m_teamNameBadgeView.CurrentlySelectedSprite.color.ToString() },
            { "colorSliderValue", m_teamNameBadgeView.ColorSliderValue }
        };

        // Re-selecting the section stores the slider's value in its slot, as leaving it would, so
        // the saved slider values give back the saved colours.
        m_kitPreviewManager.CurrentKitEditingSection = m_kitPreviewManager.CurrentKitEditingSection;

        // Colours are stored as Color.ToString() text, so whatever reads them back has to parse
        // that format.
        TeamManager.ActiveTeam.Kit = new System.Collections.Generic.Dictionary<string, object>
        {
            { "shirtColor", m_kitPreviewManager.ShirtColour.ToString() },
            { "shirtSecondColor", m_kitPreviewManager.ShirtSecondColour.ToString() },
            { "shortsColor", m_kitPreviewManager.ShortsColour.ToString() },
            { "socksColor", m_kitPreviewManager.SocksColour.ToString() },
            { "numberColor", m_kitPreviewManager.NumberColour.ToString() },
            { "patternIndex", m_kitPatternPickerView.PatternIndex },
            { "colorSliderValues", m_kitPreviewManager.ColorSliderValues }
        };

        // Update the team stacks
        MonoSingleton<MainMenuManager>.Instance.FitnessView.RefreshKits(true);

        // Save changes
        StartCoroutine(TeamManager.Instance.SaveActiveTeam(null));
    }

    private void HandleKitSectionSelected(int kitSection)
    {
        // Orient the player towards the front for section 4, for any other section orient them to the back
        if(m_captainModelRefs != null)
        {
            Vector3 rotationValues = m_captainModelRefs.m_model_base_transform.localRotation.eulerAngles;
            // Section 4 turns the model to face the front (y = 0). Every other section shows the
            // back (y = 180). Tilt on x and z is kept.
            if (kitSection == 4)
            {
                StartCoroutine(RotateModelTo(Quaternion.Euler(new Vector3(rotationValues.x, 0, rotationValues.z))));
            }
            else
            {
                StartCoroutine(RotateModelTo(Quaternion.Euler(new Vector3(rotationValues.x, 180, rotationValues.z))));
            }
        }

        // Only bring up the pattern picker for the first two sections
        NGUITools.SetActiveSelf(m_kitPatternPickerView.gameObject, kitSection <= 1);

        // The section index is offset by one and clamped to the last enum value. With N names,
        // selector index N-1 maps to N and is clamped back to N-1.
        m_kitPreviewManager.CurrentKitEditingSection = (KitPreviewManager.KitSection)Mathf.Clamp(kitSection + 1, 0, Enum.GetNames(typeof(KitPreviewManager.KitSection)).Length - 1);
    }

    private void HandlePatternIndexChanged(int currentPattern)
    {
        // Pattern 6 removes the secondary shirt colour step from the section selector.
        m_kitSectionSelectorView.SkipSecondaryShirtColor = currentPattern == (int)KitManager.KIT_PATTERN.PATTERN_NONE;
    }

    /// <summary>
    /// Eases from the rotation captured at the start to the target over 0.5 s. NGUI's RealTime
    /// keeps this moving even when Time.timeScale is 0.
    /// </summary>
    private IEnumerator RotateModelTo(Quaternion targetRotation)
    {
        float timer = 0;
        Quaternion startRotation = m_captainModelRefs.m_model_base_transform.localRotation;
        while (timer < 0.5f)
        {
            timer += RealTime.deltaTime;

            m_captainModelRefs.m_model_base_transform.localRotation = Quaternion.Lerp(
                startRotation,
                targetRotation,
                Helper.GetEaseProgress(EasingEquation.SineEaseOut, timer / 0.5f)
            );

            // Yields once per frame until 0.5 s of real time has passed.
            yield return false;
        }
    }
}
