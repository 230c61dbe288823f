/*
 * Plays a goal or save replay on a scoreboard by flipping a UITexture through frames loaded from
 * Resources folders, phase by phase, with text-effect pauses and closing captions. Play picks the
 * phases, loads and caches each folder's frames, and activates the object so Update runs. Update
 * turns elapsed time into a frame count and walks the phases to find the matching frame. When the
 * frames run out, each custom string shows for one second, then Stop unloads the textures, hides
 * the view and fires ScoreboardEndedCallback.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One replay segment: either a frame range from one folder repeated m_iterationCount times, or,
/// when it has text effects, a pause in which one of those effects plays.
/// </summary>
[System.Serializable]
public class VideoFramePhase
{
    [SerializeField]
    private string m_folderName;
    public string FolderName { get { return m_folderName; } }

	[SerializeField]
	private bool m_playAllFrames;
	public bool PlayAllFrames { get { return m_playAllFrames; } }
    
	[SerializeField]
    private int m_iterationCount;
	
	[SerializeField]
	private int m_startFrame;

	public int StartFrame { set { m_startFrame = value; } }

	[SerializeField]
	private int m_frameCount;
	
	public int FrameCount { set { m_frameCount = value; } }

	[SerializeField]
	private EffectManager[] m_textEffects;
	private int m_effectIndex;
	
	/// <summary>
	/// endFrame is inclusive, so 10 to 14 gives five frames.
	/// </summary>
	public VideoFramePhase(int startFrame, int endFrame, int iterationCount)
	{
		this.m_startFrame = startFrame;
		this.m_frameCount = endFrame - startFrame + 1;
		this.m_iterationCount = iterationCount;
	}
	
	/// <summary>
	/// Maps a frame count within this phase to a folder frame, or returns -1 once the phase is used
	/// up. Start 10 with five frames and two iterations gives a total of 10, and index 7 maps to 7
	/// % 5 + 10 = 12.
	/// </summary>
	public int GetFrameIndex(int index)
	{
		if (index < TotalFrameCount)
		{
			return index % m_frameCount + m_startFrame;
		}

		return -1;
	}
	
	public int TotalFrameCount
	{
		get
		{
			return m_iterationCount * m_frameCount;
		}
	}
	
	/// <summary>
	/// With exactly one effect, the index keeps its current value, which starts at 0.
	/// </summary>
	public void ShuffleRandomTextEffectIndex ()
	{
		if (m_textEffects.Length > 1) {
			m_effectIndex = Random.Range(0, m_textEffects.Length);
		}
	}
	
	public EffectManager TextEffect {
		get {
			if (m_textEffects.Length == 0) return null;
			return m_textEffects[m_effectIndex];
		}
	}
}

/// <summary>
/// Wraps a phase array so that arrays of whole phase sets can be serialized.
/// </summary>
[System.Serializable]
public class VideoFramePhases
{
	[SerializeField]
	private VideoFramePhase[] m_framePhases;

	public VideoFramePhase[] Phases { get { return m_framePhases; } set { m_framePhases = value; } }
}

public class ScoreboardVideoView : MonoBehaviour
{
    /// <summary>
    /// Seconds each custom caption stays on screen.
    /// </summary>
    private const float CUSTOM_STRING_TIME = 1f;

	[SerializeField]
	private UIButton m_skipButton;

    [SerializeField]
    private UITexture m_bgTexture;

    /// <summary>
    /// Frames cached per folder name; InitializeTexturesAndPhases fills it and UnloadTextures
    /// empties it.
    /// </summary>
    private Dictionary<string, Object[]> m_mapTextures = new Dictionary<string, Object[]>();
    [SerializeField]
    private EffectManager m_matchInfoText, m_shootingSpeed;

	private Object[] m_textures;
    private VideoFramePhase[] m_currentFramePhases;
	
	[SerializeField]
	private VideoFramePhases[] m_goalScoredFramePhases, m_goalScoredWithHighShotSpeedFramePhases;

	[SerializeField]
	private VideoFramePhase[] m_goalSavedFramePhases;
	
	private string m_currentFolderName;
    private float m_time;
    private int m_FPS = 15;
    /// <summary>
    /// Starts at -1 so that frame 0 on the first Update counts as new.
    /// </summary>
    private int m_index = -1;
    public static System.Action ScoreboardEndedCallback;

    /// <summary>
    /// Number of text-effect phases already played in this replay; Update skips that many before
    /// starting the next.
    /// </summary>
    private int m_currentTextFX;
    /// <summary>
    /// Captions shown after the frames. Play adds to this list and only Stop clears it.
    /// </summary>
    private List<string> m_customStrings = new List<string>();
    /// <summary>
    /// Negative while frames are playing; from 0 it measures time on the current caption.
    /// </summary>
    private float m_customStringTimer = -1f;
	private int m_currentCustomStringIndex;

	private EffectManager m_currentEffectManager;
	
	void Start()
	{
		// Starts hidden so that Update does nothing until Play activates the object.
		NGUITools.SetActiveSelf (this.gameObject, false);
		EventDelegate.Add(m_skipButton.onClick, HandleSkipButtonClick);
	}
			
	void HandleSkipButtonClick ()
	{
		Stop ();
	}
	
	void OnDestroy ()
	{
		EventDelegate.Remove(m_skipButton.onClick, HandleSkipButtonClick);
	}
	
	/// <summary>
	/// Shots under 70 MPH pick a random normal set. Faster shots pick a high-speed set whose last
	/// phase's text effect shows the speed. Three args (scorer name and two scores) add two strings
	/// after the video.
	/// </summary>
	public void Play(ScoreboardEvent scoreboardEvent, int FPS = 15, params object[] args)
    {
		switch (scoreboardEvent) {
			case ScoreboardEvent.GoalScored:
				int kickingSpeed = Mathf.FloorToInt(FlickControlSystemTom.Instance.ShotSpeedInMPH);
				string kickingTeamName = TeamManager.ActiveTeam.Name;
				int playerPosition = (int)MatchChanceManager.Instance.m_human_player.m_position;
				m_shootingSpeed.Text = kickingSpeed + " MPH";
				if (kickingSpeed < 70) {
    
					// Normal shots pick one phase set at random and reshuffle which text effect
					// each phase uses.
					m_currentFramePhases = m_goalScoredFramePhases[Random.Range(0, m_goalScoredFramePhases.Length)].Phases;

					foreach (var v in m_currentFramePhases) {
						v.ShuffleRandomTextEffectIndex();
					}
				} else {
					m_currentFramePhases = m_goalScoredWithHighShotSpeedFramePhases[Random.Range(0, m_goalScoredWithHighShotSpeedFramePhases.Length)].Phases;
					
					foreach (var v in m_currentFramePhases) {
						v.ShuffleRandomTextEffectIndex();
					}
					
					int lastFrameIndex = m_currentFramePhases.Length - 1;
					if (lastFrameIndex >= 0 && m_currentFramePhases[lastFrameIndex].TextEffect != null) {
						m_currentFramePhases[lastFrameIndex].TextEffect.SetText(m_shootingSpeed.Text, true);
					}
				}
				
				// Any other argument count, or a first argument that is not a string, adds no
				// captions; args[1] and args[2] must be boxed ints for these casts.
				if (args.Length == 3) {
					string scorerName = args[0] as string;
					int activeTeamScore = (int)args[1];
					int passiveTeamScore = (int)args[2];
					
					if (scorerName != null)
					{
						m_customStrings.Add (scorerName);
						m_customStrings.Add (activeTeamScore + "  -  " + passiveTeamScore);
					}
				}
			break;
			case ScoreboardEvent.GoalSaved:
				m_currentFramePhases = m_goalSavedFramePhases;
				m_customStrings.Add ("GOAL SAVED");
			break;
		}

        // Returns without showing anything if no phase array has been chosen.
        if (m_currentFramePhases == null)
        {
            return;
        }

        InitializeTexturesAndPhases(m_currentFramePhases);

        m_FPS = FPS;
        m_currentTextFX = 0;
        m_time = 0;
        m_index = -1;
		// Stop unloads the cached textures, so the first phase looks its folder up again.
		m_currentFolderName = null;
		m_currentEffectManager = null;
        NGUITools.SetActiveSelf(this.gameObject, true);
    }
    
    /// <summary>
    /// Loads every asset in each phase's Resources folder once and caches it, and stretches
    /// PlayAllFrames phases to cover all loaded frames from index 0. Returns false as soon as a
    /// load yields null, leaving later phases unprepared.
    /// </summary>
    bool InitializeTexturesAndPhases(VideoFramePhase[] phases)
    {
	    for (int i = 0; i < phases.Length; i++)
        {
            Object[] textures;
            string dictionaryItemName = phases[i].FolderName;
            if (!m_mapTextures.ContainsKey(dictionaryItemName))
            {  
                textures = Resources.LoadAll(dictionaryItemName);
                if (textures == null)
                {
                    return false;
                }
                m_mapTextures.Add(dictionaryItemName, textures);
            }
            else
            {
                textures = m_mapTextures[dictionaryItemName];
            }
			
			if (phases[i].PlayAllFrames)
			{
				 phases[i].StartFrame = 0;
				 phases[i].FrameCount = textures.Length;
			}
        }
        
        return true;
    }

    /// <summary>
    /// Unloads every cached asset and empties the cache, so the next Play loads from Resources
    /// again.
    /// </summary>
    void UnloadTextures()
    {
        foreach (KeyValuePair<string, Object[]> itemTexture in m_mapTextures)
        {
            Object[] textures = itemTexture.Value;
            for (int i = 0; i < textures.Length; i++)
            {
                Resources.UnloadAsset(textures[i]);
            }
        }
        m_mapTextures.Clear();
    }

    /// <summary>
    /// The callback runs after the view is hidden, and the current text effect is reset after that.
    /// </summary>
    void Stop()
    {
		UnloadTextures();
		m_customStrings.Clear();
		m_customStringTimer = -1f;
		NGUITools.SetActiveSelf(this.gameObject, false);
		if (ScoreboardEndedCallback != null)
		{
            ScoreboardEndedCallback();
        }
		if (m_currentEffectManager != null) {
			m_currentEffectManager.ResetAnimation();
		}
		NGUITools.SetActiveSelf(m_matchInfoText.gameObject, false);
	}
	
	/// <summary>
	/// Passed to PlayAnimation so that a finished text effect hides itself.
	/// </summary>
	void OnTextFXFinish() {
		m_currentEffectManager.gameObject.SetActive(false);
	}
    
    void Update()
    {
		// While a text effect plays, m_time does not advance, so the frames resume where they
		// stopped.
		if (m_currentEffectManager != null && m_currentEffectManager.Playing) {
			return;
		}
		
        // Caption phase: each time the timer passes one second, it carries the excess over and
        // moves to the next caption, stopping after the last one.
        if (m_customStringTimer >= 0)
        {
			m_customStringTimer += Time.deltaTime;
			if (m_customStringTimer >= CUSTOM_STRING_TIME) {

				m_customStringTimer -= CUSTOM_STRING_TIME;
				++m_currentCustomStringIndex;
				if (m_currentCustomStringIndex >= m_customStrings.Count) {
					Stop();
					return;
				}

				m_matchInfoText.SetText(m_customStrings[m_currentCustomStringIndex], false);
			}
			return;
		}

		m_time += Time.deltaTime;
		// At 15 FPS and 0.5 seconds, i is 7; if i matches the last value, no new frame is shown.
		int i = (int)(m_time * m_FPS);

		if (i == m_index)
        {
            return;
        }
        
        m_index = i;
        int frameIndex = -1;

		int j = 0;
		int k = 0;
		// Walks the phases, subtracting each frame phase's total from i until one contains it.
		// Text-effect phases use no frames: the first one not yet played starts its effect and
		// shows frame 0 of its folder, and ones already played are skipped.
		for (; j < m_currentFramePhases.Length; ++j)
		{
			// Frames are indexed in the folder of the phase being examined; the folder is tracked
			// so the dictionary lookup happens only when it changes.
			if (m_currentFolderName != m_currentFramePhases[j].FolderName)
			{
				m_textures = m_mapTextures[m_currentFramePhases[j].FolderName];
				if (m_textures == null)
				{
					return;
				}
				m_currentFolderName = m_currentFramePhases[j].FolderName;
			}

			if (m_currentFramePhases[j].TextEffect != null) {
				if (k == m_currentTextFX)
				{
					m_currentTextFX++;
					frameIndex = 0;
					m_currentEffectManager = m_currentFramePhases[j].TextEffect;
					m_currentEffectManager.gameObject.SetActive(true);
					m_currentEffectManager.ResetAnimation();
					m_currentEffectManager.PlayAnimation(OnTextFXFinish);
					break; 
				}
				k++;
	            continue;
	        }

			frameIndex = m_currentFramePhases[j].GetFrameIndex(i);
			if (frameIndex != -1)
			{
				break;
			}
			i -= m_currentFramePhases[j].TotalFrameCount;
		}

		// When i lies beyond all phases, the replay either stops now or starts the captions,
		// showing the first one at once.
		if (frameIndex == -1) {
			if (m_customStrings.Count == 0)
			{
				Stop();
			}
			else
			{
				m_customStringTimer = 0f;
				m_currentCustomStringIndex = 0;			
				NGUITools.SetActiveSelf(m_matchInfoText.gameObject, true);
				m_matchInfoText.SetText(m_customStrings[0], false);
			}
			return;
		}

		m_bgTexture.mainTexture = (Texture)m_textures[frameIndex];
    }
    
    
}
