/*
 * Drives the kit customization screen. On its first Start it loads the captain's model, or a
 * random outfield player's model when there is no captain, parents it under this view and records
 * its resting rotation; it then applies the team's saved pattern keyword to the preview material
 * and subscribes every button. The shirt, shorts and socks buttons hide the landing view; they and
 * the colour buttons call SetCurrentSection, which tells KitPreviewManager what is being edited
 * and eases the model toward m_currentModelRotation. Save, discard and disabling all end in
 * SwitchToLandingView, which resets the model and restores the landing layout.
 */
using UnityEngine;
using System.Collections;

public class KitSetupScreenView : MonoBehaviour
{
    [SerializeField]
    private KitPreviewManager m_kitPreviewManager;
    [SerializeField]
    private UIButton m_discardButton;
    [SerializeField]
    private UIButton m_saveButton;
    [SerializeField]
    private UIButton m_patternLeftButton;
    [SerializeField]
    private UIButton m_patternRightButton;
    [SerializeField]
    private UIButton m_shirtColourButton;
    [SerializeField]
    private UIButton m_shirtSecondColourButton;
    [SerializeField]
    private UIButton m_numberColourButton;
    [SerializeField]
    private GameObject m_patternPicker;
    [SerializeField]
    private UICenterOnChild m_centerOnChild;
    /// <summary>
    /// m_kit_pattern_sprites and m_pattern_keywords are read with the same index, so they need the
    /// same length and order; PatternLeft and PatternRight wrap m_pattern_idx using the keyword
    /// array's length.
    /// </summary>
    [SerializeField]
    private Transform[] m_kit_pattern_sprites;
    [SerializeField]
    private string[] m_pattern_keywords;
    private int m_pattern_idx;


    private PlayerModelReferences m_captainModelRefs = null;
    /// <summary>
    /// m_defaultModelRotation is the model's local rotation right after parenting;
    /// m_currentModelRotation is the target that RotateModelToTargetRotation eases toward.
    /// </summary>
    private Quaternion m_defaultModelRotation;
    private Quaternion m_currentModelRotation;

    [SerializeField]
    private UIButton m_shirtSectionButton;
    [SerializeField]
    private UIButton m_shortsSectionButton;
    [SerializeField]
    private UIButton m_socksSectionButton;
    [SerializeField]
    private GameObject m_landingScreen;
    [SerializeField]
    private GameObject m_saveChangesButtonContainer;
    [SerializeField]
    private GameObject m_colorContextButtons;

    #region Lifecycle

    public void Start()
    {
        // The model is loaded and placed only while no reference is held, so a later Start reuses
        // it.
        if (m_captainModelRefs == null)
        {
            m_captainModelRefs = PlayerManager.LoadMatchPlayer(TeamManager.ActiveTeam.Captain != null ? TeamManager.ActiveTeam.Captain.PlayerModelID : TeamManager.ActiveTeam.RandomOutfieldPlayer.PlayerModelID);
            // Position and the -40 degree yaw are set in world space before parenting; assigning
            // transform.parent keeps that world pose.
            m_captainModelRefs.m_model_base_transform.position = new Vector3(10f, 0.0f, 0.0f);
            m_captainModelRefs.m_model_base_transform.rotation = Quaternion.Euler(0.0f, -40.0f, 0.0f);
            m_captainModelRefs.m_model_base_transform.parent = transform;
            // Read after parenting so the resting rotation is relative to this view, the same
            // space the rotate coroutine writes.
            m_defaultModelRotation = m_currentModelRotation = m_captainModelRefs.m_model_base_transform.localRotation;
        }

        m_pattern_idx = TeamManager.ActiveTeam.KitPatternIndex;
        // Replaces the material's whole keyword list with the one keyword for the saved pattern.
        m_kitPreviewManager.KitMat.shaderKeywords = new string[] { m_pattern_keywords[m_pattern_idx] };
        EventDelegate.Add(m_shirtSectionButton.onClick, HandleShirtSectionButtonClicked);
        EventDelegate.Add(m_shortsSectionButton.onClick, HandleShortSectionButtonClicked);
        EventDelegate.Add(m_socksSectionButton.onClick, HandleSocksSectionButtonClicked);
        EventDelegate.Add(m_discardButton.onClick, DiscardButtonPressed);
        EventDelegate.Add(m_saveButton.onClick, SaveButtonPressed);
        EventDelegate.Add(m_patternLeftButton.onClick, PatternLeft);
        EventDelegate.Add(m_patternRightButton.onClick, PatternRight);
        EventDelegate.Add(m_shirtColourButton.onClick, ShirtColourButtonPressed);
        EventDelegate.Add(m_shirtSecondColourButton.onClick, ShirtSecondColourButtonPressed);
        EventDelegate.Add(m_numberColourButton.onClick, NumberColourButtonPressed);
    }

