/*
 * A debug panel. Start wires ten buttons to handlers and OnDestroy removes the same ten pairs. The
 * handlers toggle a test notification and post effects, load test scenes, delete or restore the
 * Parse account, link it to Facebook, refresh config and reset tutorials.
 */
using UnityEngine;

public class MainMenuDebugView : MonoBehaviour 
{
  #region Serialized variables
  [SerializeField] UIButton m_debugSceneButton = null;
  [SerializeField] UIButton m_deleteParseUserButton = null;
  [SerializeField] UIButton m_textureBakeSceneButton = null;
  [SerializeField] UIButton m_matchSimButton = null;
  [SerializeField] UIButton m_configRefreshButton = null;
  [SerializeField] UIButton m_linkParseAccountToFB = null;
  [SerializeField] UIButton m_restoreAccount = null;
  [SerializeField] UIButton m_testNotification = null;
  [SerializeField] UIButton m_startTutorial = null;
  [SerializeField] UIButton m_postEffectsToggle = null;
  [SerializeField] RestoreAccountView m_restoreTeamView = null;
  #endregion

  #region Private variables
  bool m_isDisplaying = false;
  #endregion

  #region MonoBehaviour functions
  void Start() 
  {
    EventDelegate.Add(m_debugSceneButton.onClick, HandleDebugSceneButtonClick);
    EventDelegate.Add(m_deleteParseUserButton.onClick, HandleDeleteParseUserButtonClick);
    EventDelegate.Add(m_textureBakeSceneButton.onClick, HandleKitBakeScene);
    EventDelegate.Add(m_matchSimButton.onClick, HandleMatchSimButtonClick);
    EventDelegate.Add(m_configRefreshButton.onClick, HandleConfigRefreshButtonClicked);
    EventDelegate.Add(m_linkParseAccountToFB.onClick, HandleLinkParseAccountToFBClicked);
    EventDelegate.Add(m_restoreAccount.onClick, HandleRestoreAccountClicked);
    EventDelegate.Add(m_testNotification.onClick, HandleNotificationTest);
    EventDelegate.Add(m_startTutorial.onClick, HandleTutorialStartClicked);
    EventDelegate.Add(m_postEffectsToggle.onClick, HandlePostEffectsToggleClick);
  }

  void HandleNotificationTest() 
  {
    // Does nothing unless NotificationManager is initialized. The label comes from
    // UIButton.current, the button whose click is being handled.
    if(MonoSingleton<NotificationManager>.IsInitialized) {
      MonoSingleton<NotificationManager>.Instance.TestNotification.isEnabled = !MonoSingleton<NotificationManager>.Instance.TestNotification.isEnabled;

      UILabel buttonLabel = UIButton.current.GetComponentInChildren<UILabel>();
      if(buttonLabel != null) {
        if(MonoSingleton<NotificationManager>.Instance.TestNotification.isEnabled) {
          buttonLabel.text = "Disable Test Notification";
        } else {
          buttonLabel.text = "Enable Test Notification";
        }
      }
    }
  }

  void HandlePostEffectsToggleClick()
  {
    // Flips the flag, then rewrites the label. OnEnable does the same rewrite, so the label
    // matches the flag whenever the panel appears.
    GameData.IsPostEffects = !GameData.IsPostEffects;
    UpdatePostEffectsButton();
  }

  void UpdatePostEffectsButton()
  {
    UILabel buttonLabel = m_postEffectsToggle.GetComponentInChildren<UILabel>();
    if(buttonLabel != null) {
      if(GameData.IsPostEffects) {
        buttonLabel.text = "Post Effects : On";
      } else {
        buttonLabel.text = "Post Effects : Off";
      }
    }
  }
  
  void OnEnable()
  {
    UpdatePostEffectsButton();
  }
  #endregion

  #region Private functions
  void HandleKitBakeScene()
  {
    // Disables the clicked button before loading. The scene loads only when GameData.Instance
    // tests true.
    UIButton.current.isEnabled = false;
    GameData.IsDebugMode = true;
    if(GameData.Instance) {
      Application.LoadLevel("KitTextureBakeTest");
    }
  }

