using UnityEngine;
using System.Collections;

/// <summary>
/// Commentary view.
/// </summary>
public class CommentaryView : MonoBehaviour
{
	[SerializeField]
	private UILabel m_commentaryText;
	[SerializeField]
	private float m_fadeTransitionTime;

	/// <summary>
	/// Sets the text of the commentary to the label
	/// with a fade effect.
	/// </summary>
	/// <param name="commentary">Commentary.</param>
	public void SetCommentaryText(string commentary)
	{
		// The text is set even when inactive, because StartCoroutine cannot run on an inactive
		// object.
		m_commentaryText.text = commentary;

		// Fade the display in only if this view is active.
		if(this.gameObject.activeInHierarchy)
		{
			StartCoroutine(DisplayCommentary());
		}
	}
	
	private IEnumerator DisplayCommentary()
	{
		TweenAlpha.Begin(m_commentaryText.cachedGameObject, m_fadeTransitionTime, 1.0f);

		// The text becomes fully visible, holds for the same length of time, then fades out. For
		// example, with 0.5 it starts fading at 0.5s and is gone by 1.0s.
		yield return new WaitForSeconds(m_fadeTransitionTime);

		TweenAlpha.Begin(m_commentaryText.cachedGameObject, m_fadeTransitionTime, 0.0f);
	}
}
