/*
 * On start, initializes Unity Ads with the inspector app ID for iOS or Android. It also offers a
 * coroutine that waits for an ad, shows it and passes the result to an optional callback.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class UnityAdsManager : MonoBehaviour
{
	[SerializeField]
	private string m_iOSAppID;
	[SerializeField]
	private string m_androidAppID;

	private void Start()
	{
		if (Advertisement.isSupported)
		{
			string applicationID = string.Empty;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				applicationID = m_iOSAppID;
			}
			else if (Application.platform == RuntimePlatform.Android)
			{
				applicationID = m_androidAppID;
			}

			// Platforms other than iOS and Android leave the ID empty, so initialization is
			// skipped.
			if (applicationID != string.Empty)
			{
				Advertisement.Initialize(applicationID);
			}
		}
	}

	public static IEnumerator ShowAd(System.Action<ShowResult> showResult)
	{
		// Polls once per frame with no timeout, so the coroutine keeps running until an ad becomes
		// ready.
		while (!Advertisement.isReady())
		{
			yield return null;
		}
		
		ShowOptions so = new ShowOptions();
		so.resultCallback = result => { if (showResult != null) { showResult(result); } };
		Advertisement.Show(null, so);
	}
}
