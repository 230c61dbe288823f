/*
 * A singleton that plays crowd audio through MasterAudio. It starts the generic crowd sound in
 * Start, reacts to match events it subscribes to in Start, and plays an end-of-match crowd sound
 * chosen by the score. The subscription is removed in OnDestroy so the static event no longer
 * calls a destroyed object. The static isMute flag is checked before each play, so setting it
 * blocks new sounds but does not stop sounds that are already playing.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CrowdSoundManager : MonoSingleton<CrowdSoundManager>
{
    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        MatchStateController.MatchEventOccured += MatchEventOccuredHandler;

        // isMute is read only here for the generic sound, so clearing it later does not start that
        // sound.
        if (!isMute)
            MasterAudio.PlaySoundAndForget("CrowdGeneric");
    }

    void OnDestroy()
    {
        MatchStateController.MatchEventOccured -= MatchEventOccuredHandler;
    }

    public static bool isMute = false;

    void MatchEventOccuredHandler(MatchStateController.MatchEvent matchEvent, float minute, params object[] args)
    {
        if (isMute)
            return;

        // A goal plays cheering, a chance fades out cheering and booing over one second, and the
        // end of the match plays the whistle. Goals, chances and misses also set the generic crowd
        // group back to full volume. Any other event is ignored.
        switch (matchEvent)
        {
            case MatchStateController.MatchEvent.GoalScored:
                MasterAudio.PlaySoundAndForget("CrowdCheering");
                MasterAudio.SetGroupVolume("CrowdGeneric", 1);
                break;
            case MatchStateController.MatchEvent.MatchChance:
                MasterAudio.FadeOutAllOfSound("CrowdCheering", 1);
                MasterAudio.FadeOutAllOfSound("CrowdBooing", 1);
                MasterAudio.SetGroupVolume("CrowdGeneric", 1);
                break;
            case MatchStateController.MatchEvent.MatchEnded:
                MasterAudio.PlaySoundAndForget("RefWhistle");
                break;
            case MatchStateController.MatchEvent.GoalMissed:
                MasterAudio.SetGroupVolume("CrowdGeneric", 1);
                break;
            default:
                return;
        }

    }

    /// <summary>
    /// A win plays cheering, a loss plays booing, and a draw plays both, each at volume 0.5,
    /// comparing the active team's score with the passive team's.
    /// </summary>
    public void PlayResultsCrowdSounds()
    {
        if (isMute)
            return;

        if (MatchStateController.Instance.ActiveTeamScore > MatchStateController.Instance.PassiveTeamScore)
        {
            MasterAudio.PlaySoundAndForget("CrowdCheering", 0.5f);
        }
        else if (MatchStateController.Instance.ActiveTeamScore == MatchStateController.Instance.PassiveTeamScore)
        {
            MasterAudio.PlaySoundAndForget("CrowdCheering", 0.5f);
            MasterAudio.PlaySoundAndForget("CrowdBooing", 0.5f);
        }
        else
        {
            MasterAudio.PlaySoundAndForget("CrowdBooing", 0.5f);
        }
    }
}
