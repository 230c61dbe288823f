/*
 * Schedules Android local notifications from a list of bindings, each pairing display settings
 * with a callback that gives the time to fire. When the app loses focus or quits, all pending
 * notifications are cancelled and each enabled binding with a future time is scheduled again.
 * Regaining focus cancels them all. Init wires the callbacks of the three named bindings and adds
 * them to notification_bindings.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the display options for one notification. android_id starts at -1, the same value the
/// manager treats as having no scheduled id.
/// </summary>
[System.Serializable]
public class NotificationSettings 
{
    public string name;
    public string title;
    [Multiline]
    public string body;
    public string ios_image;
    public string ios_sound;
    public string android_icon;
    public string android_sound;
    public int android_id = -1;
    public bool isSilent = false;
    public bool isVibrates = true;
}

/// <summary>
/// Unity does not serialize the getSchedule delegate, so a binding gets a schedule only when code
/// assigns one, as NotificationManager.Init does.
/// </summary>
[System.Serializable]
public class NotificationBinding
{
    public NotificationSettings settings;
    public delegate System.DateTime DelegateGetSchedule();
    public DelegateGetSchedule getSchedule;
    public bool isEnabled = true;
}


public class NotificationManager : MonoSingleton<NotificationManager>
{
    public List<NotificationBinding> notification_bindings;
    public NotificationBinding TeamHealthNotification;
    public NotificationBinding ShieldExpireNotification;
    public NotificationBinding TestNotification;
    /// <summary>
    /// MinValue marks "no time", and schedule callbacks return it when nothing should be scheduled.
    /// </summary>
    internal System.DateTime DATE_TIME_INVALID = System.DateTime.MinValue;
    /// <summary>
    /// Maps each settings object to the id from its last scheduling call.
    /// </summary>
    protected Dictionary<NotificationSettings, int> android_nofications = new Dictionary<NotificationSettings,int>();
    const int NOTIFICATION_ID_NULL = -1;

    public bool IsDebugOutput = true;
    public bool focus = true;

    void Awake()
	{
        // Only the first instance becomes Instance and runs Init.
        if (NotificationManager.Instance == null) 
        {
            Instance = this;
            Init();
        }
    }

    void Init()
    {
        TeamHealthNotification.getSchedule = GetTeamHealthNotificationTime;
        ShieldExpireNotification.getSchedule = GetShieldExpireNotificationTime;
        TestNotification.getSchedule = GetTestNotificationTime;

        // The three bindings are appended to any entries set in the inspector.
        notification_bindings.Add(TeamHealthNotification);
        notification_bindings.Add(ShieldExpireNotification);
        notification_bindings.Add(TestNotification);
    }
        
    NotificationSettings Schedual(NotificationSettings settings, System.DateTime date)
    {
        if (IsDebugOutput)
        {
            Debug.LogWarning("NotificationManager Schedual(" + settings.title + "," + date.ToLocalTime());
        }

        // The delay is measured from local now, so date must be in local time, as
        // CreateAllScheduledNotifications passes it. The int cast drops fractional seconds.
        System.TimeSpan time = date - System.DateTime.Now;

        // Without an AndroidNotificationManager instance, nothing is scheduled and the settings
        // are returned unchanged.
        AndroidNotificationManager alertMgr = AndroidNotificationManager.instance;
        if (alertMgr != null)
        {
            AndroidNotificationBuilder n = new AndroidNotificationBuilder(alertMgr.GetNextId, settings.title, settings.body, (int)time.TotalSeconds);
            if (settings.android_icon != null)
            {
                n.SetIconName(settings.android_icon);
            }
            n.SetVibration(settings.isVibrates);
            // The silent setting takes precedence over a sound name.
            if (settings.isSilent)
            {
                n.SetSilentNotification();
            }
            else if (settings.android_sound != null)
            {
                n.SetSoundName(settings.android_sound);
            }

            // The returned id is stored both on the settings and in the dictionary so that
            // CancelNotification can find it.
            settings.android_id = alertMgr.ScheduleLocalNotification(n);
            android_nofications[settings] = settings.android_id;
        }
        return settings;
    }

    bool CancelNotification(NotificationSettings settings)
    {
        // The indexer throws KeyNotFoundException for settings never passed through Schedual. The
        // method returns false in every case.
        int android_nofication_id = android_nofications[settings];
        if (android_nofication_id != NOTIFICATION_ID_NULL)
        {
            AndroidNotificationManager.instance.CancelLocalNotification(android_nofication_id, true);
        }
        return false;
    }

    void Toast(string body)
    {
        AndroidToast.ShowToastNotification(body, 1);
    }

	void OnApplicationQuit()
	{	
        ClearAllNotifications();
        CreateAllScheduledNotifications();
	}

    /// <summary>
    /// Cancelling first and rescheduling only on focus loss means notifications are pending only
    /// while the app is in the background.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        focus = focusStatus;
        ClearAllNotifications();
        if (!focus)
        {
            CreateAllScheduledNotifications();
        }
    }

    public void ClearAllNotifications()
    {
        if (IsDebugOutput)
        {
            Debug.Log("NotificationManager Clear all notifictions");
        }
        AndroidNotificationManager alertMgr = AndroidNotificationManager.instance;
        if (alertMgr != null)
        {
            alertMgr.CancelAllLocalNotifications();
        } 
    }

    void CreateAllScheduledNotifications()
    {
        if (IsDebugOutput)
        {
            Debug.Log("NotificationManager CreateAllScheduledNotifications()");
        }

        foreach (NotificationBinding binding in notification_bindings)
        {
            // Null bindings, disabled ones and ones without a callback are skipped.
            if (binding != null && binding.isEnabled == true && binding.getSchedule != null)
            {
                System.DateTime alert_local_time = binding.getSchedule().ToLocalTime();
                // Past or present times are dropped, which also excludes DATE_TIME_INVALID because
                // MinValue lies in the past.
                bool is_future = System.DateTime.Compare(alert_local_time, System.DateTime.Now) > 0;
                if (alert_local_time != DATE_TIME_INVALID && is_future)
                {
                    Schedual(binding.settings, alert_local_time);
                    if (IsDebugOutput)
                    {
                        Debug.Log("Bound notification " + binding.settings.name + " for " + alert_local_time.ToShortDateString() + " " + alert_local_time.ToLongTimeString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the latest TimeWhenFullyFit among the match-day players, so players fit at 10:00,
    /// 12:00 and 11:00 give 12:00. If there is no initialized active team, or it has no players,
    /// the result stays DATE_TIME_INVALID.
    /// </summary>
    System.DateTime GetTeamHealthNotificationTime()
    {
        System.DateTime result = DATE_TIME_INVALID;
        if (TeamManager.IsInitialized && TeamManager.ActiveTeam != null)
        {
            List<Player> players = TeamManager.ActiveTeam.MatchDayPlayers;
            foreach (Player player in players)
            {
                bool is_future = System.DateTime.Compare(player.TimeWhenFullyFit, result) > 0;
                if (result == DATE_TIME_INVALID || is_future)
                {
                    result = player.TimeWhenFullyFit;
                }
            }
        }
        return result;
    }

    System.DateTime GetTestNotificationTime()
    {
        // The test notification is due thirty seconds from now.
        System.TimeSpan wait_for = new System.TimeSpan(0,0, 30);
        return System.DateTime.Now.Add(wait_for);
    }

    /// <summary>
    /// Always returns DATE_TIME_INVALID, so this binding is never scheduled.
    /// </summary>
    System.DateTime GetShieldExpireNotificationTime()
    {
        return DATE_TIME_INVALID;
    }

};
