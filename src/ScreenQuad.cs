/*
 * Sets a GUITexture's colour, disabling the texture when alpha is exactly zero and enabling it
 * otherwise.
 */
using UnityEngine;

public class ScreenQuad : MonoBehaviour {
	
	public Color QuadColor
	{
		get {return screenQuad.color;}
		set
		{
			screenQuad.color = value;
			
			if(screenQuad.color.a == 0f)
			{
				screenQuad.enabled = false;
			}
			else if(!screenQuad.enabled)
			{
				screenQuad.enabled = true;
			}
		}
	}
	
	[SerializeField] GUITexture screenQuad;
}
