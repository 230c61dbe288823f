/*
 * A singleton modal dialog with a message and either a single OK button or YES and cancel buttons.
 * Show fills the dialog, scales it in, dims the background and binds fresh click handlers that
 * hide the dialog before reporting the choice as a bool. Hide reverses the scale and the dimming,
 * then a coroutine disables the content once the tween time has passed. Changing the main menu
 * screen hides it at once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GenericPopUpView : MonoSingleton<GenericPopUpView>
{
    [SerializeField]
    GameObject m_contentContainer;
    [SerializeField]
    UILabel m_message;
    [SerializeField]
    UILabel m_acceptButtonLabel;
    [SerializeField]
    UIButton m_cancelButton;
    [SerializeField]
    UIButton m_acceptButton;
    [SerializeField]
    UIWidget m_mainWidget;

    Transform m_cachedTransform;
    Transform m_acceptButtonTransform;
    GameObject m_cachedGameObject;

    void Awake()
    {
        // Show and Hide are static and work only through this registered instance.
        MonoSingleton<GenericPopUpView>.Instance = this;

        m_cachedTransform = transform;
        m_cachedGameObject = m_cachedTransform.gameObject;
        m_acceptButtonTransform = m_acceptButton.transform;
    }

    void Start()
    {
        // The screen-change subscription is made only when MainMenuManager is already initialized;
        // otherwise the dialog does not hide on screen changes.
        if (MainMenuManager.IsInitialized)
        {
            MainMenuManager.Instance.MainMenuScreenChanged += HandleMainMenuScreenChanged;
        }
    }

    void OnDestroy()
    {
        if (MainMenuManager.IsInitialized)
        {
            MainMenuManager.Instance.MainMenuScreenChanged -= HandleMainMenuScreenChanged;
        }
    }

    public static void Show(string message, bool hasSingleAcceptButton, Action<bool> buttonClicked = null)
    {
        // A pending DisableContainer from an earlier Hide would switch this dialog off.
        GenericPopUpView.Instance.StopAllCoroutines();
        // Dims the background to 0.8 over 0.25 seconds, the same duration as the scale-in below.
        BackgroundMask.MaskToAmount(0.8f, 0.25f, true, null);
        GenericPopUpView.Instance.m_message.text = message;

        GenericPopUpView.Instance.m_mainWidget.enabled = true;
        NGUITools.SetActiveSelf(GenericPopUpView.Instance.m_contentContainer, true);

        // Single-button mode hides cancel and moves accept to x 0, centred. Two-button mode shows
        // cancel and shifts accept to x 125.
        NGUITools.SetActiveSelf(Instance.m_cancelButton.gameObject, !hasSingleAcceptButton);
        GenericPopUpView.Instance.m_acceptButtonLabel.text = hasSingleAcceptButton ? "OK" : "YES";
        GenericPopUpView.Instance.m_acceptButtonTransform.localPosition = new Vector3(
            hasSingleAcceptButton ? 0.0f : 125.0f,
            GenericPopUpView.Instance.m_acceptButtonTransform.localPosition.y,
            GenericPopUpView.Instance.m_acceptButtonTransform.localPosition.z
        );

        // Starting from zero scale makes the tween grow the dialog to full size.
        GenericPopUpView.Instance.m_cachedTransform.localScale = Vector3.zero;
        TweenScale.Begin(GenericPopUpView.Instance.m_cachedGameObject, 0.25f, Vector3.one);
        
        // Set replaces earlier handlers, so a previous Show's callback cannot fire again. The lists
        // are new ones, so a click still running the earlier list does not also run these.
        GenericPopUpView.Instance.m_cancelButton.onClick = new List<EventDelegate>();
        GenericPopUpView.Instance.m_acceptButton.onClick = new List<EventDelegate>();
        EventDelegate.Set(GenericPopUpView.Instance.m_cancelButton.onClick, delegate()
            {
                // The hide begins before the callback runs, so a callback may Show a follow-up dialog.
                Hide();

            if (buttonClicked != null)
                    buttonClicked(false);
            });

        EventDelegate.Set(GenericPopUpView.Instance.m_acceptButton.onClick, delegate()
            {
                Hide();

            if (buttonClicked != null)
                    buttonClicked(true);
            });
    }

    static void Hide(float timeToHide = 0.25f)
    {
        BackgroundMask.MaskToAmount(0.0f, timeToHide, false, null);

        TweenScale.Begin(GenericPopUpView.Instance.m_cachedGameObject, timeToHide, Vector3.zero);
        // The content stays enabled until the tween time has passed, so the shrink remains
        // visible.
        GenericPopUpView.Instance.StartCoroutine(GenericPopUpView.Instance.DisableContainer(timeToHide));
    }

    void HandleMainMenuScreenChanged(MainMenuManager.MainMenuScreens previousScreen, MainMenuManager.MainMenuScreens screenSelected)
    {
        // Hides with a zero duration whenever the main menu changes screen, whether or not a
        // dialog is showing.
        Hide(0.0f);
    }

    IEnumerator DisableContainer(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        GenericPopUpView.Instance.m_mainWidget.enabled = false;
        NGUITools.SetActiveSelf(GenericPopUpView.Instance.m_contentContainer, false);
    }
}
