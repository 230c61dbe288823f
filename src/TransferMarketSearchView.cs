/*
 * Collects transfer-market search criteria, namely position, age range and star-tier skill band,
 * and starts the search. Clicks on position and skill buttons store the choice as the button's
 * array index and highlight it. The search button switches to the players view and hands a
 * TransferMarketSearch built from these values to the manager.
 */
using UnityEngine;

public class TransferMarketSearchView : MonoBehaviour
{
	//Inspector Assigned
	[SerializeField] private UIButton[]			m_positionButtons;
	[SerializeField] private UIButton[]			m_skillButtons;
	[SerializeField] private UIRangeBar			m_ageRangeBar;
	[SerializeField] private UIButton			m_searchButton;
	[SerializeField] private Color				m_positionButtonSelectedColor;
	[SerializeField] private Color				m_positionButtonDefaultColor;
			
	//Search Query
	Player.PlayerPosition						m_currentPositionSelected;
	/// <summary>
	/// Index of the clicked skill button. It is 0 until one is clicked, which gives a skill band of
	/// 0 to 20.
	/// </summary>
	int											m_starTier;
	//---------------------------------------------------------------------
	protected void Start()
	{
		// The age range bar covers ages 16 to 40.
		m_ageRangeBar.Init(16, 40);
		
		for (int i = 0; i < m_skillButtons.Length; i++)
		{
			EventDelegate.Add(m_skillButtons[i].onClick, HandleSkillButtonClicked);
		}
		
		// Starts at the number of position buttons, a value past every button index, until a
		// position is clicked.
		m_currentPositionSelected = (Player.PlayerPosition)m_positionButtons.Length;
		foreach(var button in m_positionButtons)
		{
			EventDelegate.Add(button.onClick, HandlePositionButtonClicked);
		}
		
		EventDelegate.Add(m_searchButton.onClick, HandleSearchButtonClicked);
	}
	
	//---------------------------------------------------------------------
	protected void OnDestroy()
	{
		EventDelegate.Remove(m_searchButton.onClick, HandleSearchButtonClicked);
		
		foreach (var button in m_positionButtons)
		{
			EventDelegate.Remove(button.onClick, HandlePositionButtonClicked);
		}
		
		foreach (var button in m_skillButtons)
		{
			EventDelegate.Remove(button.onClick, HandleSkillButtonClicked);
		}
	}
	
	//=====================================================================
	//=====================================================================
	private void HandleSearchButtonClicked()
	{
		// The players view is shown before the request, so its "Searching" status appears while
		// the query runs.
		MonoSingleton<TransferMarketViewManager>.Instance.SwitchView(TransferMarketViewManager.TransferMarketView.PlayersView);
		
		MonoSingleton<TransferMarketManager>.Instance.PerformGetSpecifiedPlayers(new TransferMarketManager.TransferMarketSearch(m_currentPositionSelected,
																																m_ageRangeBar.MinSliderValue, m_ageRangeBar.MaxSliderValue,
																																m_starTier * 20, (m_starTier + 1) * 20));
	}
	
	//---------------------------------------------------------------------
	private void HandlePositionButtonClicked()
	{
		foreach (var button in m_positionButtons)
		{
			button.defaultColor = (button == UIButton.current) ? m_positionButtonSelectedColor : m_positionButtonDefaultColor;
		}
		
		m_currentPositionSelected = (Player.PlayerPosition)(System.Array.IndexOf<UIButton>(m_positionButtons, UIButton.current));
	}
	
	//---------------------------------------------------------------------
	private void HandleSkillButtonClicked()
	{
		m_starTier = System.Array.IndexOf<UIButton>(m_skillButtons, UIButton.current);
		
		for (int i = 0; i < m_skillButtons.Length; i++)
		{
			// Buttons up to and including the chosen tier turn white and the rest turn grey, so
			// clicking the third button lights three stars.
			m_skillButtons[i].defaultColor = (i <= m_starTier) ? Color.white : new Color(0.31f, 0.31f, 0.31f);
		}
	}
}
