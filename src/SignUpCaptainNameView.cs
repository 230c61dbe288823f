/*
 * Captain-name sign-up step. The Next button is enabled only while the input matches the name
 * pattern. On Next, the trimmed name and the chosen captain model are stored as the "captain" team
 * detail before the base class moves on.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using Parse;

public class SignUpCaptainNameView : SignUpView {
	#region SerializeField
	[SerializeField] private UIButton m_nextButton;
	[SerializeField] private UIInput m_captainName;
	#endregion
	
	#region Property
	public bool IsInputtedCaptainNameLegal {
		// Allows 1 to 10 letters, digits, hyphens, apostrophes or ampersands, each optionally
		// followed by one whitespace. "Al B" matches; "Al  B" with two spaces does not, and
		// neither does an 11-character name.
		get { return new Regex("^\\s?([A-Za-z0-9-'&]\\s?){1,10}$").IsMatch(m_captainName.value); }
	}
	#endregion
	
	#region UNITY
	private void Start () {
		EventDelegate.Add(m_captainName.onChange, HandleCaptainNameChanged);
	}
	
	private void OnDestroy() {
		EventDelegate.Remove(m_captainName.onChange, HandleCaptainNameChanged);
	}
	#endregion
	
	public override void Show () {
		base.Show();
		m_nextButton.isEnabled = IsInputtedCaptainNameLegal;
	}
	
	private void HandleCaptainNameChanged() {
		m_nextButton.isEnabled = IsInputtedCaptainNameLegal;
	}
	
	public override void NextScreenRequested (System.Action handleScreenProgression) {
		SignUpManager.Instance.AddTeamInitDetail("captain", new System.Collections.Generic.Dictionary<string, object> {
			{"name", m_captainName.value.Trim()},
			{"model", MonoSingleton<SignUpManager>.Instance.CaptainPlayerID},	
		});
		
		base.NextScreenRequested (handleScreenProgression);
	}
}
