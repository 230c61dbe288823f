// Stand-in for the Android Native plug-in's local notifications (AndroidNotificationManager, AndroidNotificationBuilder): scheduling is recorded and logged.
using System.Collections.Generic;
using UnityEngine;

public class AndroidNotificationBuilder {
	public AndroidNotificationBuilder(int id, string title, string message, int time) {
		Id = id;
		Title = title;
		Message = message;
		Time = time;
	}

	public int Id { get; private set; }
	public string Title { get; private set; }
	public string Message { get; private set; }
	// Delay in seconds from when it was scheduled.
	public int Time { get; private set; }

	// Icon, sound and vibration mean nothing without a device.
	public void SetIconName(string name) { }
	public void SetSoundName(string name) { }
	public void SetVibration(bool vibration) { }
	public void SetSilentNotification() { }
}

public class AndroidNotificationManager {
	private static AndroidNotificationManager s_instance;
	private int m_lastId;

	// Host/test-facing: the notifications scheduled and not cancelled since Engine.Reset.
	public static readonly List<AndroidNotificationBuilder> ScheduledNotifications = new List<AndroidNotificationBuilder>();

	static AndroidNotificationManager() {
		Engine.ResetHooks += () => {
			s_instance = null;
			ScheduledNotifications.Clear();
		};
	}

	public static AndroidNotificationManager instance {
		get {
			if (s_instance == null) s_instance = new AndroidNotificationManager();
			return s_instance;
		}
	}

	// A fresh id each time it is read.
	public int GetNextId {
		get { return ++m_lastId; }
	}

	public int ScheduleLocalNotification(AndroidNotificationBuilder builder) {
		ScheduledNotifications.Add(builder);
		Debug.Log("AndroidNotification: scheduled " + builder.Id + " \"" + builder.Title + "\" \"" + builder.Message + "\" in " + builder.Time + " s");
		return builder.Id;
	}

	public void CancelLocalNotification(int id, bool clearFromPrefs = true) {
		if (ScheduledNotifications.RemoveAll(n => n.Id == id) > 0) Debug.Log("AndroidNotification: cancelled " + id);
	}

	public void CancelAllLocalNotifications() {
		ScheduledNotifications.Clear();
		Debug.Log("AndroidNotification: cancelled all");
	}
}
