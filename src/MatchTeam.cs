/*
 * Holds one side's players as a goalkeeper slot and ten fixed outfield slots, and links them to
 * squad data and spawned MatchPlayer objects. SetupTeam loads the kit and places each match-day
 * Player in a slot according to the team's formation string. ImportData reads serialized players,
 * creates a MatchPlayer through AddTeamPlayer for any slot without one, and loads its state. The
 * lookups GetPlayer, GetPlayerPosition and GetAllPlayers search only the ten outfield slots.
 * AddTeamPlayer reads the kit texture and number colour, so SetupTeam with a team should run
 * before it.
 */
using Boomlagoon.JSON;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class MatchTeam
{
    // Reference to the goal keeper
    [SerializeField]
    private PlayerData m_goalkeeper = new PlayerData(PLAYER_POSITIONS.GK);

    // Forward thinking stuff

    [SerializeField]
    private PlayerData m_leftBack = new PlayerData(PLAYER_POSITIONS.LB);
    /// <summary>
    /// Each slot keeps the PLAYER_POSITIONS it was built with, and that value names the spawned
    /// object and picks its kit number. The formation in SetupTeam only decides which line a slot
    /// is filled from, so a slot's name need not match its role.
    /// </summary>
    [SerializeField]
    private PlayerData m_leftCenterBack = new PlayerData(PLAYER_POSITIONS.LCB);
    [SerializeField]
    private PlayerData m_rightCenterBack = new PlayerData(PLAYER_POSITIONS.RCB);
    [SerializeField]
    private PlayerData m_rightBack = new PlayerData(PLAYER_POSITIONS.RB);

    [SerializeField]
    private PlayerData m_leftWing = new PlayerData(PLAYER_POSITIONS.LW);
    [SerializeField]
    private PlayerData m_leftCenterMid = new PlayerData(PLAYER_POSITIONS.LCM);
    [SerializeField]
    private PlayerData m_rightCenterMid = new PlayerData(PLAYER_POSITIONS.RCM);
    [SerializeField]
    private PlayerData m_rightWing = new PlayerData(PLAYER_POSITIONS.RW);

    [SerializeField]
    private PlayerData m_leftCenterForward = new PlayerData(PLAYER_POSITIONS.LCF);
    [SerializeField]
    private PlayerData m_rightCenterForward = new PlayerData(PLAYER_POSITIONS.RCF);

    /// <summary>
    /// All outfield players, as an array so we can go through them easily.
    /// </summary>
    public PlayerData[] OutfieldPlayers
    {
        // A new array is built on every read, holding all left slots and then all right slots
        // rather than grouping them by line; the goalkeeper is not included.
        get { return new PlayerData[] {m_leftBack, m_leftCenterBack, m_leftCenterForward, m_leftCenterMid, m_leftWing, 
            m_rightBack, m_rightCenterBack, m_rightCenterForward, m_rightCenterMid, m_rightWing}; }
    }

    /// <summary>
    /// Texture of the kit
    /// </summary>
    private Texture m_kit_texture;

    /// <summary>
    /// The texture of the kit
    /// </summary>
    public Texture KitTexture
    {
        // SetupTeam also overwrites this whenever it is given a team, so a value set here before
        // that call is lost.
        get { return m_kit_texture; }
        set { m_kit_texture = value; }
    }

    /// <summary>
    /// The number colour for this team
    /// </summary>
    private Color m_kit_number_colour;

    /// <summary>
    /// Get the number colour
    /// </summary>
    public Color KitNumberColour
    {
        // Only SetupTeam sets this, so until it runs with a team AddTeamPlayer passes on the
        // default Color value.
        get {return m_kit_number_colour;}
    }

    /// <summary>
    /// Get a player in the team
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public PlayerData GetPlayer(OUTFIELD_PLAYER_POSITIONS position)
    {
        // Maps each outfield enum value to the slot with the same name; the goalkeeper cannot be
        // requested here.
        switch (position)
        {
            case OUTFIELD_PLAYER_POSITIONS.LB:
                return m_leftBack;
            case OUTFIELD_PLAYER_POSITIONS.LCB:
                return m_leftCenterBack;
            case OUTFIELD_PLAYER_POSITIONS.LCF:
                return m_leftCenterForward;
            case OUTFIELD_PLAYER_POSITIONS.LCM:
                return m_leftCenterMid;
            case OUTFIELD_PLAYER_POSITIONS.LW:
                return m_leftWing;
            case OUTFIELD_PLAYER_POSITIONS.RB:
                return m_rightBack;
            case OUTFIELD_PLAYER_POSITIONS.RCB:
                return m_rightCenterBack;
            case OUTFIELD_PLAYER_POSITIONS.RCF:
                return m_rightCenterForward;
            case OUTFIELD_PLAYER_POSITIONS.RCM:
                return m_rightCenterMid;
            case OUTFIELD_PLAYER_POSITIONS.RW:
                return m_rightWing;
        }
        // Any value outside the ten cases falls back to the left back slot, for example an
        // out-of-range number cast in ImportData.
        return m_leftBack;
    }

    /// <summary>
    /// Get the players position on this team now
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public PLAYER_POSITIONS GetPlayerPosition(MatchPlayer player)
    {
        // Matches by MatchPlayer reference over the outfield slots only, and returns the slot's
        // fixed position rather than its role in the current formation.
        foreach (PlayerData p in OutfieldPlayers)
        {
            if (p.MatchPlayer != null && p.MatchPlayer == player)
            {
                return p.m_position;
            }
        }

        Debug.LogWarning("Player not found in team");
        // When no slot holds the player, including the goalkeeper's MatchPlayer, a warning is
        // logged and RCF is returned, so callers cannot tell a miss from a real right centre
        // forward.
        return PLAYER_POSITIONS.RCF;
    }

    /// <summary>
    /// Get all the match players as a list
    /// </summary>
    /// <returns></returns>
    public List<MatchPlayer> GetAllPlayers(bool only_active = true)
    {
        // The list is built fresh on each call in OutfieldPlayers order, so changing it does not
        // affect the team.
        List<MatchPlayer> all_players = new List<MatchPlayer>();
        foreach (PlayerData p in OutfieldPlayers)
        {
            if (p.MatchPlayer != null) 
            {
                // With only_active true, the default, players whose GameObject is inactive are
                // skipped; ImportData activates every player it loads, so those players count.
                if (!only_active || p.MatchPlayer.GameObject.activeSelf)
                {
                    all_players.Add(p.MatchPlayer);
                }
            }
        }

        return all_players;
    }

    /// <summary>
    /// Setup the team data (players, positions and kit)
    /// </summary>
    /// <param name="team_data"></param>
    public void SetupTeam(Team team_data = null)
    {
        // With a null team nothing changes, and the kit and slot players stay as they were.
        if (team_data != null)
        {
            // The flag tells the kit loader whether this team is the active team.
            m_kit_texture = KitManager.LoadKit(TeamManager.ActiveTeam == team_data, true);
            m_kit_number_colour = team_data.KitNumberColor;

            // Setup the positions

            PlayerData[] def;
            PlayerData[] mid;
            PlayerData[] att;

            // Each formation splits the ten outfield slots into defence, midfield and attack
            // arrays, in the order they will be filled. The same slot can sit in different lines:
            // in 3-4-3 the right back slot is the first midfielder and the right wing slot is the
            // first attacker.
            switch (team_data.CurrentFormation)
            {
                case "3-4-3":
                    def =
                        new PlayerData[] {
                            m_leftBack,
                            m_leftCenterBack,
                            m_rightCenterBack
                        };
                    mid =
                        new PlayerData[] {
                            m_rightBack,
                            m_leftWing,
                            m_leftCenterMid,
                            m_rightCenterMid,
                        };
                    att =
                        new PlayerData[] {
                            m_rightWing,
                            m_leftCenterForward,
                            m_rightCenterForward,
                        };
                    break;
                case "3-5-2":
                    def =
                        new PlayerData[] {
                            m_leftBack,
                            m_leftCenterBack,
                            m_rightCenterBack
                        };
                    mid =
                        new PlayerData[] {
                            m_rightBack,
                            m_leftWing,
                            m_leftCenterMid,
                            m_rightCenterMid,
                            m_rightWing,
                        };
                    att =
                        new PlayerData[] {
                            m_leftCenterForward,
                            m_rightCenterForward,
                        };
                    break;
                case "4-4-2":
                    def =
                        new PlayerData[] {
                            m_leftBack,
                            m_leftCenterBack,
                            m_rightCenterBack,
                            m_rightBack
                        };
                    mid =
                        new PlayerData[] {
                            m_leftWing,
                            m_leftCenterMid,
                            m_rightCenterMid,
                            m_rightWing,
                        };
                    att =
                        new PlayerData[] {
                            m_leftCenterForward,
                            m_rightCenterForward,
                        };
                    break;
                case "4-3-3":
                    def =
                        new PlayerData[] {
                            m_leftBack,
                            m_leftCenterBack,
                            m_rightCenterBack,
                            m_rightBack
                        };
                    mid =
                        new PlayerData[] {
                            m_leftWing,
                            m_leftCenterMid,
                            m_rightCenterMid,
                        };
                    att =
                        new PlayerData[] {
                            m_rightWing,
                            m_leftCenterForward,
                            m_rightCenterForward,
                        };
                    break;
                case "4-5-1":
                    def =
                        new PlayerData[] {
                            m_leftBack,
                            m_leftCenterBack,
                            m_rightCenterBack,
                            m_rightBack
                        };
                    mid =
                        new PlayerData[] {
                            m_leftWing,
                            m_leftCenterMid,
                            m_rightCenterMid,
                            m_rightWing,
                            m_leftCenterForward,
                        };
                    att =
                        new PlayerData[] {
                            m_rightCenterForward,
                        };
                    break;
                case "5-3-2":
                    def =
                        new PlayerData[] {
                            m_leftBack,
                            m_leftCenterBack,
                            m_rightCenterBack,
                            m_rightBack,
                            m_leftWing,
                        };
                    mid =
                        new PlayerData[] {
                            m_leftCenterMid,
                            m_rightCenterMid,
                            m_rightWing,
                        };
                    att =
                        new PlayerData[] {
                            m_leftCenterForward,
                            m_rightCenterForward,
                        };
                    break;
                case "5-4-1":
                    def =
                        new PlayerData[] {
                            m_leftBack,
                            m_leftCenterBack,
                            m_rightCenterBack,
                            m_rightBack,
                            m_leftWing,
                        };
                    mid =
                        new PlayerData[] {
                            m_leftCenterMid,
                            m_rightCenterMid,
                            m_rightWing,
                            m_leftCenterForward,
                        };
                    att =
                        new PlayerData[] {
                            m_rightCenterForward,
                        };
                    break;
                // Any formation string not listed above uses the same layout as 4-4-2.
                default:
                    def =
                        new PlayerData[] {
                            m_leftBack,
                            m_leftCenterBack,
                            m_rightCenterBack,
                            m_rightBack
                        };
                    mid =
                        new PlayerData[] {
                            m_leftWing,
                            m_leftCenterMid,
                            m_rightCenterMid,
                            m_rightWing,
                        };
                    att =
                        new PlayerData[] {
                            m_leftCenterForward,
                            m_rightCenterForward,
                        };
                    break;
            }

            // These counts come from the team, not from the array lengths chosen above, so they
            // must agree with the formation picked in the switch for the indexing below to stay
            // inside each array.
            int num_in_def = team_data.GetNumInFormationArea(Team.FormationArea.Defence);
            int num_in_mid = team_data.GetNumInFormationArea(Team.FormationArea.Midfield);
            int num_in_att = team_data.GetNumInFormationArea(Team.FormationArea.Forward);

            // Loop through the team working
            // out who is in which position
            for (int i = 0; i < team_data.MatchDayPlayers.Count; i++)
            {
                // Match-day order is goalkeeper first, then defenders, midfielders and attackers.
                // With 4-3-3, i 1 to 4 fill def[0..3], and i 5 gives mid[5-5], the left wing slot.
                // i 8 gives att[8-(4+3+1)] = att[0], the right wing slot, and i 10 gives att[2].
                if (i == 0)
                {
                    m_goalkeeper.Player = team_data.MatchDayPlayers[0];
                }
                else if (i >= 1 && i <= num_in_def)
                {
                    def[i-1].Player = team_data.MatchDayPlayers[i];
                } 
                else if (i > num_in_def && i <= num_in_def + num_in_mid)
                {
                    mid[i - (num_in_def+1)].Player = team_data.MatchDayPlayers[i];
                }
                else
                {
                    // Every index past defence and midfield counts as attack, so the match-day
                    // list should hold no more than one plus the three counts.
                    att[i - (num_in_def + num_in_mid + 1)].Player = team_data.MatchDayPlayers[i];
                }
            }
        }
    }

    /// <summary>
    /// Import the data from the JSON value given
    /// </summary>
    /// <param name="json_val"></param>
    public void ImportData(JSONValue json_val, Transform chance_manager_transform, string player_name_prefix = "", System.Action<JSONObject,PlayerData> player_callback = null)
    {
        // Expects an array of objects, each with a numeric "position" cast to
        // OUTFIELD_PLAYER_POSITIONS and a "player_json" value passed to the player's own
        // ImportData.
        JSONArray players = json_val.Array;
        foreach (JSONValue player in players)
        {  
            OUTFIELD_PLAYER_POSITIONS pos = (OUTFIELD_PLAYER_POSITIONS)(int)player.Obj["position"].Number;
            PlayerData pd = GetPlayer(pos);
            MatchPlayer mp = pd.MatchPlayer;
            // A slot that already has a MatchPlayer reuses it, so importing again updates existing
            // players instead of spawning new ones.
            if (mp == null) mp = this.AddTeamPlayer(pd, player_name_prefix, chance_manager_transform);
            // Activation matters because GetAllPlayers skips inactive players by default.
            mp.gameObject.SetActive(true);
            mp.ImportData(player.Obj["player_json"]);

            // The callback receives the raw JSON object and the slot, so the caller can read extra
            // fields for each player.
            if (player_callback != null) player_callback(player.Obj,pd);
        }
    }

    /// <summary>
    /// Add a player to the team data
    /// </summary>
    /// <param name="player_data"></param>
    public MatchPlayer AddTeamPlayer(PlayerData player_data, string player_name_prefix, Transform chance_manager_transform, Texture kit_texture_override = null)
    {
        // The object is named as the prefix plus the slot position, e.g. prefix "Home_" and slot
        // LB give "Home_LB".
        var player_object = new GameObject(player_name_prefix + player_data.m_position);
        MatchPlayer match_player = player_object.AddComponent<MatchPlayer>();
        // The model is looked up through PlayerID, which reads the slot's Player, so a Player must
        // be assigned first, as SetupTeam does.
        if (player_data != null) match_player.SetModelReference(PlayerManager.LoadMatchPlayer(player_data.PlayerID));
        player_object.transform.parent = chance_manager_transform;

        // An override texture takes priority over the team kit; the number comes from the slot's
        // fixed position, not its formation role.
        match_player.SetupKit((kit_texture_override != null) ? kit_texture_override : m_kit_texture, KitManager.LoadKitNumberForPosition(player_data.m_position), m_kit_number_colour);

        // This back-link is what lets GetPlayer, GetAllPlayers and later ImportData calls find
        // this player.
        player_data.MatchPlayer = match_player;
        return match_player;
    }
}
