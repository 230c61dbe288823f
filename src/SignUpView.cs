/*
 * Base class for sign-up screens. Show activates the panel and slides it in from x = -1200 to 0
 * after a 0.5 s delay. Hide slides it back out and deactivates it when the tween ends. The default
 * Next and Prev just call the callback if it is not null.
 */
using System;
using UnityEngine;

public class SignUpView : MonoBehaviour
{
	Transform m_cachedTransform;

	void Awake()
	{
		// Awake caches the transform, so Show and Hide depend on Awake having run.
		m_cachedTransform = transform;
	}

	public virtual void Show()
	{
		NGUITools.SetActiveSelf(transform.gameObject, true);
		// X is reset before tweening, so every Show starts from the left off-screen position.
		m_cachedTransform.localPosition = new Vector3(-1200, m_cachedTransform.localPosition.y);
		TweenPosition tp = TweenPosition.Begin(m_cachedTransform.gameObject, 0.5f, new Vector3(0, m_cachedTransform.localPosition.y, 0));
		tp.delay = 0.5f;
	}

	public virtual void Hide()
	{
		TweenPosition tp = TweenPosition.Begin(m_cachedTransform.gameObject, 0.5f, new Vector3(-1200, m_cachedTransform.localPosition.y));
		tp.delay = 0;
		// Registered as a one-shot so the deactivation runs once per Hide.
		EventDelegate.Add(tp.onFinished, new EventDelegate.Callback(() => { NGUITools.SetActiveSelf(transform.gameObject, false); }), true); 
	}

	public virtual void NextScreenRequested( Action handleScreenProgression ) 
	{
		if( handleScreenProgression != null )
		{
			handleScreenProgression();
		}
	}
	public virtual void PrevScreenRequested( Action handleScreenProgression )
	{
		if( handleScreenProgression != null )
		{
			handleScreenProgression();
		}
	}
}
