/*
 * Base class for hub lists. Subclasses add entry views through AddToGrid, which tracks them so
 * ClearList can destroy them, and SetStatusText shows a message with an optional spinner while
 * data loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class HubListView : MonoBehaviour
{
    [SerializeField]
    protected UIScrollView m_scrollView;
    [SerializeField]
    protected GameObject m_entryViewPrefab;
    [SerializeField]
    protected UIGrid m_grid;
    [SerializeField]
    protected UILabel m_statusLabel;
    [SerializeField]
    protected GameObject m_spinner;

    List<GameObject> m_entryViewGOs = new List<GameObject>();

    public UIGrid Grid { get { return m_grid; } }

    public void AddToGrid(Transform entryViewTransform)
    {
        m_grid.AddChild(entryViewTransform);

        // Scale is reset after parenting to the grid. Entries added any other way are not tracked
        // and survive ClearList.
        entryViewTransform.localScale = Vector3.one;
        m_entryViewGOs.Add(entryViewTransform.gameObject);
    }

    public void ClearList()
    {
        // The scroll position returns to the start before the entries are destroyed.
        m_scrollView.ResetPosition();

        foreach (GameObject entryViewGO in m_entryViewGOs)
        {
            NGUITools.Destroy(entryViewGO);
        }
        m_entryViewGOs.Clear();
    }

    public void SetStatusText(string text, bool spinnerEnabled = true)
    {
        if (!m_statusLabel.isActiveAndEnabled)
        {
            NGUITools.SetActiveSelf(m_statusLabel.cachedGameObject, true);
        }

        NGUITools.SetActiveSelf(m_spinner, spinnerEnabled);
        m_statusLabel.text = text;
    }
}
