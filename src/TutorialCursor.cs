/*
 * Drives the tutorial hint cursor by retargeting three tweens: touch position, touch alpha and
 * reticule scale. Tap mode slides from the default offset to the origin, fading in to 0.8, and
 * replays the reticule pulse. Swipe mode restarts position and alpha, then moves from the origin
 * by the given vector while fading from 0.8 to 0.5. Clear mode holds alpha at 0.
 */
using UnityEngine;

public class TutorialCursor : MonoBehaviour {

	public TweenPosition m_tweenTouchPosition;
	public TweenAlpha m_tweenTouchAlpha;
	public TweenScale m_tweenReticuleScale;

	protected Vector3 m_defaultTouchStartPosition;

	void Start ()
	{
		// Offset the tap hint slides in from. Until Start runs it is the zero vector, so tap mode
		// set earlier starts at the origin.
		this.m_defaultTouchStartPosition = new Vector3(28f, -100f, 0f);
	}
	
	void Update () {
	
	}

	public void SetClearMode()
	{
		m_tweenTouchAlpha.from = 0;
		m_tweenTouchAlpha.to = 0;
		// Reset after the values are set, so it samples the new start even when the tween is not
		// playing.
		m_tweenTouchAlpha.ResetToBeginning ();
	}

	public void SetTapMode()
	{
		m_tweenTouchPosition.from = this.m_defaultTouchStartPosition;
		m_tweenTouchPosition.to = Vector3.zero;

		m_tweenTouchAlpha.from = 0;
		m_tweenTouchAlpha.to = 0.8f;

		m_tweenReticuleScale.ResetToBeginning ();
		m_tweenReticuleScale.PlayForward ();
	}

	public void SetSwipeMode(Vector3 endVector)
	{
		m_tweenTouchPosition.ResetToBeginning ();
		m_tweenTouchPosition.PlayForward ();

		m_tweenTouchAlpha.ResetToBeginning ();
		m_tweenTouchAlpha.PlayForward ();

		m_tweenTouchPosition.from = Vector3.zero;
		m_tweenTouchPosition.to = endVector;

		m_tweenTouchAlpha.from = 0.8f;
		m_tweenTouchAlpha.to = 0.5f;
	}
}
