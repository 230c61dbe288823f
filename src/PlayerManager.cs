/*
 * Loads the list of player IDs from a text resource and uses it to spawn player prefabs from two
 * Resources folders, one for match models and one for front-end menu models. Awake registers the
 * singleton and fills the ID array, and the static helpers all read that array through Instance.
 * When a requested prefab is missing, both loaders fall back to a prefab named by a random ID from
 * the list.
 */
using UnityEngine;
using System;

/// <summary>
/// Manages the player objects in the game (via ids) and their corresponding game object style -  front end and kit style.
/// </summary>

public class PlayerManager : MonoSingleton<PlayerManager>
{
    private const string matchPlayersPath = "players match/";
    private const string frontEndPlayersPath = "players FE/";

    private string[] m_playerIDs;

    void Awake()
    {
        MonoSingleton<PlayerManager>.Instance = this;
        InitPlayerIDs();
    }

    void Start()
    {
        // get the player ids from the resource folder
        InitPlayerIDs();
    }

    /// <summary>
    /// Splits the PlayerIDs text on CR and LF with empty entries removed, so Windows line endings
    /// and blank lines add no IDs: two names separated by a CR LF pair and a blank line give two
    /// IDs. Unused assets are unloaded straight after the split.
    /// </summary>
    public void InitPlayerIDs()
    {
        char[] newlineDelims = {'\r', '\n'};
        m_playerIDs = ((TextAsset)Resources.Load("PlayerIDs")).text.Split(newlineDelims, StringSplitOptions.RemoveEmptyEntries);
        Resources.UnloadUnusedAssets();
    }
    
    public static int NumberOfPlayers
    {
        get 
        {
            return Instance.m_playerIDs.Length;
        }
    }
    
    public static string RandomPlayerID
    {
        get 
        {
            if(IsInitialized)
            {
                // Returns "NA" when the singleton is not initialized or the array is null;
                // otherwise the integer Random.Range excludes its maximum, so any index from 0 to
                // Length - 1 can be picked.
                return Instance.m_playerIDs != null ? Instance.m_playerIDs[UnityEngine.Random.Range(0, Instance.m_playerIDs.Length)] : "NA";
            }
            return "NA";

        }
    }

    public string[] PlayerIDs
    {
        get {return m_playerIDs;}
    }

    public static PlayerModelReferences LoadMatchPlayer(string id)
    {
        GameObject playerModelResource = Resources.Load<GameObject>(matchPlayersPath + id);

        // Resources.Load returns null when nothing exists at the path, which is how an empty or
        // unknown ID reaches the random fallback.
        if(playerModelResource == null)
        {
            int idx = UnityEngine.Random.Range(0, Instance.m_playerIDs.Length);
            string rescourcePath = matchPlayersPath + Instance.m_playerIDs[idx];
            playerModelResource = Resources.Load<GameObject>(rescourcePath);
            Debug.LogWarning("No player model id supplied, randomly selected " + rescourcePath + " instead");
        }
        return GameObject.Instantiate(playerModelResource).GetComponent<PlayerModelReferences>();
    }
    
    public static MainMenu3DPlayerView LoadFrontEndPlayer(string id)
    {
        GameObject playerModelResource = Resources.Load<GameObject>(frontEndPlayersPath + id);

        if(playerModelResource == null)
        {
            Debug.LogError("No player prefab file named \"" + id + "\" found in the Resources\\" + frontEndPlayersPath);
            playerModelResource = Resources.Load<GameObject>(frontEndPlayersPath + Instance.m_playerIDs[UnityEngine.Random.Range(0, Instance.m_playerIDs.Length)]);
        }

        return  GameObject.Instantiate(playerModelResource).GetComponent<MainMenu3DPlayerView>();
    }


    public static void UnloadPlayer(GameObject go)
    {
        Destroy(go);
        Resources.UnloadUnusedAssets();
    }

    public static int GetPlayerIndex(string id)
    {
        // Array.IndexOf returns -1 when the ID is not in the list; GetPlayerIDByIndex is the
        // reverse lookup.
        return Array.IndexOf(Instance.m_playerIDs, id);
    }

    public static string GetPlayerIDByIndex(int index)
    {
        return Instance.m_playerIDs[index];
    }
}
