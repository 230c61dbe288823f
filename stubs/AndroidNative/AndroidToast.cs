// Stand-in for the Android Native plug-in's toast (AndroidToast): the message is written to the log.
using UnityEngine;

public static class AndroidToast {
	public static void ShowToastNotification(string text, int duration) {
		Debug.Log("AndroidToast: " + text);
	}
}