    private void OnDestroy()
    {
        // Unsubscribe to buttons on landing view
        EventDelegate.Remove(m_shirtSectionButton.onClick, HandleShirtSectionButtonClicked);
        EventDelegate.Remove(m_shortsSectionButton.onClick, HandleShortSectionButtonClicked);
        EventDelegate.Remove(m_socksSectionButton.onClick, HandleSocksSectionButtonClicked);

        // Unsubscribe to buttons on kit customization view
        EventDelegate.Remove(m_discardButton.onClick, DiscardButtonPressed);
        EventDelegate.Remove(m_saveButton.onClick, SaveButtonPressed);
        EventDelegate.Remove(m_patternLeftButton.onClick, PatternLeft);
        EventDelegate.Remove(m_patternRightButton.onClick, PatternRight);
        EventDelegate.Remove(m_shirtColourButton.onClick, ShirtColourButtonPressed);
        EventDelegate.Remove(m_shirtSecondColourButton.onClick, ShirtSecondColourButtonPressed);
        EventDelegate.Remove(m_numberColourButton.onClick, NumberColourButtonPressed);
    }

    private void OnDisable()
    {
        // Disabling the screen resets it as a discard does, so it reopens on the landing view.
        DiscardButtonPressed();
    }

    #endregion

    #region Kit previewing

    private void HandleShirtSectionButtonClicked()
    {
        NGUITools.SetActiveSelf(m_landingScreen, false);
        NGUITools.SetActiveSelf(m_saveChangesButtonContainer, true);
        // Only the shirt section shows the colour context buttons and the pattern picker.
        NGUITools.SetActiveSelf(m_colorContextButtons, true);

        SetCurrentSection(KitPreviewManager.KitSection.PrimaryShirtColor);

        NGUITools.SetActiveSelf(m_patternPicker, true);

        // Centering on the current pattern is deferred by 0.1 seconds rather than done right after
        // the picker is activated.
        StartCoroutine(SetPatternSprite(0.1f));
    }

    private void HandleShortSectionButtonClicked()
    {
        NGUITools.SetActiveSelf(m_landingScreen, false);
        NGUITools.SetActiveSelf(m_saveChangesButtonContainer, true);
        // Shorts and socks hide the pattern picker and leave the colour context buttons as they
        // were.
        NGUITools.SetActiveSelf(m_patternPicker, false);

        SetCurrentSection(KitPreviewManager.KitSection.Shorts);
    }

    private void HandleSocksSectionButtonClicked()
    {
        NGUITools.SetActiveSelf(m_landingScreen, false);
        NGUITools.SetActiveSelf(m_saveChangesButtonContainer, true);
        NGUITools.SetActiveSelf(m_patternPicker, false);

        SetCurrentSection(KitPreviewManager.KitSection.Socks);
    }

    private void PatternLeft()
    {
        m_pattern_idx--;

        // Example with 4 keywords: index 0 becomes -1 and wraps to 3.
        if (m_pattern_idx < 0)
        {
            m_pattern_idx = m_pattern_keywords.Length - 1;
        }

        // The keyword and the centered sprite share one index, so the preview and the picker stay
        // in step.
        m_kitPreviewManager.KitMat.shaderKeywords = new string[] { m_pattern_keywords[m_pattern_idx] };
        m_centerOnChild.CenterOn(m_kit_pattern_sprites[m_pattern_idx]);
    }

    private void PatternRight()
    {
        m_pattern_idx++;

        // Example with 4 keywords: index 3 becomes 4 and wraps to 0.
        if (m_pattern_idx >= m_pattern_keywords.Length)
        {
            m_pattern_idx = 0;
        }

        m_kitPreviewManager.KitMat.shaderKeywords = new string[] { m_pattern_keywords[m_pattern_idx] };
        m_centerOnChild.CenterOn(m_kit_pattern_sprites[m_pattern_idx]);
    }

    private void ShirtColourButtonPressed()
    {
        SetCurrentSection(KitPreviewManager.KitSection.PrimaryShirtColor);
    }

