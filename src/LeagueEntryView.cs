/*
 * Fills one league row's rank, name, reputation and badge from a LeagueView.LeagueEntry.
 */
using UnityEngine;

public class LeagueEntryView : MonoBehaviour
{
    [SerializeField]
    private UILabel m_rank;
    [SerializeField]
    private UILabel m_teamName;
    [SerializeField]
    private UILabel m_reputation;
    [SerializeField]
    private UISprite m_badge;
    [SerializeField]
    private UISprite m_background;

    public void Init(LeagueView.LeagueEntry leagueEntry, bool isActiveTeam = false)
    {
        m_rank.text = leagueEntry.rank.ToString();
        m_teamName.text = leagueEntry.name;
        m_badge.spriteName = leagueEntry.badge.m_id;
        m_badge.color = leagueEntry.badge.m_color;
        m_reputation.text = "Rep: " + leagueEntry.reputation;

        // Black background whose alpha is 180/255 (about 0.71) for the active team and 134/255
        // (about 0.53) otherwise.
        m_background.color = new Color(0.0f, 0.0f, 0.0f, (isActiveTeam ? 180f : 134f) / 255f);
    }
}
