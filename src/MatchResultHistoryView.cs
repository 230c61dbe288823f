/*
 * Lists the active team's latest match results. Each time the view is enabled it queries the
 * backend, then builds one MatchResultEntryView per result in the grid, or shows a no-results
 * message.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Parse;
using System.Linq;

public class MatchResultHistoryView : HubListView {

	void OnEnable() {

		SetStatusText("Retrieving Match Results...", true);
		StartCoroutine(GetMatchResultTeams(delegate (bool isSuccessful, List<ParseObject> fetchedMatchResults) {
			if (isSuccessful && fetchedMatchResults != null && fetchedMatchResults.Count != 0) {
				NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, false);
				for (int i = 0; i < fetchedMatchResults.Count; i++) {
					MatchResultEntryView newEntry = Instantiate(m_entryViewPrefab).GetComponent<MatchResultEntryView>();
					AddToGrid(newEntry.transform);
					newEntry.Init(fetchedMatchResults[i]);
				}
			} else {
				SetStatusText("No Match Results", false);
			}
		}));

	}

	public IEnumerator GetMatchResultTeams(Action<bool, List<ParseObject>> taskSuccessful = null) {

		// When ParseManager is not initialized the callback is never called, so the retrieving
		// message stays up.
		if (ParseManager.IsInitialized) {
			// Matches the team on either side and includes the linked teams and competition so
			// entries can read them directly. Results come newest first, at most 10.
			Task<IEnumerable<ParseObject>> t = ParseObject.GetQuery ("MatchResult").WhereEqualTo ("homeTeam", TeamManager.ActiveTeam).Or (ParseObject.GetQuery ("MatchResult").WhereEqualTo ("awayTeam", TeamManager.ActiveTeam)).Include ("homeTeam").Include ("awayTeam").Include ("competition").OrderByDescending ("createdAt").Limit (10).FindAsync ();

			// Polls the task once per frame so the coroutine never blocks the main thread.
			while (!t.IsFaulted && !t.IsCanceled && !t.IsCompleted) {
				yield return null;
			}

			List<ParseObject> results = new List<ParseObject>();

			if (t.IsFaulted || t.IsCanceled) {
				print ("Parse: Failed to get match results");
			} else {
				print ("Parse: Successfully got match results");
				foreach (ParseObject result in t.Result) {
					results.Add(result);
				}
			}

			if (taskSuccessful != null) {
				taskSuccessful.Invoke(!t.IsFaulted && !t.IsCanceled, results);
			}
		}
	}
}
