/*
 * Lists the current user's inbox messages when the view is enabled. It fetches them from Parse
 * and, once there are more than the limit, asks a cloud function to delete stored messages.
 * OnEnable starts GetMessages; its callback either creates one entry per message that has message
 * text or shows a no-messages status. DeleteMessages is started from GetMessages without a
 * callback, so its outcome is only logged.
 */
using UnityEngine;
using Parse;
using System;
using System.Collections;
using System.Collections.Generic;

public class MessagesView : HubListView
{
    /// <summary>
    /// Once more messages than this are fetched, a delete request is sent; all fetched messages are
    /// still returned and shown.
    /// </summary>
    const int m_inboxLimit = 20;

    void OnEnable()
    {
        SetStatusText("Retrieving Messages...", true);
        StartCoroutine(GetMessages(delegate(bool hasGotMessages, List<ParseObject> messages)
        {
            if (hasGotMessages && messages != null && messages.Count != 0)
            {
                NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, false);
                for (int i = 0; i < messages.Count; i++)
                {
                    if (messages[i].ContainsKey("message"))
                    {
                        var msgEntryView = Instantiate(m_entryViewPrefab).GetComponent<MessageEntryView>();
                        AddToGrid(msgEntryView.transform);
                        msgEntryView.Init(messages[i]);
                    }
                }
            }
            else
            {
                SetStatusText("No Messages", false);
            }
        }));
    }

    public IEnumerator GetMessages(Action<bool, List<ParseObject>> taskSuccessful = null)
    {
        // When ParseManager is not initialized, the coroutine ends at once and the callback is
        // never called.
        if (MonoSingleton<ParseManager>.IsInitialized)
        {
            // Fetches the user's messages whose visible time is at or before the menu's latest
            // fetched time, newest visible first.
            var messageTask = new ParseQuery<ParseObject>("Message")
                .WhereEqualTo("user", ParseUser.CurrentUser)
                .WhereLessThanOrEqualTo("visible", MonoSingleton<MainMenuManager>.Instance.LatestFetchedTime)
                .OrderByDescending("visible")
                .FindAsync();

            // Polls the task once per frame until it faults, is cancelled or completes.
            while (!messageTask.IsFaulted && !messageTask.IsCanceled && !messageTask.IsCompleted)
            {
                yield return null;
            }

            var messages = new List<ParseObject>();

            if (messageTask.IsFaulted || messageTask.IsCanceled)
            {
                print("Parse: Failed to get messages");
            }
            else
            {
                print("Parse: Successfully got messages");
                foreach (var message in messageTask.Result)
                {
                    messages.Add(message); 
                }
                if (messages.Count > m_inboxLimit)
                {
                    // Passes the creation date of the twentieth message, at index 19, to the cloud
                    // function.
                    StartCoroutine(DeleteMessages(messages[m_inboxLimit - 1].CreatedAt.Value));
                }
            }
            if (taskSuccessful != null)
            {
                // On failure the list is empty and the flag is false.
                taskSuccessful(!messageTask.IsFaulted && !messageTask.IsCanceled, messages);
            }
        }
    }

    public IEnumerator DeleteMessages(DateTime oldestMessageDate, Action<bool> taskSuccessful = null)
    {
        Dictionary<string, object> deleteMessageParams = new Dictionary<string, object>()
        {
            {"date", oldestMessageDate}
        };

        var deleteMessageTask = ParseCloud
            .CallFunctionAsync<Dictionary<string, object>>("game_DeleteMessages", deleteMessageParams);

        while (!deleteMessageTask.IsFaulted && !deleteMessageTask.IsCanceled && !deleteMessageTask.IsCompleted)
        {
            yield return null;
        }
        if (deleteMessageTask.IsFaulted || deleteMessageTask.IsCanceled)
        {
            print("Parse: Failed to delete messages");
        }
        else
        {
            print("Parse: Successfully deleted messages");
        }

        if (taskSuccessful != null)
        {
            taskSuccessful(!deleteMessageTask.IsFaulted && !deleteMessageTask.IsCanceled);
        }
    }
}
