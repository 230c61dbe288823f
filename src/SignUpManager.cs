/*
 * Drives the sign-up flow, whose last screen is index 2 of m_signUpScreens. Next asks the current
 * screen to approve. It then either advances with a title slide or, from the last screen, submits
 * the gathered team details through Parse sign-up or user initialisation. Screens add entries
 * through AddTeamInitDetail, and the final submit sends them all. A random captain model is loaded
 * at Start; on success it celebrates before the mask fades and MainMenu loads, and on failure the
 * buttons are re-enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SignUpManager : MonoSingleton<SignUpManager> {
	public const float TransitionLerpDuration = 0.5f;
	
	#region SerializeField
	[SerializeField] private UILabel m_title;
	
	[SerializeField] private UIButton m_nextButton;
	[SerializeField] private UIButton m_backButton;
	[SerializeField] private UILabel m_nextButtonLabel;
	
	[SerializeField] private TweenPosition m_titleTween;
	
	[SerializeField] private SignUpView[] m_signUpScreens;
	/// <summary>
	/// The click handlers keep this index in the range 0 to 2.
	/// </summary>
	private int m_currentSignUpScreenIndex = 0;
	
	/// <summary>
	/// Titles match m_signUpScreens by index.
	/// </summary>
	[SerializeField] private string[] m_screenTitles;
	
	[SerializeField] private MeshRenderer m_backgroundMaskRenderer;
	
	[SerializeField] private Camera m_playerCamera;
	
	[SerializeField] private GameObject m_spinnerGO;
	#endregion
	
	private PlayerModelReferences m_captainModelRefs;
	
	private Dictionary<string, object> m_teamInitDetails = new Dictionary<string, object>();

	#region Property
	public Camera PlayerCamera {
		get { return m_playerCamera; }
	}

	public PlayerModelReferences CaptainModelRefs {
		get { return m_captainModelRefs; }
	}
	
	public string CaptainPlayerID { get; private set; }

	public bool IsTransitioning { get; private set; }
	#endregion
	
	#region UNITY
	private void Awake() {
		// Instance is set in Awake, before any Start runs, so screens can use it from their own
		// Start.
		Instance = this;
	}
	
	private void Start() {
		PlayerCamera.enabled = false;
		m_backButton.isEnabled = false;
		
		m_backgroundMaskRenderer.enabled = false;

		EventDelegate.Add(m_nextButton.onClick, HandleNextButtonClicked);
		EventDelegate.Add(m_backButton.onClick, HandleBackButtonClicked);
		
		BackgroundMask.UnmaskBackground(1f);
		
		// The random ID is later sent as the captain's "model" detail.
		CaptainPlayerID = PlayerManager.RandomPlayerID;
		m_captainModelRefs = PlayerManager.LoadMatchPlayer(CaptainPlayerID);
		m_captainModelRefs.m_model_base_transform.position = new Vector3(-5f, 0f, 0f);
		SetTitle(m_screenTitles[0]);
	}
	
	private void OnDestroy() {
		EventDelegate.Remove(m_nextButton.onClick, HandleNextButtonClicked);
		EventDelegate.Remove(m_backButton.onClick, HandleBackButtonClicked);
	}
	#endregion
	
	#region Coroutine
	private IEnumerator GoToNextScreen() {
			m_nextButton.isEnabled = m_backButton.isEnabled = false;
			
			// This check stops the index at 2; reaching 2 turns the Next label into PLAY.
			if (m_currentSignUpScreenIndex < 2) {
				m_signUpScreens[m_currentSignUpScreenIndex].Hide();
				m_currentSignUpScreenIndex++;
				SetTitle(m_screenTitles[m_currentSignUpScreenIndex]);
				m_signUpScreens[m_currentSignUpScreenIndex].Show();
			}
			
			if (m_currentSignUpScreenIndex == 2) {
				m_nextButtonLabel.text = "PLAY";
			}
			
			// The title is tweened to x = 1200. HandleOnTitleTweenFinished then places it there
			// and tweens it back to 0.
			m_titleTween = TweenPosition.Begin(m_title.cachedGameObject, TransitionLerpDuration, new Vector3(
				1200f, 
				m_title.cachedTransform.localPosition.y, 
				0f));
			m_titleTween.AddOnFinished(HandleOnTitleTweenFinished);
			
			yield return new WaitForSeconds(1f);
		
			// This method re-enables Next only before the last screen.
			if (m_currentSignUpScreenIndex < 2) {
				m_nextButton.isEnabled = true;
			}
			
			m_backButton.isEnabled = true;
	}
	
	private IEnumerator GoToPreviousScreen() {
			m_nextButton.isEnabled = m_backButton.isEnabled = false;
			
			m_signUpScreens[m_currentSignUpScreenIndex].Hide();
			// Back only gets here when the index is not 0, so the index stays at 0 or above.
			m_currentSignUpScreenIndex--;

			SetTitle(m_screenTitles[m_currentSignUpScreenIndex]);
			m_signUpScreens[m_currentSignUpScreenIndex].Show();

			m_titleTween = TweenPosition.Begin(m_title.cachedGameObject, TransitionLerpDuration, new Vector3(
				1200f, 
				m_title.cachedTransform.localPosition.y, 
				0f));
			m_titleTween.AddOnFinished(HandleOnTitleTweenFinished);
			
			m_nextButtonLabel.text = "NEXT";
			
			yield return new WaitForSeconds(1f);
			
			// On the first screen, Back stays disabled.
			if (m_currentSignUpScreenIndex != 0) {
				m_nextButton.isEnabled = m_backButton.isEnabled = true;
			}
			else {
				m_nextButton.isEnabled = true;
			}
	}

	private IEnumerator HandleInitUser(bool isSuccessful) {
		if (isSuccessful) {

			if (m_captainModelRefs.m_animation.GetClip("reaction_celebrate_2") != null) {
				m_captainModelRefs.m_animation.CrossFade("reaction_celebrate_2");
			}
		
			// The mask starts as fully transparent black before its _Color is run through
			// FadeOutMaterial.
			m_backgroundMaskRenderer.material.color = new Color(0f, 0f, 0f, 0f);
			m_backgroundMaskRenderer.enabled = true;
			
			AnalyticsManager.TrackEvent("createTeam", new Dictionary<string, object> {
				{"badgeID", TeamManager.ActiveTeam.TeamBadge.m_id},
				{"badgeColor", TeamManager.ActiveTeam.TeamBadge.m_color},
				{"shirtColor", TeamManager.ActiveTeam.KitShirtColor},
				{"shirtSecondColor", TeamManager.ActiveTeam.KitShirtSecondColor},
				{"shortsColor", TeamManager.ActiveTeam.KitShortsColor},
				{"socksColor", TeamManager.ActiveTeam.KitSocksColor},
				{"numberColor", TeamManager.ActiveTeam.KitNumberColor},
				{"patternIndex", TeamManager.ActiveTeam.KitPatternIndex}
			});
			
			// MainMenu starts loading 2.3s before the celebration clip ends, or at once without the clip.
			yield return new WaitForSeconds(m_captainModelRefs.m_animation.GetClip("reaction_celebrate_2") != null ? m_captainModelRefs.m_animation.GetClip("reaction_celebrate_2").length - 2.3f : 0f);
			// A 3-second clip waits 0.7 seconds before this 1-second fade starts.
			yield return StartCoroutine(Helper.FadeOutMaterial(m_backgroundMaskRenderer.material, 1f, "_Color"));
			
			Application.LoadLevel("MainMenu");
		}
		else {
			// On failure the spinner hides and both buttons return, so the submit can be tried
			// again.
			NGUITools.SetActiveSelf(m_spinnerGO, false);
			m_nextButton.isEnabled = m_backButton.isEnabled = true;
		}
	}
	#endregion
	
	#region HANDLER
	private void HandleNextButtonClicked() {
		// The current screen decides whether to proceed by calling this delegate.
		m_signUpScreens[m_currentSignUpScreenIndex].NextScreenRequested(delegate() {
			if (m_currentSignUpScreenIndex < 2) {
				StartCoroutine(GoToNextScreen());
			}
			else {
				m_nextButton.isEnabled = m_backButton.isEnabled = false;
				
				// Adding this just before submit replaces any earlier value under the same key.
				AddTeamInitDetail("migrationVersion", ParseManager.m_migrationVersion);
				
				NGUITools.SetActiveSelf(m_spinnerGO, true);
				
			 	// Both paths send the same details and pass their result to HandleInitUser.
			 	if (ParseManager.Instance.HasSignedUpViaFB) {
					StartCoroutine(ParseManager.Instance.InitialiseUser(m_teamInitDetails, delegate(bool isInitUserSuccessful) {
						StartCoroutine(HandleInitUser(isInitUserSuccessful));
					}));	
				}
				else {
					StartCoroutine(ParseManager.Instance.SignUp(m_teamInitDetails, delegate(bool isSignUpSuccessful) {
						StartCoroutine(HandleInitUser(isSignUpSuccessful));
					}));
				}
			}
		});
	}
	
	private void HandleBackButtonClicked() {
		if (m_currentSignUpScreenIndex != 0) {
			m_signUpScreens[m_currentSignUpScreenIndex].PrevScreenRequested(delegate() {
				StartCoroutine(GoToPreviousScreen());
			});
		}
	}
	
	public void HandleOnTitleTweenFinished() {
		// The handler removes itself, so it runs once per tween.
		m_titleTween.RemoveOnFinished(new EventDelegate(HandleOnTitleTweenFinished));
		
		m_title.cachedTransform.localPosition = new Vector3(
			1200f, 
			m_title.cachedTransform.localPosition.y, 
			0f);
			
		m_titleTween = TweenPosition.Begin(m_title.cachedGameObject, TransitionLerpDuration, new Vector3(
			0, 
			m_title.cachedTransform.localPosition.y, 
			0f));
	}
	#endregion
	
	/// <summary>
	/// Adds the key or overwrites it, so the latest value for a key is the one submitted.
	/// </summary>
	public void AddTeamInitDetail(string key, object value) {
		if (!m_teamInitDetails.ContainsKey(key)) {
			m_teamInitDetails.Add(key, value);
		}
		else {
			m_teamInitDetails[key] = value;
		}
	}
	
	public void SetTitle(string text) {
		m_title.text = text;
	}
}
