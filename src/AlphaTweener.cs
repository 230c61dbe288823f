/*
 * Repeatedly fades the renderer's material out through Helper.FadeOutMaterial on a repeating
 * timer, and puts alpha back to 1 when each fade finishes.
 */
using UnityEngine;

public class AlphaTweener : MonoBehaviour {

	[SerializeField] Renderer m_renderer;

	[SerializeField] float m_repeatRate;
	[SerializeField] float m_delayTime;

	public void BeginTween()
	{
		InvokeRepeating ("FadeOut", m_delayTime, m_repeatRate);
	}

	public void StopTween()
	{
		CancelInvoke ("FadeOut");
		StopAllCoroutines ();
	}

	void FadeOut()
	{
		StopAllCoroutines ();
		if (gameObject.activeInHierarchy) 
		{
			// The fade lasts repeat rate minus delay, so 2 and 0.5 give 1.5 seconds.
			StartCoroutine (Helper.FadeOutMaterial (m_renderer.material, m_repeatRate - m_delayTime, "_Color", true, () => 
			{
				m_renderer.material.color = new Color (m_renderer.material.color.r, m_renderer.material.color.g, m_renderer.material.color.b, 1);
			}));
		} 
		else 
		{
			// Stops repeating once the object is inactive.
			StopTween();
		}
	}
}
