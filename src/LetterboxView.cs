using UnityEngine;

/// <summary>
/// Two tweened boxes that slide together for PushIn and apart for PushOut.
/// </summary>
public class LetterboxView : MonoBehaviour
{
    [SerializeField]
    private TweenPosition m_topBoxTween;
    [SerializeField]
    private TweenPosition m_bottomBoxTween;

    private void Start()
    {
        // The boxes play forwards once when the view first starts.
        PushOut();
    }

    /// <summary>
    /// Plays the reverse direction of the push-boxes tweens
    /// </summary>
    public void PushIn()
    {
        m_topBoxTween.PlayReverse();
        m_bottomBoxTween.PlayReverse();
    }

    /// <summary>
    /// Plays the push-boxes tween forwards.
    /// </summary>
    public void PushOut()
    {
        m_topBoxTween.PlayForward();
        m_bottomBoxTween.PlayForward();
    }

    private void OnDisable()
    {
    }
}
