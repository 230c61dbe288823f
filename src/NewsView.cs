/*
 * Shows news text from config in a scrolling panel, and hides the panel when no text is
 * configured.
 */
using UnityEngine;

public class NewsView : MonoBehaviour
{
    [SerializeField]
    UILabel m_newsLabel;
    [SerializeField]
    UIPanel m_newsPanel;
    [SerializeField]
    TweenPosition m_tweenPosition;

    void Start()
    {
        m_newsLabel.text = ConfigData.GetConfigData<string>("newsTickertape", string.Empty);
        if (m_newsLabel.text == string.Empty)
        {
            NGUITools.SetActiveSelf(m_newsPanel.cachedGameObject, false);
        }
        else
        {
            // The tween ends one full label width past the panel's first side. It lasts 10 for
            // every 370 of label width, so a label 740 wide gives 20.
            m_tweenPosition.to.x = m_newsPanel.GetSides(m_newsPanel.cachedTransform)[0].x - m_newsLabel.localSize.x;
            m_tweenPosition.duration = (m_newsLabel.localSize.x / 370f) * 10f;
        }
    }
}
