/*
 * Shows short pop-ups over match positions. A world position is projected through m_camera into a
 * centred 1024 by 768 UI space, and a label or object is animated there for a fixed or
 * curve-driven time. HandleMatchEventOccured is the entry point and picks the label text.
 */
using UnityEngine;
using System.Collections;

public class MatchEventView : MonoBehaviour {

	private const float DURATION = 0.7f;
	private const float DELTA = 0.01f;
	[SerializeField]
	private UILabel m_eventUI;
	[SerializeField]
	private Camera m_camera;
	[SerializeField]
	private AnimationCurve m_animationCurve;
	
	private const float SHAKE_RANGE = 10f;
	private const float SHAKE_DURATION = 0.5f;
	/// <summary>
	/// Shows the object at the projected point, shakes it by up to SHAKE_RANGE on each axis for the
	/// first SHAKE_DURATION seconds, then holds it still until DURATION has passed and hides it. A
	/// null object ends at once.
	/// </summary>
	private IEnumerator PopUpUI(GameObject ui, Vector3 position) {
		
		if (ui == null) {
			yield break;
		}
		
		float currentTime = Time.fixedTime;
		float endTime = currentTime + DURATION;
		float currentShakeDuration = 0f;
		
		NGUITools.SetActiveSelf(ui, true);
		Vector3 screenPos = m_camera.WorldToScreenPoint(position);
		// Maps pixels to a centred space: on a screen 2048 pixels wide, x 1536 gives (0.75 - 0.5)
		// * 1024 = 256.
		screenPos.x = (screenPos.x/Screen.width-0.5f) * 1024;
		screenPos.y = (screenPos.y/Screen.height-0.5f) * 768;
		screenPos.z = 0;
		while (currentTime < endTime) {
			if (currentShakeDuration < SHAKE_DURATION) {
				// Shake
				ui.transform.localPosition = new Vector3(screenPos.x + Random.Range(-SHAKE_RANGE, SHAKE_RANGE), screenPos.y + Random.Range(-SHAKE_RANGE, SHAKE_RANGE), 0);
				currentShakeDuration += Time.deltaTime;
			}
			else {
				ui.transform.localPosition = screenPos;
			}
			
			currentTime += Time.deltaTime;
			
			yield return null;
			
			
		}
		
		NGUITools.SetActiveSelf(ui, false);
		
		yield break;
	}
	
	private IEnumerator PopUpLabel(string str, Vector3 position) {
		
		// Initial Values
		NGUITools.SetActiveSelf(m_eventUI.cachedGameObject, true);
		m_eventUI.text = str;
		int width = m_eventUI.width;
		int height = m_eventUI.height;
		// Get Area
		float area = m_eventUI.width*m_eventUI.height;
		// Compute the To Position
		Vector3 screenPos = m_camera.WorldToScreenPoint(position);
		screenPos.x = (screenPos.x/Screen.width-0.5f) * 1024;
		screenPos.y = (screenPos.y/Screen.height-0.5f) * 768;
		screenPos.z = 0;
		m_eventUI.cachedTransform.localPosition = screenPos;
		
		// The pop-up lasts until the time of the curve's last key, so the curve needs at least one
		// key.
		float endTime = m_animationCurve.keys[m_animationCurve.length-1].time;
		float currentTime = 0;
		
		while (currentTime < endTime) {
			
			// Animate
			m_eventUI.cachedTransform.localScale = new Vector3((m_animationCurve.Evaluate(currentTime)+width)/width, ((area/m_eventUI.width)/height), 1);
			
			currentTime += Time.deltaTime;
			
			yield return null;
		}
		m_eventUI.cachedTransform.localScale = new Vector3(1, 1, 1);
		NGUITools.SetActiveSelf(m_eventUI.cachedGameObject, false);
		
		yield break;
		
	}
	public void HandleMatchEventOccured(MatchStateController.MatchEvent matchEvent, Vector3 position) {
		// Other events show no pop-up. A new pop-up stops the one still running on the shared label.
		switch (matchEvent) {
		case MatchStateController.MatchEvent.GoalScored:
			StopAllCoroutines();
			StartCoroutine(PopUpLabel("GOAL", position));
			break;
		case MatchStateController.MatchEvent.PossessionGained:
			StopAllCoroutines();
			StartCoroutine(PopUpLabel("Possession Gained", position));
			break;
		case MatchStateController.MatchEvent.PossessionLost:
			StopAllCoroutines();
			StartCoroutine(PopUpLabel("Possession Lost", position));
			break;
		}
	}
}
