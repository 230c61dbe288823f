/*
 * Fills one match history row from a MatchResult record: team badges, scores, a WIN, LOSE or DRAW
 * verdict seen from the active team, the creation date and time, and the competition name. The
 * verdict also picks the tint applied to the row's backgrounds.
 */
using UnityEngine;
using System;
using System.Globalization;

public class MatchResultEntryView : MonoBehaviour {

	#region Serialized Private Instance Fields
	[SerializeField]
	private TeamIDView m_homeTeamIDView;
	[SerializeField]
	private TeamIDView m_awayTeamIDView;
	[SerializeField]
	private UILabel m_homeScore;
	[SerializeField]
	private UILabel m_awayScore;
	[SerializeField]
	private UILabel m_dateMatchPlayed;
	[SerializeField]
	private UILabel m_timeMatchPlayed;
	[SerializeField]
	private UILabel m_competitionName;
	[SerializeField]
	private UILabel m_resultStatus;
	[SerializeField]
	private UISprite[] m_tintedBackgrounds;
	[SerializeField]
	private UISprite[] m_competitionNameBackgrounds;
	[SerializeField]
	private Color m_winColor;
	[SerializeField]
	private Color m_loseColor;
	#endregion

	#region Instance Methods
	public void Init(Parse.ParseObject matchResult) {
		// The active team counts as host only when it matches homeTeam; every other result is read
		// from the away side.
		bool iAmTheHost = TeamManager.ActiveTeam.HasSameId(matchResult.Get<Team>("homeTeam"));

		m_homeTeamIDView.Init(matchResult.Get<Team>("homeTeam"));
		m_awayTeamIDView.Init(matchResult.Get<Team>("awayTeam"));

		// A missing score reads as 0, so a result with neither score shows as a 0-0 draw.
		int homeScore = ParseManager.GetParseObjectData<int>(matchResult, "homeTeamScore", 0);
		int awayScore = ParseManager.GetParseObjectData<int>(matchResult, "awayTeamScore", 0);

		m_homeScore.text = homeScore.ToString();
		m_awayScore.text = awayScore.ToString();

		if (homeScore > awayScore) {
			// For example, a 2-1 result seen by the away team gives LOSE and the lose colour.
			m_resultStatus.text = iAmTheHost ? "WIN" : "LOSE";
			SetTintedBackgroundColor(iAmTheHost ? m_winColor : m_loseColor);
		} else if (homeScore == awayScore) {
			m_resultStatus.text = "DRAW";
			// Only a draw recolours the competition name backgrounds, to a dark grey.
			foreach (var bg in m_competitionNameBackgrounds) {
				bg.color = new Color(0.14f, 0.14f, 0.14f, 1);
			}
			SetTintedBackgroundColor(Color.black);
		} else {
			m_resultStatus.text = iAmTheHost ? "LOSE" : "WIN";
			SetTintedBackgroundColor(iAmTheHost ? m_loseColor : m_winColor);
		}

		// The cast requires CreatedAt to hold a value.
		DateTime createdDate = (DateTime)matchResult.CreatedAt;
		m_dateMatchPlayed.text = createdDate.ToString("dd / MM / yy", CultureInfo.CurrentCulture.DateTimeFormat);
		m_timeMatchPlayed.text = createdDate.ToString("HH:mm", CultureInfo.CurrentCulture.DateTimeFormat);

		// Results without a competition are labelled Ladder.
		if (matchResult.ContainsKey("competition")) {
			m_competitionName.text = matchResult.Get<Parse.ParseObject>("competition").Get<string>("name");
		} else {
			m_competitionName.text = "Ladder";
		}
	}

	private void SetTintedBackgroundColor(Color c) {
		foreach (var bg in m_tintedBackgrounds) {
			bg.color = c;
		}
	}
	#endregion
}
