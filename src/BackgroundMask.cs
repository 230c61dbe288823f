/*
 * Static front end for a singleton that fades a full-screen sprite's alpha with a TweenAlpha. It
 * turns on a BoxCollider2D to block input while masking. Every static call returns silently until
 * Awake has set the instance.
 */
using UnityEngine;

public class BackgroundMask : MonoSingleton<BackgroundMask> 
{
	private const float defaultTime = 1.0f;

	[SerializeField] UISprite m_bgSprite;
	[SerializeField] BoxCollider2D m_collider;

	public static float Opacity { get { return Instance.m_bgSprite.alpha; } }

	void Awake()
	{
		Instance = this;

		// The sprite is enabled at startup so it can show its alpha.
		if(!m_bgSprite.enabled) { m_bgSprite.enabled = true; }
	}

	public static void MaskBackground(float time = defaultTime, System.Action finishedMasking = null)
	{
		if(!IsInitialized) { return; }
		// Full masking always blocks input.
		MaskToAmount(1, time, true, finishedMasking);
	}

	public static void UnmaskBackground(float time = defaultTime, System.Action finishedMasking = null)
	{
		if(!IsInitialized) { return; }
		MaskToAmount(0, time, false, finishedMasking);
	}

	public static void MaskToAmount(float amount, float time = defaultTime, bool blockInput = false, System.Action finishedMasking = null)
	{
		if( !IsInitialized || 
			Instance.m_collider == null || 
			Instance.m_bgSprite == null) 
		{
			return;
		}

		// The sprite and collider are enabled before the fade starts, so input is blocked for the
		// whole fade-in. A partial amount without blocking shows the sprite only.
		if(amount == 1.0f || blockInput) 
		{
			Instance.m_bgSprite.enabled = true; 
			Instance.m_collider.enabled = true;
		}
		else if(amount > 0.0f) 
		{
			Instance.m_bgSprite.enabled = true; 
		}

		// EventDelegate.Set replaces any handler left by an earlier fade on the same tween, so
		// only the latest callback runs.
		TweenAlpha bgTransition = TweenAlpha.Begin(Instance.m_bgSprite.cachedGameObject, time, amount);
		EventDelegate.Set(bgTransition.onFinished, () => 
		{
			// Only an exact target of 0 disables the sprite and collider. A fade to 0.5 without
			// blocking leaves the collider as it was.
			if(amount == 0.0f) 
			{
				Instance.m_bgSprite.enabled = false; 
				Instance.m_collider.enabled = false;
			}

			if(finishedMasking != null) { finishedMasking(); }
		});
	}
}
