/*
 * Turns match events into on-screen commentary. It listens to the static MatchStateController
 * event, shows itself on the walk onto the pitch and hides when the match ends. For each event
 * whose name matches a CommentaryType, it picks a random line from the JSON text asset, fills in
 * the argument placeholders and passes the result to the CommentaryView.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class CommentaryManager : MonoBehaviour
{
    /// <summary>
    /// Member names must equal MatchStateController.MatchEvent names exactly, because the handler
    /// matches the two enums by comparing strings.
    /// </summary>
    public enum CommentaryType
    {
        MatchStart,
        GoalScored,
        GoalMissed,
        PossessionLost,
        CounterAttack,
        MatchChanceBuildUp,
        HalfTime
    }

    [SerializeField]
    private TextAsset m_commentaryText;
    [SerializeField]
    private CommentaryView m_commentaryView;

    void Start()
    {
        // The subscription stays in place after SetActive(false), which is what lets the
        // WalkOnPitch event show the object again.
        MatchStateController.MatchEventOccured += HandleMatchAlertOccured;
    }

    public void SetActive(bool b)
    {
        NGUITools.SetActiveSelf(m_commentaryView.gameObject, b);
    }

    void HandleMatchAlertOccured (MatchStateController.MatchEvent matchAlert, float minute, object[] args)
    {
		switch(matchAlert)
		{
		case MatchStateController.MatchEvent.WalkOnPitch:
			base.gameObject.SetActive(true);
			break;
		case MatchStateController.MatchEvent.MatchEnded:
			base.gameObject.SetActive(false);
			break;
		}
		
		//check if theres any commentary
        string[] commentaryTypes = System.Enum.GetNames(typeof(CommentaryType));
        foreach (string commentaryType in commentaryTypes)
        {
            if(commentaryType == matchAlert.ToString())
            {
                SetCommentary((CommentaryType)System.Enum.Parse(typeof(CommentaryType), commentaryType) , minute, args);
            }
        }
    }

    void SetCommentary(CommentaryType type, float minute, object[] args)
    {
        //grab json string
        string textJSON = GetTextByCommentaryType(type);

        //change players to correct name
        for (int i = 0; i < args.Length; i++)
        {
			// Placeholder {i} becomes args[i] inside a colour tag, e.g. "{0} scores" with args[0]
			// "Name" gives "[FF0000]Name[-] scores".
			textJSON = textJSON.Replace("{" + i + "}", "[FF0000]" + args[i] + "[-]");
        }

        m_commentaryView.SetCommentaryText(textJSON);
    }

    string GetTextByCommentaryType(CommentaryType type)
    {
        //pull in data
        JSONObject data = JSONObject.Parse(m_commentaryText.text);

		string prefix = string.Empty;

		// An optional "<type>Prefix" key adds a colour-tagged lead-in and a space before the
		// random line.
		if(data.Has(type + "Prefix"))
		{
			prefix = "[99FF00]" + data[type + "Prefix"].Str + "[-] ";
		}
		
		JSONArray commentaryArray = data.GetArray(type.ToString());

		//return a random string from list
		string commentaryText = commentaryArray[UnityEngine.Random.Range(0,commentaryArray.Length)].Str;

		return prefix + commentaryText;
    }

    void OnDestroy()
    {
        MatchStateController.MatchEventOccured -= HandleMatchAlertOccured;
    }
}
