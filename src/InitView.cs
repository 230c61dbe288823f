/*
 * Drives the start-up screen: it shows build and database details, offers native and Facebook
 * login buttons, and reports login progress or errors passed in through SetStatus. After an error,
 * the help button retries the connection through ParseManager for the first five clicks. After
 * that it opens a prefilled support email with the last error and the username.
 */
using UnityEngine;
using Parse;

public class InitView : MonoBehaviour
{
    [SerializeField]
    UILabel m_progressText;
    [SerializeField]
    UILabel m_versionIDLabel;
    [SerializeField]
    UILabel m_DBEnvironment;
    [SerializeField]
    UILabel m_helpButtonLabel;
    [SerializeField]
    UIButton m_helpButton;
    [SerializeField]
    UIButton m_nativeLoginButton;
    [SerializeField]
    UIButton m_FBLoginButton;
    [SerializeField]
    GameObject m_loginContainer;
    [SerializeField]
    GameObject m_spinner;
    [SerializeField]
    GameObject m_appDetailsContainer;

    string m_errorMsg;
    int m_numberOfTimesHelpButtonClicked = 0;

    // Use this for initialization
    void Start()
    {
        EventDelegate.Add(m_helpButton.onClick, HandleHelpButtonClicked);
        EventDelegate.Add(m_nativeLoginButton.onClick, HandleNativeLoginButtonClicked);
        EventDelegate.Add(m_FBLoginButton.onClick, HandleFBLoginButtonClicked);

        m_versionIDLabel.text = "Version ID : " + BundleVersionUtil.BundleVersion;

        if (m_DBEnvironment != null)
        {
            m_DBEnvironment.text = "DB Env : " + ParseManager.Instance.CurrentDatabaseEnvironment;
        }

        // The details container is visible only when ParseManager reports the debug database.
        NGUITools.SetActiveSelf(m_appDetailsContainer, ParseManager.Instance.IsUsingDebugDB);
    }

    void OnDestroy()
    {
        EventDelegate.Remove(m_helpButton.onClick, HandleHelpButtonClicked);
        EventDelegate.Remove(m_nativeLoginButton.onClick, HandleNativeLoginButtonClicked);
        EventDelegate.Remove(m_FBLoginButton.onClick, HandleFBLoginButtonClicked);
    }

    public enum StatusType
    {
        Successful,
        Error
    }

    public void SetStatus(string msg, StatusType statusType)
    {
        m_progressText.text = msg;

        // Only errors are stored for the support email and passed to ReportError, which then
        // replaces the plain text.
        if (statusType == StatusType.Error)
        {
            m_errorMsg = msg;
            ReportError(msg);
        }
    }

    void ReportError(string errorMsg)
    {
        NGUITools.SetActiveSelf(m_spinner, false);

        // Uses NGUI colour markup: [FF0000] makes the prefix red and [-] ends that colour.
        m_progressText.text = "[FF0000]ERROR: [-]" + errorMsg;

        GameObject helpButtonGO = m_helpButton.gameObject;
        // The label is decided here, before any click. With five or more earlier clicks it reads
        // Email Support, matching what HandleHelpButtonClicked will do next.
        m_helpButtonLabel.text = (m_numberOfTimesHelpButtonClicked < 5) ? "Retry" : "Email Support";

        if (!helpButtonGO.activeInHierarchy)
        {
            NGUITools.SetActiveSelf(helpButtonGO, true);
        }
    }

    void HandleHelpButtonClicked()
    {
        // Clicks 1 to 5 (counter 0 to 4) retry; from the sixth click on, each click opens the
        // email instead.
        if (m_numberOfTimesHelpButtonClicked < 5)
        {
            m_progressText.text = "Connecting...";
            NGUITools.SetActiveSelf(m_helpButton.gameObject, false);
            StartCoroutine(ParseManager.Instance.WaitForInternetAndLogin());
        }
        else
        {
            string email = "support@mail.example";
            // EscapeURL form-encodes spaces as '+'. Replacing them with %20 keeps them as spaces
            // in the subject and body of the mailto link.
            string subject = WWW.EscapeURL("Support").Replace("+", "%20");
            string userName = "No username";
            if (ParseUser.CurrentUser != null)
            {
                userName = ParseUser.CurrentUser.Username;
            }
            string body = WWW.EscapeURL("Something seems to have gone wrong. Send this email to us and we'll see what we can do:\n\nError Message: " + m_errorMsg + "\n\nUsername: " + userName).Replace("+", "%20");
            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        // The counter rises after every click, in either branch.
        m_numberOfTimesHelpButtonClicked++;
    }

    void HandleNativeLoginButtonClicked()
    {
        // Hides the login buttons and shows the progress text and spinner while ParseManager logs
        // in.
        ToggleLogInButtons(false);
        StartCoroutine(ParseManager.Instance.LogIn(ParseManager.LogInType.Native, false, null));
    }

    void HandleFBLoginButtonClicked()
    {
        ToggleLogInButtons(false);
        StartCoroutine(ParseManager.Instance.LogIn(ParseManager.LogInType.Facebook, false, null));
    }

    public void ToggleLogInButtons(bool isDisplaying)
    {
        NGUITools.SetActiveSelf(m_progressText.cachedGameObject, !isDisplaying);
        NGUITools.SetActiveSelf(m_spinner, !isDisplaying);
        NGUITools.SetActiveSelf(m_loginContainer, isDisplaying);
    }
}
