/*
 * Groups the objects that make up one main-menu screen and switches them on or off together;
 * subclasses can override ToggleContents.
 */
using UnityEngine;

public class ScreenView : MonoBehaviour {
	
	[SerializeField]
	private MainMenuManager.MainMenuScreens m_screenID;
	
	public MainMenuManager.MainMenuScreens ScreenID{ get{ return m_screenID; }}
	
	[SerializeField]
	protected GameObject[] m_screenObjects;	
	public virtual void ToggleContents(bool isActive)
	{		
		foreach(GameObject go in m_screenObjects)
		{			
			// Only objects whose hierarchy state differs from the request are changed.
			if (go.activeInHierarchy != isActive)
			{
				NGUITools.SetActiveSelf(go, isActive);
			}
		}
	}
}
