/*
 * Shows one of the transfer market's view objects at a time, indexed by TransferMarketView.
 * Whenever the screen is enabled and the market tutorial is incomplete, it starts that tutorial.
 * Disabling the screen switches back to the search view, so the screen reopens there.
 */
using UnityEngine;

public class TransferMarketViewManager : MonoSingleton<TransferMarketViewManager>
{
    #region Serialized fields
    [SerializeField]
    private GameObject[] m_views;

    [SerializeField]
    private TutorialState m_marketTutorial;
    #endregion

    #region Classes
    public enum TransferMarketView
    {
        SearchView,
        PlayersView
    }
    #endregion

    #region Accessors
    private TransferMarketView m_currentView;
    public TransferMarketView CurrentView
    {
        get { return m_currentView; }
    }
    #endregion

    #region Unity functions
    private void Awake()
    {
        Instance = this;
    }

    void OnEnable()
    {
        //When the market screen is enabled for any reason, begin the market tutorial if it hasn't been completed yet.
        if (!m_marketTutorial.IsComplete)
        {
            MonoSingleton<TutorialManager>.Instance.SetTutorialState(m_marketTutorial);
        }
    }

	void OnDisable()
	{
		SwitchView(TransferMarketView.SearchView);
	}
    #endregion

    #region Class functions
    /// <summary>
    /// m_views must hold one entry per enum value, in enum order, with SearchView at 0 and
    /// PlayersView at 1. Null entries are skipped, and the target is enabled after the others are
    /// disabled.
    /// </summary>
    public void SwitchView(TransferMarketView view)
    {
        if (m_views != null)
        {
            m_currentView = view;

            for (int i = 0; i < m_views.Length; i++)
            {
                if ((int)view != i && m_views[i] != null)
                {
                    NGUITools.SetActiveSelf(m_views[i], false);
                }
            }

            GameObject targetView = m_views[(int)view];
            if (targetView != null)
            {
                NGUITools.SetActiveSelf(targetView, true);
            }
        }
    }
    #endregion
}
