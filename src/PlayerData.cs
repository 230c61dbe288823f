using UnityEngine;
using System.Linq;

/// <summary>
/// A serializable class to hold player data
/// used to comunicate with team data and also
/// gameplay references a lot
/// </summary>
[System.Serializable]
public class PlayerData
{
    /// <summary>
    /// The position of this player
    /// </summary>
    public PLAYER_POSITIONS m_position;

    /// <summary>
    /// The base Player reference
    /// </summary>
    private Player m_player;

    /// <summary>
    /// A reference to the in game match player, set on match start.
    /// </summary>
    [SerializeField]
    private MatchPlayer m_player_reference;

    /// <summary>
    /// Stores hat position the player has for the team
    /// </summary>
    /// <param name="position"></param>
    public PlayerData(PLAYER_POSITIONS position)
    {
        m_position = position;
    }

    /// <summary>
    /// The Base player refernece
    /// </summary>
    public Player Player
    {
        get { return m_player; }
        set { m_player = value; }
    }

    /// <summary>
    /// The Match version of the player
    /// </summary>
    public MatchPlayer MatchPlayer
    {
        get { return m_player_reference; }
        set { m_player_reference = value; }
    }

    /// <summary>
    /// The base players model ID for lookups
    /// </summary>
    public string PlayerID
    {
        // Reads through Player, so Player must be set before this is used; with no Player it
        // throws a NullReferenceException.
        get { return this.Player.PlayerModelID; }
    }

    /// <summary>
    /// Get the Skill of the player from the active team. Also works out any formation/lineup bonus etc.
    /// </summary>
    public float Skill
    {
        // Worked out again from the active team on every read rather than stored, so it follows
        // lineup and formation changes.
        get { return TeamManager.ActiveTeam.GetPlayerSkillWithModifiers(this.Player); }
    }

    public int DebugSkill
    {
        set
        {
            // Outside debug mode the assignment is refused with a warning.
            if (!GameData.IsDebugMode)
            {
                Debug.LogWarning("Can't override a players skill value like this outside of a DebugMode");
                return;
            }
        }
    }
}