    private void ShirtSecondColourButtonPressed()
    {
        SetCurrentSection(KitPreviewManager.KitSection.SecondaryShirtColor);
    }

    private void ShortsColourButtonPressed()
    {
        SetCurrentSection(KitPreviewManager.KitSection.Shorts);
    }

    private void SocksColourButtonPressed()
    {
        SetCurrentSection(KitPreviewManager.KitSection.Socks);
    }

    private void NumberColourButtonPressed()
    {
        SetCurrentSection(KitPreviewManager.KitSection.Number);
    }

    /// <summary>
    /// Sets the current kit section that the player is editing, and smoothly rotates the captain model to show this
    /// </summary>
    /// <param name="section">Section.</param>
    private void SetCurrentSection(KitPreviewManager.KitSection section)
    {
        //Activate the kit preview section
        NGUITools.SetActiveSelf(m_kitPreviewManager.gameObject, true);

        m_kitPreviewManager.CurrentKitEditingSection = section;

        // The number section turns the model half a turn about the vertical axis from its resting
        // rotation; every other section uses the resting rotation.
        if (section == KitPreviewManager.KitSection.Number)
        {
            m_currentModelRotation = m_defaultModelRotation * Quaternion.Euler(0.0f, 180.0f, 0.0f);
        }
        else
        {
            m_currentModelRotation = m_defaultModelRotation;
        }

        // Each call starts a fresh 0.5 second rotation from wherever the model currently is.
        StartCoroutine(RotateModelToTargetRotation(0.5f));
    }

    private IEnumerator RotateModelToTargetRotation(float duration)
    {
        // Already at the target, so the coroutine ends without waiting a frame.
        if (m_currentModelRotation == m_captainModelRefs.m_model_base_transform.localRotation)
        {
            yield break;
        }

        Quaternion startRotation = m_captainModelRefs.m_model_base_transform.localRotation;
        Quaternion targetRotation = m_currentModelRotation;
        float timer = 0.0f;

        while (timer < duration)
        {
            // The timer uses NGUI's RealTime.deltaTime; progress timer/duration passes through a
            // sine ease-out, e.g. 0.25 s into 0.5 s gives an input of 0.5.
            timer += RealTime.deltaTime;
            m_captainModelRefs.m_model_base_transform.localRotation = Quaternion.Lerp(startRotation, targetRotation, Helper.GetEaseProgress(EasingEquation.SineEaseOut, timer / duration));
            // Yields once per frame until the duration has elapsed.
            yield return false;
        }

        // The final frame's timer can exceed the duration, so the rotation is set exactly to the
        // target at the end.
        m_captainModelRefs.m_model_base_transform.localRotation = targetRotation;
    }
    #endregion

    #region Save/discard changes

    /// <summary>
    /// Leaves the kit customization view and returns to the landing view
    /// </summary>
    void DiscardButtonPressed()
    {
        SwitchToLandingView();
    }

    /// <summary>
    /// Refreshes the kits shown on the fitness screen and returns to the landing view.
    /// </summary>
    void SaveButtonPressed()
    {
        // Save differs from discard only by this refresh of the fitness view's kits before the
        // shared return.
        MonoSingleton<MainMenuManager>.Instance.FitnessView.RefreshKits(true);

        SwitchToLandingView();
    }

    private void SwitchToLandingView()
    {
        // Only the transform is reset here; m_currentModelRotation keeps its last target value.
        if (m_currentModelRotation != m_defaultModelRotation)
        {
            m_captainModelRefs.m_model_base_transform.localRotation = m_defaultModelRotation;
        }

        // Hides every editing element and then shows the landing screen, undoing what the section
        // buttons changed.
        NGUITools.SetActiveSelf(m_patternPicker, false);
        NGUITools.SetActiveSelf(m_kitPreviewManager.gameObject, false);
        NGUITools.SetActiveSelf(m_saveChangesButtonContainer, false);
        NGUITools.SetActiveSelf(m_colorContextButtons, false);
        NGUITools.SetActiveSelf(m_landingScreen, true);
    }
    #endregion

    private IEnumerator SetPatternSprite(float delay)
    {
        // WaitForSeconds runs on scaled game time, unlike the RealTime-based model rotation.
        yield return new WaitForSeconds(delay);
        m_centerOnChild.CenterOn(m_kit_pattern_sprites[m_pattern_idx]);
    }
}
