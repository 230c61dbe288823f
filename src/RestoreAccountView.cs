/*
 * A panel that offers to restore a saved team: Init shows the team's name and coin count, reject
 * hides the panel, and accept starts ParseManager's recovery coroutine.
 */
using UnityEngine;

public class RestoreAccountView : MonoBehaviour {
	[SerializeField]
	private UILabel m_teamInfo;

	[SerializeField]
	private UIButton m_rejectButton, m_acceptButton;
	
	void Start() 
	{
		EventDelegate.Add(m_rejectButton.onClick, HandleRejectButtonClicked);
		EventDelegate.Add(m_acceptButton.onClick, HandleAcceptButtonClicked);
	}	
	
	void OnDestroy ()
	{	
		EventDelegate.Remove(m_rejectButton.onClick, HandleRejectButtonClicked);
		EventDelegate.Remove(m_acceptButton.onClick, HandleAcceptButtonClicked);
	}
	
	public void Init(Team t)
	{
		m_teamInfo.text = t.Name+" "+t.Coins;
	}
	
	void HandleRejectButtonClicked ()
	{
		NGUITools.SetActiveSelf(this.gameObject, false);
	}
	
	void HandleAcceptButtonClicked ()
	{
		// The coroutine runs on this component, so it stops if this object is deactivated.
		StartCoroutine(ParseManager.Instance.RecoverTeam());
	}
}
