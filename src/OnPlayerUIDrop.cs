/*
 * NGUI calls OnDrop with the dragged object, and both that object and this one are checked for a
 * PlayerView.
 */
using UnityEngine;

public class OnPlayerUIDrop : MonoBehaviour 
{
	void OnDrop(GameObject go)
	{
		PlayerView swapPlayerview = go.GetComponent<PlayerView>();

		PlayerView myPlayerView = gameObject.GetComponent<PlayerView>();

		if(swapPlayerview != null && myPlayerView != null)
		{
		}
	}
	void OnDragEnd()
	{
	}
}
