/*
 * Shows a player's name and skill stars when a match chance builds up. A MatchChanceBuildUp event
 * or a direct ShowPlayerStars call turns on the name label and star container, fills the stars
 * from the skill value and fades the whole object in over one second. When a match chance starts,
 * the object fades out over 0.1 seconds, and only after that fade are the label and stars
 * deactivated.
 */
using UnityEngine;

public class ShootingPlayerView : MonoBehaviour {
	#region SerializeField
	[SerializeField] private UILabel m_name;
	[SerializeField] private GameObject m_starContainer;
	
	/// <summary>
	/// The sprites used for visualisation of star in UI outline.
	/// </summary>
	[SerializeField] private UISprite[] m_starSprites;
	
	/// <summary>
	/// The back ground sprites for stars.
	/// </summary>
	[SerializeField] private UISprite[] m_starBGSprites;
	#endregion
	
	
	#region MonoBehaviour
	/// <summary>
	/// Both subscriptions are removed again in OnDestroy.
	/// </summary>
	private void Start() {
		MatchStateController.MatchEventOccured += HandleMatchEventOccured;
		MatchChanceManager.Instance.MatchChanceStarted += HandleMatchChanceStarted;
	}
	
	private void OnDestroy() {
		MatchStateController.MatchEventOccured -= HandleMatchEventOccured;
		MatchChanceManager.Instance.MatchChanceStarted -= HandleMatchChanceStarted;
	}
	#endregion
	
	
	#region Handler
	private void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent, float minute, object[] args) {
		if (matchEvent == MatchStateController.MatchEvent.MatchChanceBuildUp) {
			NGUITools.SetActiveSelf(m_name.cachedGameObject, true);
			NGUITools.SetActiveSelf(m_starContainer, true);
			
			// For MatchChanceBuildUp, args[1] is the name and args[2] is unboxed as a float, so an
			// int in that slot throws an InvalidCastException.
			m_name.text = args[1].ToString();
			SetSkillStars((float)args[2]);
			SetIsVisible(true, 1f, 1f);
		}
	}
	
	public void ShowPlayerStars(string name, float skill) {
		NGUITools.SetActiveSelf(m_name.cachedGameObject, true);
		NGUITools.SetActiveSelf(m_starContainer, true);
		
		m_name.text = name;
		SetSkillStars(skill);
		SetIsVisible(true, 1f, 1f);
	}
	
	private void HandleMatchChanceStarted() {
		SetIsVisible(false, 0.1f, 0f);
	}
	#endregion
	
	
	#region Setter
	/// <summary>
	/// EventDelegate.Set replaces any earlier finish callback. Deactivation happens only when
	/// hiding and only after the fade ends, so the fade-out stays visible.
	/// </summary>
	private void SetIsVisible(bool isVisible, float duration, float amount) {
		TweenAlpha tween = TweenAlpha.Begin(gameObject, duration, amount);
		EventDelegate.Set(tween.onFinished, delegate() {
			if (!isVisible) {
				NGUITools.SetActiveSelf(m_name.cachedGameObject, isVisible);
				NGUITools.SetActiveSelf(m_starContainer, isVisible);
			}
		});
	}
	
	/// <summary>
	/// Change outline stars fill rate
	/// </summary>
	private void SetSkillStars(float skill) {
		if (m_starContainer != null) {
			if (!m_starContainer.activeInHierarchy) {
				NGUITools.SetActiveSelf(m_starContainer, true);
			}
			for (int i = 0; i < m_starSprites.Length; i++) {
				// Each star covers 20 skill points. Skill 45 gives star 0 = 45 clamped to 20
				// (full), star 1 = 25 clamped to 20 (full), star 2 = 5 for a 0.25 fill and star 3
				// = -15 clamped to 0. The int cast truncates, so 45.9 counts as 45.
				int starSkill = (int)skill - i * 20;
				if (starSkill > 20) {
					starSkill = 20;
				} else if (starSkill <= 0) {
					starSkill = 0;
				}
				float fillAmount = starSkill / 20f;
				m_starSprites[i].fillAmount = fillAmount;
			}
		}
	}
	#endregion
	
}
