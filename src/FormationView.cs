/*
 * Holds the pitch zone sprites and the Formation to show, plus a helper for spacing player
 * positions along a row.
 */
using UnityEngine;

public partial class FormationView : MonoBehaviour {

    [SerializeField]
    UISprite m_goalRectSprite;
    [SerializeField]
    UISprite m_backfieldRectSprite;
    [SerializeField]
    UISprite m_midfieldRectSprite;
    [SerializeField]
    UISprite m_frontfieldRectSprite;

    Formation m_formation;
    public Formation formation { get { return m_formation; } set { m_formation = value; } }

    void Start ()
    {
    }

    public void GenerateRects()
    {

    }

    /// <summary>
    /// Splits the rect's width into count equal slots and starts at the centre of the first slot:
    /// width 300 and count 3 give delta.x 100 and startPos.x at xMin + 50.
    /// </summary>
    void GetPlayerPositionInfo(ref Rect rect, int count, ref Vector3 startPos, ref Vector3 delta)
    {
        delta.x = rect.width / count;
        delta.y = 0;
        delta.z = 0;

        startPos.x = rect.xMin + delta.x * 0.5f;
        startPos.y = rect.yMin - rect.height * 0.5f;
        startPos.z = 0;
    }

    public void LayOutPlayerViews()
    {
    }
}
