/*
 * Shows one page of transfer-market search results as grid rows, lets the user sort by column, and
 * pages through the results. PopulateList reads the manager's QueriedPlayers and instantiates one
 * entry per player in the slice that starts at m_queriedPlayersSliceIndex and holds at most
 * m_listMaxSize players. Column clicks only change m_currentColumnID and m_sortColumnAscending and
 * then call Reposition; the grid calls SortList through onCustomSort to do the ordering. Next and
 * previous move the slice index, and Next asks the manager for another set from the server once
 * the local list runs out. Manager events rebuild the list or drop transferred players, and
 * showing the detail view fades the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransferMarketPlayersView : HubListView
{
	/// <summary>
	/// The declaration order must match the order of m_columnButtons, because
	/// HandleColumnButtonClicked casts a button's array index straight to this enum.
	/// </summary>
	public enum ColumnID
	{
		Name,
		Pos,
		Skill,
		Age,
		Price,
		Buy
	}
	
	//Inspector Assigned
	[SerializeField] private UIButton[]		m_columnButtons;
	[SerializeField] private Color			m_buttonSelectedColor;
	[SerializeField] private UIButton		m_backToSearchMenuButton;
	[SerializeField] private UIButton		m_nextQueriedPlayersSetButton;
	[SerializeField] private UIButton		m_previousQueriedPlayersSetButton;
	[SerializeField] private UIWidget		m_mainWidget;
	
	/// <summary>
	/// Index into QueriedPlayers of the first player on the current page. It moves in steps of
	/// m_listMaxSize, so with a limit of 10 it takes the values 0, 10, 20 and so on.
	/// </summary>
	private int						m_queriedPlayersSliceIndex;
	/// <summary>
	/// Page size, read from the manager in Start. PopulateList and the paging handlers need it, so
	/// Start must run before them.
	/// </summary>
	private int						m_listMaxSize;
	private ColumnID				m_currentColumnID = ColumnID.Pos;
	private bool					m_sortColumnAscending = true;
	private List<TransferMarketPlayerEntryView>	m_playerEntries = new List<TransferMarketPlayerEntryView>();
	
	//---------------------------------------------------------------------
	protected void OnEnable()
	{
		// The status label stays visible until PopulateList finds at least one player.
		SetStatusText("Searching for interested players");	
		NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, true);
		
		// Sorting is hooked only while the view is enabled, and OnDisable unhooks it, so the
		// handler is never added twice.
		if (m_grid)
			m_grid.onCustomSort += SortList;
	}
	
	//---------------------------------------------------------------------
	protected void OnDisable()
	{
		// Leaving the view resets paging, rows and sort direction, so the next search opens on
		// page one. The alpha is reset in case the view was disabled while faded by the detail
		// view.
		m_queriedPlayersSliceIndex = 0;
		ClearList();
		m_playerEntries.Clear();
		m_mainWidget.alpha = 1.0f;
		
		if (m_grid)
			m_grid.onCustomSort -= SortList;
		
		m_sortColumnAscending = true;
	}
	
	//---------------------------------------------------------------------
	protected void Start()
	{
		m_listMaxSize = MonoSingleton<TransferMarketManager>.Instance.QueriedPlayersLimit;
		
		for (int i = 0; i < m_columnButtons.Length; i++)
		{
			EventDelegate.Add(m_columnButtons[i].onClick, HandleColumnButtonClicked);
		}
		
		EventDelegate.Add(m_backToSearchMenuButton.onClick, HandleBackToSearchMenuButtonClicked);
		EventDelegate.Add(m_nextQueriedPlayersSetButton.onClick, HandleNextQueriedPlayersSetButtonClicked);
		EventDelegate.Add(m_previousQueriedPlayersSetButton.onClick, HandlePreviousQueriedPlayersSetButtonClicked);
		
        // Events are subscribed only if the singletons already exist, so that reading Instance
        // does not create one.
        if (MonoSingleton<TransferMarketManager>.IsInitialized)
        {
			MonoSingleton<TransferMarketManager>.Instance.PlayerTransferred += HandlePlayerTransferred;
			MonoSingleton<TransferMarketManager>.Instance.GetSpecifiedPlayersCompleted += HandleGetSpecifiedPlayersCompleted;
		}
		
		if (MonoSingleton<PlayerDetailView>.IsInitialized)
        {
			MonoSingleton<PlayerDetailView>.Instance.PlayerDetailViewDisplayed += HandlePlayerDetailViewDisplayed;
		}
	}
	
	//---------------------------------------------------------------------
	protected void OnDestroy()
	{
		for (int i = 0; i < m_columnButtons.Length; i++)
		{
			EventDelegate.Remove(m_columnButtons[i].onClick, HandleColumnButtonClicked);
		}
		
		EventDelegate.Remove(m_backToSearchMenuButton.onClick, HandleBackToSearchMenuButtonClicked);
        EventDelegate.Remove(m_nextQueriedPlayersSetButton.onClick, HandleNextQueriedPlayersSetButtonClicked);
		EventDelegate.Remove(m_previousQueriedPlayersSetButton.onClick, HandlePreviousQueriedPlayersSetButtonClicked);
		
        if (MonoSingleton<TransferMarketManager>.IsInitialized)
        {
			MonoSingleton<TransferMarketManager>.Instance.PlayerTransferred -= HandlePlayerTransferred;
			MonoSingleton<TransferMarketManager>.Instance.GetSpecifiedPlayersCompleted -= HandleGetSpecifiedPlayersCompleted;
		}
		
		if (MonoSingleton<PlayerDetailView>.IsInitialized)
        {
			MonoSingleton<PlayerDetailView>.Instance.PlayerDetailViewDisplayed -= HandlePlayerDetailViewDisplayed;
		}
	}
	
	//=====================================================================
	//=====================================================================
	public void PopulateList()
	{
		var queriedPlayersList = MonoSingleton<TransferMarketManager>.Instance.QueriedPlayers;
		
		// Previous shows on any page after the first. Next shows when at least a full page remains
		// from the slice index. For example, with 25 players and a limit of 10, index 10 leaves 15
		// (shown) and index 20 leaves 5 (hidden). Exactly 10 remaining also shows Next, which lets
		// the handler fetch another set.
		NGUITools.SetActiveSelf(m_previousQueriedPlayersSetButton.gameObject, m_queriedPlayersSliceIndex != 0);
		NGUITools.SetActiveSelf(m_nextQueriedPlayersSetButton.gameObject, queriedPlayersList.Count - Mathf.Clamp(m_queriedPlayersSliceIndex, 0, queriedPlayersList.Count) >= m_listMaxSize);
		
		ClearList();
		m_playerEntries.Clear();
		
		if (queriedPlayersList.Count != 0)
		{
			NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, false);
			
			// Players left from the slice index onward. The slice is capped at the page size, so
			// 25 players with index 20 gives GetRange(20, 5).
			int querySize = queriedPlayersList.Count - Mathf.Clamp(m_queriedPlayersSliceIndex, 0, queriedPlayersList.Count);
			queriedPlayersList = queriedPlayersList.GetRange(m_queriedPlayersSliceIndex, querySize >= m_listMaxSize ? m_listMaxSize : querySize);
			
			//use player list to populate table
			for (int i = 0; i < queriedPlayersList.Count; i++)
			{
				var entryObj = Instantiate(m_entryViewPrefab);
				var entry = entryObj.GetComponent<TransferMarketPlayerEntryView>();
				// The entry is parented into the grid before Init fills it with its player.
				AddToGrid(entry.transform);
				m_playerEntries.Add(entry);
				entry.Init(queriedPlayersList[i]);
			}
		}
		else
		{
			// When the result list is empty, the label that OnEnable showed now reports that
			// nothing was found.
			SetStatusText("No interested players found", false);
		}
	}

	//---------------------------------------------------------------------
	private int SortList(Transform left, Transform right)
	{
		var iLeft = left.GetComponent<TransferMarketPlayerEntryView>().Player;
		var iRight = right.GetComponent<TransferMarketPlayerEntryView>().Player;
		
		if (iLeft != null && iRight != null)
		{
			// For descending order the two players are swapped, so every case below is inverted
			// without needing separate code.
			if (m_sortColumnAscending == false)
			{
				Player lTemp = iLeft;
				Player rTemp = iRight;
				iRight = lTemp;
				iLeft = rTemp;
			}
			
			switch (m_currentColumnID)
			{
				case ColumnID.Name: return iLeft.Name.CompareTo(iRight.Name);
				// Position compares right against left, so "ascending" here puts the higher
				// Position value first. The default case does the same.
				case ColumnID.Pos: return iRight.Position.CompareTo(iLeft.Position);
				case ColumnID.Skill: return iLeft.Skill.CompareTo(iRight.Skill);
				case ColumnID.Age: return iLeft.Age.CompareTo(iRight.Age);
				case ColumnID.Price: return iLeft.Price.CompareTo(iRight.Price);
				// The Buy column has no value of its own and sorts by price, like the Price
				// column.
				case ColumnID.Buy: return iLeft.Price.CompareTo(iRight.Price);
				default: return iRight.Position.CompareTo(iLeft.Position);
			}
		}
		
		// An entry without a Player counts as equal to its neighbour and keeps its place.
		return 0;
	}

	//---------------------------------------------------------------------
	private void HandleColumnButtonClicked()
	{
		// The column is the clicked button's index in m_columnButtons.
		var columnID = (ColumnID)System.Array.IndexOf<UIButton>(m_columnButtons, UIButton.current);
		
		foreach(var button in m_columnButtons)
			button.defaultColor = (UIButton.current == button) ? m_buttonSelectedColor : Color.black;
			
		// Clicking the current column again flips the direction. Clicking a new column always
		// starts ascending.
		m_sortColumnAscending = m_currentColumnID == columnID ? !m_sortColumnAscending : true;
		
		m_currentColumnID = columnID;
		
		// Reposition makes the grid re-sort through SortList with the new column and direction.
		m_grid.Reposition();
	}
	
	//---------------------------------------------------------------------
	private void HandleBackToSearchMenuButtonClicked()
	{
		ClearList();
		MonoSingleton<TransferMarketViewManager>.Instance.SwitchView(TransferMarketViewManager.TransferMarketView.SearchView);
	}
	
	//---------------------------------------------------------------------
	private void HandleNextQueriedPlayersSetButtonClicked()
	{	
		int queriedPlayersCount = MonoSingleton<TransferMarketManager>.Instance.QueriedPlayers.Count;
		
		// This branch advances locally while more than a page lies beyond the current one. For
		// example, with 25 players, limit 10 and index 10, 10 < 15 moves the index to 20.
		if (m_queriedPlayersSliceIndex < queriedPlayersCount - m_listMaxSize)
		{
			m_queriedPlayersSliceIndex += m_listMaxSize;
			PopulateList();
		}
		else
		{
			// The local list is used up, so the manager fetches the next set. The index advances
			// only on success, so a failed fetch leaves the current page in place. For example,
			// with 20 players at index 10, the fetch succeeds and the index becomes 20.
			if ((queriedPlayersCount - m_queriedPlayersSliceIndex) <= m_listMaxSize)
			{
				StartCoroutine(MonoSingleton<TransferMarketManager>.Instance.GetNextSpecifiedPlayersSet(isSuccessful => 
				{
					if (isSuccessful)
					{
	            		m_queriedPlayersSliceIndex += m_listMaxSize;
						PopulateList();
	           		}
				}));
			}
		}
	}
	
	//---------------------------------------------------------------------
	private void HandlePreviousQueriedPlayersSetButtonClicked()
	{
		// Steps back only when a full page lies before the current one, so the index never goes
		// below 0.
		if (m_queriedPlayersSliceIndex >= m_listMaxSize)
		{
			m_queriedPlayersSliceIndex -= m_listMaxSize;
			PopulateList();
		}
	}
	
	//---------------------------------------------------------------------
	private void HandlePlayerTransferred(Player p)
	{
		// The loop destroys the transferred player's row and refreshes the buy button on every
		// entry. Entries are removed from the list only after the loop, so the indices stay valid
		// while it runs.
		for (int i = 0; i < m_playerEntries.Count; i++)
		{
			if (p == m_playerEntries[i].Player)
			{
				NGUITools.Destroy(m_playerEntries[i].gameObject);
			}
			
			m_playerEntries[i].SetBuyButtonColor();
		}
		m_playerEntries.RemoveAll(e => e.Player == p);
		
		m_grid.Reposition();
	}
	
	//---------------------------------------------------------------------
	private void HandleGetSpecifiedPlayersCompleted()
	{
		// The manager's fetch completing causes the list to be rebuilt from the updated
		// QueriedPlayers.
		PopulateList();
	}
	
	//---------------------------------------------------------------------
	private void HandlePlayerDetailViewDisplayed(bool isDisplayed)
	{
		// Fades the panel to 0.2 alpha over half a second while the detail view is open, and back
		// to full when it closes.
		TweenAlpha.Begin(m_mainWidget.cachedGameObject, 0.5f, (isDisplayed == true) ? 0.2f : 1.0f);
	}
}
