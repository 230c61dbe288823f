/*
 * Lets an item be dragged onto another object tagged "player_view" so that the two swap positions,
 * and a drop anywhere else sends the item back. The start position is recorded when the drag
 * begins, and the item's collider is off while it is dragged.
 */
using UnityEngine;


public class PlayerDropDrag : UIDragDropItem
{
    // Inspector Variables
    [SerializeField]
    private Collider m_collider = null;

    // Member Variables
    private Vector3 m_originalPos = Vector3.zero;


    #region UIDragDropItem Methods
    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();

        m_collider.enabled = false;
        // This is the position restored on a miss, and the position the other object moves to on a
        // swap.
        m_originalPos = transform.position;
    }


    protected override void OnDragDropRelease(GameObject surface)
    {
        if (surface != null && surface.CompareTag("player_view"))
        {
            transform.position = surface.transform.position;
            surface.transform.position = m_originalPos;
        }
        else
        {
            transform.position = m_originalPos;
        }
        // The collider is turned back on after both kinds of release.
        m_collider.enabled = true;
    }
    #endregion
}
