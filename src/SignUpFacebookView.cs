/*
 * Facebook step of sign-up: a click disables the button, logs in to Facebook if needed and links
 * the account to the current Parse user. After a successful login, the 100x100 profile picture
 * replaces the button. The link result is only printed.
 */
using UnityEngine;
using Parse;

public class SignUpFacebookView : SignUpView {
	#region SerializeField
	[SerializeField] private UIButton facebookButton;
	[SerializeField] private UITexture m_fbProfileImage;
	#endregion
	
	#region UNITY
	private void Start () {
		EventDelegate.Add(facebookButton.onClick, HandleFacebookButtonClicked);
	}
	#endregion
	
	private void HandleFacebookButtonClicked() {
		// When Facebook is logged in and already linked, neither branch runs and the button stays
		// disabled.
		UIButton.current.isEnabled = false;
		
		if (!FB.IsLoggedIn) {
			FB.Login("publish_actions, user_photos", HandleFBLogin);
		}
		else if (!ParseFacebookUtils.IsLinked(ParseUser.CurrentUser)) {
			LinkFBAccount();
		}
	}
	
	private void HandleFBLogin(FBResult result) {
		// A failed or cancelled login enables the button again, so the user can retry.
		if (result.Error != null || !FB.IsLoggedIn) {
			facebookButton.isEnabled = true;
		}		
		else {
			// The picture request and the account link are both started here; the picture only
			// changes the UI.
			FB.API("/me/picture?width=100&height=100", Facebook.HttpMethod.GET, HandleFBProfileImageRequested);
			
			LinkFBAccount();
		}
	}
	
	private void HandleFBProfileImageRequested(FBResult result) {
		if (result.Error == null) {
			// On a picture error nothing changes, so the disabled button stays in place.
			NGUITools.SetActiveSelf(facebookButton.gameObject, false);
			
			NGUITools.SetActiveSelf(m_fbProfileImage.cachedGameObject, true);
			m_fbProfileImage.mainTexture = result.Texture;
		}
	}
	
	/// <summary>
	/// Runs LinkAccountToFB as a coroutine on this object and only logs its outcome.
	/// </summary>
	private void LinkFBAccount() {
		StartCoroutine(
			ParseManager.Instance.LinkAccountToFB((bool isTaskCompleted) => {
				if (isTaskCompleted) {
					print("Linking Facebook with Parse Completed");
				}
				else {
					print("Linking Facebook with Parse Failed");
				}
			})
		);
	}
	
	public override void Show () {
		base.Show();
	}
	
	public override void Hide () {
		base.Hide();
	}
	
	private void OnDestroy() {
		EventDelegate.Remove(facebookButton.onClick, HandleFacebookButtonClicked);
	}
}
