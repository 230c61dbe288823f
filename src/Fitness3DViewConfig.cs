/*
 * Holds inspector-set tuning for ball actions. Each FitnessBallActionSettings gives an action its
 * name, control flag, animation, ball-contact time, ball speed scaling, movement curve and
 * distance range. Fitness3DViewConfig groups six of these with a player turn speed and a ball move
 * scale factor.
 */
using UnityEngine;

[System.Serializable]
public class FitnessBallActionSettings
{
    public string name;
    public bool  isControl;

    public Animation    animation;
    public float        ballContactAnimationTime = 0.4f;
    public float        ballSpeedScaleFactor     = 1f;
    public float        ballSpeedScaleFactorMax  = 1.2f;

    public AnimationCurve   movementCurve;

    public float    minDistance;
    public float    maxDistance = float.MaxValue;

    public bool     isTurnToSource= true;

    public string GetAnimationName()
    {
        // Needs animation and its clip assigned before it is called.
        return animation.clip.name;
    }
}

public class Fitness3DViewConfig : MonoBehaviour 
{
    public FitnessBallActionSettings fitnessActionPassBall;
    public FitnessBallActionSettings fitnessActionPassShortBall;
    public FitnessBallActionSettings fitnessActionLobBall;
    public FitnessBallActionSettings fitnessActionThrowBall;
    public FitnessBallActionSettings fitnessActionTrapBall;
    public FitnessBallActionSettings fitnessActionHeaderBall;

    public float    playerMaxTurnSpeed = .25f;
    public float    ballMaxMoveScaleFactor = 0.7f;
}