  void HandleMatchSimButtonClick()
  {
    UIButton.current.isEnabled = false;
    // Prepares the chance data lists before the tester scene loads.
    GameData.Instance.SetupChanceJSONDataLists();
    Application.LoadLevel("MatchStateTester");
  }

  void HandleDebugSceneButtonClick()
  {
    UIButton.current.isEnabled = false;
    GameData.IsDebugMode = true;
    if(GameData.Instance) {
      Application.LoadLevel("DebugTestScene");
    }
  }

  void HandleDeleteParseUserButtonClick()
  {
    // Hides the button during the request. If ParseManager isn't initialized, the button stays
    // hidden and nothing else happens.
    NGUITools.SetActiveSelf(m_deleteParseUserButton.gameObject, false);
    if(MonoSingleton<ParseManager>.IsInitialized) {
      BackgroundMask.MaskBackground(1.0f);
      StartCoroutine(MonoSingleton<ParseManager>.Instance.DeleteCurrentUser((bool isDeleteUserCompleted) => 
        {
          if(isDeleteUserCompleted) {
            // ... user deleted
          } else {
            // ... user wasn't deleted
            BackgroundMask.UnmaskBackground(1.0f);
            NGUITools.SetActiveSelf(m_deleteParseUserButton.gameObject, true);
          }
        }));    
    }
  }

  void HandleConfigRefreshButtonClicked()
  {
    ConfigData.RefreshConfigData();
  }

  void HandleLinkParseAccountToFBClicked()
  {
    if(FB.IsLoggedIn) {
      StartCoroutine(MonoSingleton<ParseManager>.Instance.LinkAccountToFB());
    } else {
      // When not logged in, this only starts the Facebook login; a later click does the linking.
      FB.Login(string.Empty);
    }
  }

  void HandleRestoreAccountClicked()
  {
    if(FB.IsLoggedIn) {
      // Looks up the team by the logged-in Facebook user ID. Only a successful lookup initializes
      // and shows the restore view; failure does nothing.
      StartCoroutine(MonoSingleton<ParseManager>.Instance.GetTeamWithFBUserID(FB.UserId, (bool isSuccessful, Team team) => 
        {
          if(isSuccessful) {
            m_restoreTeamView.Init(team);
            NGUITools.SetActiveSelf(m_restoreTeamView.gameObject, true);
          } else {

          }
        }));
    } else {
      FB.Login(string.Empty);
    }
  }

  void HandleTutorialStartClicked()
  {
    // Disables the button even when TutorialManager isn't initialized and no reset happens.
    UIButton.current.isEnabled = false;
    if(MonoSingleton<TutorialManager>.IsInitialized) {
      MonoSingleton<TutorialManager>.Instance.ResetAllTutorials();
    }
  }

  void OnDestroy()
  {
    EventDelegate.Remove(m_debugSceneButton.onClick, HandleDebugSceneButtonClick);
    EventDelegate.Remove(m_deleteParseUserButton.onClick, HandleDeleteParseUserButtonClick);
    EventDelegate.Remove(m_textureBakeSceneButton.onClick, HandleKitBakeScene);
    EventDelegate.Remove(m_matchSimButton.onClick, HandleMatchSimButtonClick);
    EventDelegate.Remove(m_configRefreshButton.onClick, HandleConfigRefreshButtonClicked);
    EventDelegate.Remove(m_linkParseAccountToFB.onClick, HandleLinkParseAccountToFBClicked);
    EventDelegate.Remove(m_restoreAccount.onClick, HandleRestoreAccountClicked);
    EventDelegate.Remove(m_testNotification.onClick, HandleNotificationTest);
    EventDelegate.Remove(m_startTutorial.onClick, HandleTutorialStartClicked);
    EventDelegate.Remove(m_postEffectsToggle.onClick, HandlePostEffectsToggleClick);
  }
  #endregion
}
