/*
 * Sign-up screen for the team name and badge. Show hides the player camera, and Hide records the
 * trimmed name plus the badge sprite name, color text and slider value with SignUpManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class SignUpTeamNameBadgeView : SignUpView
{
	[SerializeField] TeamNameBadgeView m_teamNameBadgeView;

	public override void Hide()
	{
		// The collider goes off before the slide-out. The badge view's EnableColliderAfterDelay
		// coroutine, started in Show, turns it back on.
		collider.enabled = false;
		base.Hide();

		MonoSingleton<SignUpManager>.Instance.AddTeamInitDetail( "teamName", m_teamNameBadgeView.InputtedTeamName.Trim() );

		var signupManager = MonoSingleton<SignUpManager>.Instance;
		signupManager.AddTeamInitDetail( "badge",
			new Dictionary<string, object>()
			{
				{ "id", m_teamNameBadgeView.CurrentlySelectedSprite.spriteName },
				{ "color", m_teamNameBadgeView.CurrentlySelectedSprite.color.ToString() },
				{ "colorSliderValue", m_teamNameBadgeView.ColorSliderValue }
			}
		 );
	}

	public override void Show()
	{
		base.Show();

		MonoSingleton<SignUpManager>.Instance.PlayerCamera.enabled = false;
		StartCoroutine( m_teamNameBadgeView.EnableColliderAfterDelay() );
	}
}
