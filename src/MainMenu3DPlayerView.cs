/*
 * Drives a main-menu 3D player model on one Animation component. It loops an idle clip with a clip
 * and props for the current fitness state, and it runs moves (turn and pass, catch, throw, wave,
 * trap, run to a spot) as coroutines. Public entry points call StopAllCoroutines before starting a
 * sequence, so only one runs at a time. The m_isInAction and m_isRunning flags decide which later
 * calls may interrupt. Moves that finish by turning back restart the idle cycle for the state
 * RefreshView stored. A separate plinth transform is moved out from under the player at start and
 * can be re-parented or moved on demand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[SelectionBase]
public class MainMenu3DPlayerView : MonoBehaviour {

  #region Nested Classes
  public enum PlayerAction {
    Turn,
    ThrowBall,
    CatchBall,
    Run,
    PassBall,
    LobbingPassBall,
    TrapBall,
    Wave
  }

  /// <summary>
  /// Move requested through StartAction. TurnAndAction maps it onto PlayerAction clips: Pass picks
  /// one of two clips by the lobbing flag, and Wave maps to no clip.
  /// </summary>
  public enum Action {
    Pass,
    Wave,
    Throw,
    Catch
  }

  [System.Serializable]
  class FitnessProp {
    public GameObject[] m_props;

    public void ToggleProps(bool isEnabled)
    {
      foreach(GameObject go in m_props) {
        go.SetActive(isEnabled);
      }
    }
  }
  #endregion

  #region Constants
  /// <summary>
  /// Idle clip name. It is also the Tired entry in fitnessStateAnims, so a tired player's fitness
  /// clip is the idle clip again.
  /// </summary>
  private const string m_idleAnimID = "idle_06";
  #endregion

  #region Serialized variables
  [SerializeField] Plinth m_plinth = null;
  [SerializeField] SkinnedMeshRenderer m_bodyRendererLOD1 = null;
  [SerializeField] Animation m_fitnessStateAnimation = null;
  [SerializeField] GameObject m_goalie_gloves = null;
  [SerializeField] Transform m_bipTransform = null;
  [SerializeField] Transform m_handTransform = null;
  #endregion

  #region Private variables
  Quaternion m_plinthRotation;
  /// <summary>
  /// True from StartAction or TrapBall until the move's coroutine finishes. While it is set,
  /// SetFitnessStateAnimation does nothing.
  /// </summary>
  bool m_isInAction = false;
  /// <summary>
  /// True for the length of a run. TrapBall and StartAction are ignored while it is set.
  /// </summary>
  bool m_isRunning = false;
  Transform m_cachedTransform = null;
  Transform m_ballTransform = null;
  Transform m_plinthTransform = null;

  /// <summary>
  /// Clip name for each move. Every PlayerAction value has an entry, and Turn and Run share one
  /// clip.
  /// </summary>
  Dictionary<PlayerAction, string> m_actionAnims = new Dictionary<PlayerAction, string>()
  {
    {PlayerAction.Turn, "jog_08"},
    {PlayerAction.Run, "jog_08"},
    {PlayerAction.ThrowBall, "overHand_throw_01"},
    {PlayerAction.CatchBall, "catch_stomach_01"},
    {PlayerAction.PassBall, "pass_short_01-RF_WZ"},
    {PlayerAction.LobbingPassBall, "lobpass_01"},
    {PlayerAction.TrapBall, "run_01_08"},
    {PlayerAction.Wave, "wave"}
  };

  /// <summary>
  /// Fitness clip for each state. A state with no entry makes PlayFitnessAnimation throw on lookup.
  /// </summary>
  Dictionary<Player.FitnessState, string> fitnessStateAnims = new Dictionary<Player.FitnessState, string>()
  {
    { Player.FitnessState.ExtremelyTired, "tiredZZZ_idle" },
    { Player.FitnessState.Tired, m_idleAnimID },
    { Player.FitnessState.OK, "stretches" },
    { Player.FitnessState.Fit, "squats" },
    { Player.FitnessState.InForm, "warmup_jump" }
  };

  [SerializeField] AlphaTweener m_lowerZAlphaTweener = null;
  [SerializeField] AlphaTweener m_upperZAlphaTweener = null;

  [SerializeField] FitnessProp[] m_fitnessProps = null;
  /// <summary>
  /// The last group shown by ToggleProps, hidden on its next call. It is never reset to null.
  /// </summary>
  FitnessProp m_currentFitnessProp = null;

  /// <summary>
  /// The state that trap, run and action coroutines return to when they finish.
  /// </summary>
  Player.FitnessState m_currentFitnessState;
  #endregion

  #region Properties
  public Transform CachedTransform { get { return m_cachedTransform; } }
  public bool IsRunning { get { return m_isRunning; } set { m_isRunning = value; } }

  public Plinth PlayerPlinth { get { return m_plinth; } }
  public Transform PlinthTransform { get { return m_plinthTransform; } }
  public SkinnedMeshRenderer BodyRendererLOD1 { get { return m_bodyRendererLOD1; } }
  #endregion

  #region Monobehaviour functions
  /// <summary>
  /// m_plinth must be assigned in the Inspector, or reading its transform throws here.
  /// </summary>
  void Awake()
  {
    m_cachedTransform = transform;
    m_plinthTransform = m_plinth.transform;
  }

  private void Start() 
  {
    // Moves the plinth out from under the player at scene start, so it no longer follows the
    // player's transform.
    UnparentPlinth();
  }
  #endregion

  #region Plinth functions
  public void RepositionPlinth()
  {
    m_plinthTransform.position = m_cachedTransform.position;
  }

  public void ParentPlinth()
  {
    if(m_plinthTransform.parent != m_cachedTransform) {
      m_plinthTransform.parent = m_cachedTransform;
    }
  }

  public void UnparentPlinth()
  {
    if(m_plinthTransform.parent == m_cachedTransform) {
      // Moves the plinth up to the player's grandparent. The player must have a parent; if that
      // parent is a root, the plinth becomes a root.
      m_plinthTransform.parent = m_cachedTransform.parent.parent;
    }
  }
  #endregion

  public void RefreshView(Player.FitnessState fitness)
  {
    // Only stores the state and updates the plinth. The animation changes only when
    // SetFitnessStateAnimation is called.
    m_plinth.SetFitness(fitness);
    m_currentFitnessState = fitness;
  }

  void SetMeshColor(MeshFilter meshFilter, Color32 c)
  {
    // Writes one color into every vertex, using one Color32 per vertex so the array length matches
    // the vertex count.
    Mesh mesh = meshFilter.mesh;
    Vector3[] vertices = mesh.vertices;

    Color32[] colors = new Color32[vertices.Length];
    for(int index = 0, length = colors.Length; index < length; ++index)
      colors[index] = c;
    
    mesh.colors32 = colors;
  }

  #region Props functions
  public void ToggleProps(Player.FitnessState fitness, bool isVisible)
  {
    // The enum's integer value indexes m_fitnessProps. The array must be ordered like
    // Player.FitnessState and be at least that long.
    int currentProp = (int)fitness;

    // Hides the last group shown, so at most one group is visible. Passing isVisible as false only
    // hides.
    if(m_currentFitnessProp != null) {
      m_currentFitnessProp.ToggleProps(false);
    }

    if((m_fitnessProps[currentProp] != null) && isVisible) {
      m_currentFitnessProp = m_fitnessProps[currentProp];
      m_fitnessProps[currentProp].ToggleProps(isVisible);
    }
  }
  #endregion
  
  #region Anim functions
  public void SetToIdleAnimation() 
  {
    // Drops any move in progress where it stands, without turning back, and clears both flags.
    m_fitnessStateAnimation.Stop();
    StopAllCoroutines();
    m_isInAction = m_isRunning = false;
    m_fitnessStateAnimation.Play(m_idleAnimID);
  }

  public void SetFitnessStateAnimation(Player.FitnessState state) 
  {
    // The idle cycle is not restarted during a move. The move's coroutine calls this itself when
    // it ends.
    if(m_isInAction)
      return;
      
    StopAllCoroutines();
    StartCoroutine(PlayIdleAnimation(state));
  }

  /// <summary>
  /// Idle half of a loop with PlayFitnessAnimation. It hides props, fades to idle from a random
  /// point in the clip and waits a random 5 to 100 seconds. Then it starts the fitness clip, which
  /// starts this again when done.
  /// </summary>
  IEnumerator PlayIdleAnimation(Player.FitnessState state)
  {
    ToggleProps(state, false);
    SetAnimationRandomStartingTime(m_idleAnimID);

    FadeToAnimation(m_idleAnimID, 0.1f);

    yield return new WaitForSeconds(Random.Range(5.0f, 100.0f));

    StartCoroutine(PlayFitnessAnimation(state));
  }

  /// <summary>
  /// Predicts where the hand will be mid-catch when facing direction. It rotates the player,
  /// samples the catch clip at normalized time 0.5 and reads the hand position. Then it disables
  /// that state and restores the rotation.
  /// </summary>
  public Vector3 GetHandPosition(Vector3 direction)
  {
    direction.Normalize();

    Quaternion startTransationRotation = m_cachedTransform.rotation;
    m_cachedTransform.rotation = Quaternion.LookRotation(direction);

    AnimationState animationState = m_fitnessStateAnimation[m_actionAnims[PlayerAction.CatchBall]];
    animationState.enabled = true;
    animationState.normalizedTime = 0.5f;
    m_fitnessStateAnimation.Sample();

    Vector3 position = m_handTransform.position;

    animationState.enabled = false;

    m_cachedTransform.rotation = startTransationRotation;

    return position;
  }

  /// <summary>
  /// Turns toward pos and plays the pass clip while trapping, then fades to idle once
  /// trappingDuration has passed. After durationAfterBallTrapped more seconds, it turns back to -Z
  /// over turningDuration and restarts the idle cycle.
  /// </summary>
  IEnumerator TurnAndTrap(Vector3 pos, float turningDuration, float trappingDuration, float durationAfterBallTrapped)
  {
    ToggleProps(m_currentFitnessState, false);

    Quaternion startingRotation = m_cachedTransform.rotation;
    Quaternion endRotation = Quaternion.LookRotation((pos - m_cachedTransform.position).normalized);
    
    // The dot of two unit vectors is the cosine of the angle between them. Below 0.6 (a turn of
    // about 53 degrees or more) the turn clip plays; smaller turns only rotate.
    float dotProduct = Vector3.Dot(m_cachedTransform.forward, (pos - m_cachedTransform.position).normalized);
    if(dotProduct < 0.6f) {
      FadeToAnimation(m_actionAnims[PlayerAction.Turn], 0.1f);
    }

    // Elapsed time uses Time.fixedTime, which advances in fixed-timestep steps.
    float startingTime = Time.fixedTime;
    while(true)
    {
      float delta = Time.fixedTime - startingTime;
      if(delta > turningDuration) {
        m_cachedTransform.rotation = endRotation;

        FadeToAnimation(m_actionAnims[PlayerAction.PassBall], 0.1f);
        break;
      }

      // The fraction runs from 0 to 1. For example, turningDuration 0.5 and delta 0.25 give the
      // rotation halfway between start and end.
      m_cachedTransform.rotation = Quaternion.Slerp(startingRotation, endRotation, delta / turningDuration);
      yield return null;
    }

    startingTime = Time.fixedTime;
    while(true)
    {
      yield return null;

      // Nothing changes until trappingDuration has passed. After that, idle is faded in on every
      // frame of the after-trap window.
      if(Time.fixedTime - startingTime < trappingDuration) {          
        continue;
      } else if(Time.fixedTime - startingTime < trappingDuration + durationAfterBallTrapped) {
        FadeToAnimation(m_idleAnimID, 0.1f);
        continue;
      }

      startingRotation = m_cachedTransform.rotation;
      endRotation = Quaternion.LookRotation(-Vector3.forward);

      startingTime = Time.fixedTime;
      while(true)
      {
        yield return null;

        float delta = Time.fixedTime - startingTime;
        if(delta > turningDuration) {
          m_cachedTransform.rotation = endRotation;
          m_isInAction = false;
          SetFitnessStateAnimation(m_currentFitnessState);
          break;
        }

        m_cachedTransform.rotation = Quaternion.Slerp(startingRotation, endRotation, delta / turningDuration);
      }
    }
  }

  /// <summary>
  /// Faces pos at once, then moves in a straight line to it over duration while the run clip plays.
  /// At the end it snaps to pos, faces -Z, clears m_isRunning and restarts the idle cycle.
  /// </summary>
  IEnumerator ProcessRunToPosition(Vector3 pos, float duration)
  {
    m_isRunning = true;
    m_cachedTransform.rotation = Quaternion.LookRotation((pos - m_cachedTransform.position).normalized);

    float startingTime = Time.fixedTime;

    FadeToAnimation(m_actionAnims[PlayerAction.Run], 0.1f);

    Vector3 startingPosition = m_cachedTransform.position;
    Vector3 dir = pos - startingPosition;
    
    while(true)
    {
      float delta = Time.fixedTime - startingTime;        
      if(delta > duration) {
        m_cachedTransform.rotation = Quaternion.LookRotation(-Vector3.forward);
        m_cachedTransform.position = pos;
        m_isRunning = false;
        SetFitnessStateAnimation(m_currentFitnessState);
        break;
      }

      // With duration 2 and delta 0.5, the player is a quarter of the way along dir.
      m_cachedTransform.position = startingPosition + dir * delta / duration;
      yield return null;
    }
  }

  /// <summary>
  /// Optional turn toward pos, then the action clip for actionDuration, then a fixed 0.5 second
  /// turn back to -Z before the idle cycle restarts. Waving only waits actionDuration.
  /// </summary>
  IEnumerator TurnAndAction(Action action, 
    Vector3 pos, float turningDuration, float actionDuration, 
    float startTimeOfPassingAnimation = 0, bool lobbing = false, Transform ballTransform = null)
  {
    // Only catch and throw keep ballTransform. They need it non-null, because the second loop
    // moves it on every pass.
    if(action == Action.Catch || action == Action.Throw) {
      m_ballTransform = ballTransform;
    }

    ToggleProps(m_currentFitnessState, false);

    Quaternion startingRotation = m_cachedTransform.rotation;
    
    float dotProduct = Vector3.Dot(m_cachedTransform.forward, (pos - m_cachedTransform.position).normalized);
    // A zero turningDuration skips the turn clip. The first pass below then meets delta >= 0 and
    // snaps to endRotation without dividing by zero.
    if(dotProduct < 0.6f && turningDuration > 0.0f) {
      FadeToAnimation(m_actionAnims[PlayerAction.Turn], 0.1f);
    }
    Quaternion endRotation = Quaternion.LookRotation((pos - m_cachedTransform.position).normalized);

    float startingTime = Time.fixedTime;
    while(true)
    {
      float delta = Time.fixedTime - startingTime;
      if(delta >= turningDuration) {
        m_cachedTransform.rotation = endRotation;

        if(actionDuration > 0.0f) {
          string animStr = string.Empty;
          switch(action)
          {
            case Action.Catch: animStr = m_actionAnims[PlayerAction.CatchBall]; break;
            case Action.Wave: break;
            case Action.Pass: animStr = m_actionAnims[(lobbing) ? PlayerAction.LobbingPassBall : PlayerAction.PassBall]; break;
            case Action.Throw: animStr = m_actionAnims[PlayerAction.ThrowBall]; break;
          }

          // Wave leaves animStr empty, so this check decides whether any clip starts for it.
          // startTimeOfPassingAnimation sets where the chosen clip begins, for catch and throw as
          // well as pass.
          if(m_fitnessStateAnimation[animStr] != null) {
            m_fitnessStateAnimation[animStr].time = startTimeOfPassingAnimation;
            FadeToAnimation(animStr, 0.1f);
          }
        }
        break;
      } else {
        m_cachedTransform.rotation = Quaternion.Slerp(startingRotation, endRotation, delta / turningDuration);
      }
      yield return null;
    }

    startingTime = Time.fixedTime;
    float finishingTurningDuration = 0.5f;
    while(true)
    {

      switch(action)
      {
        case Action.Catch:
        case Action.Throw: {
          // Snapping the ball to the hand on every pass keeps it on the animated hand for the
          // whole action.
          m_ballTransform.position = m_handTransform.position; 
          break;
        }
      }
      

      if(action != Action.Wave) {
        yield return null;
        if(Time.fixedTime - startingTime > actionDuration) {
          // The same angle test as above, this time against -Z.
          dotProduct = Vector3.Dot(m_cachedTransform.forward, new Vector3(0.0f, 0.0f, -1.0f));
          if(dotProduct < 0.6f) {
            FadeToAnimation(m_actionAnims[PlayerAction.Turn], 0.1f);
          }

          startingRotation = m_cachedTransform.rotation;
          endRotation = Quaternion.LookRotation(-Vector3.forward);

          startingTime = Time.fixedTime;
          while(true)
          {
            yield return null;

            float delta = Time.fixedTime - startingTime;
            if(delta > finishingTurningDuration) {
              m_cachedTransform.rotation = endRotation;
              m_isInAction = false;
              SetFitnessStateAnimation(m_currentFitnessState);
              break;
            } else {
              m_cachedTransform.rotation = Quaternion.Slerp(startingRotation, endRotation, delta / finishingTurningDuration);
            }
          }
        }
      } else {
        // Waving clears m_isInAction after actionDuration and ends without turning back or
        // restarting the idle cycle.
        float delta = Time.fixedTime - startingTime;
        if(delta >= actionDuration) {
          m_isInAction = false;
          break;
        } else {
          yield return null;
        }
      }
    }
  }
  #endregion

  #region Public animation functions
  /// <summary>
  /// Unlike TrapBall and StartAction, running overrides an action or a run in progress: it cancels
  /// it and snaps the facing to -Z first.
  /// </summary>
  public void RunToPosition(Vector3 pos, float duration)
  {
    if(m_isInAction || m_isRunning) {
      StopAllCoroutines();
      m_cachedTransform.rotation = Quaternion.LookRotation(-Vector3.forward);
      m_isInAction = false;
    }

    StartCoroutine(ProcessRunToPosition(pos, duration));
  }

  /// <summary>
  /// If nothing is playing, it first starts the default clip at 80% of its length, so CrossFade has
  /// a playing clip to blend from.
  /// </summary>
  void FadeToAnimation(string name, float fadeLength)
  {
    if(!m_fitnessStateAnimation.isPlaying) {
      m_fitnessStateAnimation.Play(m_fitnessStateAnimation.clip.name);
      m_fitnessStateAnimation[m_fitnessStateAnimation.clip.name].normalizedTime = 0.8f;
    }

    m_fitnessStateAnimation.CrossFade(name, fadeLength);
  }

  public void TrapBall(Vector3 pos, float turningDuration, float trappingDuration, float durationAfterBallTrapped)
  {
    // Ignored during a run. Otherwise it cancels any move or idle cycle in progress without
    // turning back first.
    if(m_isRunning)
      return;

    StopAllCoroutines();
    StartCoroutine(TurnAndTrap(pos, turningDuration, trappingDuration, durationAfterBallTrapped));
    m_isInAction = true;
  }

  public void StartAction(Action action, Vector3 pos, float turningDuration, float actionDuration,
    float startTimeOfPassingAnimation = 0, bool lobbing = false, Transform ballTransform = null)
  {
    // Same rules as TrapBall: ignored during a run, and otherwise replaces whatever sequence is
    // running.
    if(m_isRunning)
      return;
    
    StopAllCoroutines();
    StartCoroutine(TurnAndAction(action, pos, turningDuration, actionDuration, startTimeOfPassingAnimation, lobbing, ballTransform));        
    m_isInAction = true;
  }
  #endregion

  private void LateUpdate()
  {
    // Runs after animation each frame and zeroes the bip's local x and z. Clips can then move it
    // only vertically, keeping the model over its root.
    Vector3 localPosition = m_bipTransform.localPosition;
    localPosition.z = localPosition.x = 0;

    m_bipTransform.localPosition = localPosition;
  }

  #region PlayFitnessAnimation
  /// <summary>
  /// Fitness half of the loop. It shows the state's props, fades to its clip over one second and
  /// runs the two alpha tweens only while ExtremelyTired plays. After one clip length it returns to
  /// PlayIdleAnimation.
  /// </summary>
  IEnumerator PlayFitnessAnimation(Player.FitnessState state)
  {
    ToggleProps(state, true);

    FadeToAnimation(fitnessStateAnims[state], 1.0f);

    if(state == Player.FitnessState.ExtremelyTired) {
      m_lowerZAlphaTweener.BeginTween();
      m_upperZAlphaTweener.BeginTween();
    }

    yield return new WaitForSeconds(GetAnimationLength(fitnessStateAnims[state]));

    if(state == Player.FitnessState.ExtremelyTired) {
      m_lowerZAlphaTweener.StopTween();
      m_upperZAlphaTweener.StopTween();
    }

    StartCoroutine(PlayIdleAnimation(state));
  }

  float GetAnimationLength(string animID)
  {
    // Reads the clip length from the Animation on the same object. An ID with no state there
    // throws.
    return m_fitnessStateAnimation.GetComponent<Animation>()[animID].length;
  }

  void OnDisable() 
  {
    // Resets the facing to -Z so the view starts that way when next enabled. The coroutines stop
    // with the object, so their action and run flags are cleared too.
    m_cachedTransform.rotation = Quaternion.LookRotation(-Vector3.forward);
    m_isInAction = m_isRunning = false;
  }

  void SetAnimationRandomStartingTime(string animID)
  {
    m_fitnessStateAnimation.GetComponent<Animation>()[animID].time = Random.Range(0.0f, m_fitnessStateAnimation.GetComponent<Animation>()[animID].length);
  }
  #endregion

  public void ToggleGloves(bool isEnabled) 
  {
    m_goalie_gloves.SetActive(isEnabled);
  }
}
