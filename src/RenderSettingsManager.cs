/*
 * Copies the fog, ambient light, skybox, halo and flare values set in the inspector into Unity's
 * global RenderSettings when the object wakes. ApplyToRenderSettings is public, so other code can
 * push the same values again after something else has changed the global settings.
 */
using UnityEngine;

/// <summary>
/// Add this to any scene that needs bespoke render settings.
/// </summary>
public class RenderSettingsManager : MonoBehaviour
{
	[SerializeField]
	private bool m_fog;
	[SerializeField]
	private Color m_fogColor;
	[SerializeField]
	private FogMode m_fogMode;
	[SerializeField]
	private float m_fogDensity;
	[SerializeField]
	private float m_linearFogStart;
	[SerializeField]
	private float m_linearFogEnd;
	[SerializeField]
	private Color m_ambientLight;
	[SerializeField]
	private Material m_skyBoxMat;
	[SerializeField]
	private float m_haloStrength;
	[SerializeField]
	private float m_flareStrength;
	[SerializeField]
	private float m_flareFadeSpeed;

	private void Awake()
	{
		ApplyToRenderSettings();
	}
	
	public void ApplyToRenderSettings()
	{
		RenderSettings.fog = m_fog;
		RenderSettings.fogColor = m_fogColor;
		RenderSettings.fogMode = m_fogMode;
		RenderSettings.fogDensity = m_fogDensity;
		// Start and end distances only take effect in Linear fog mode, while density only matters
		// in the exponential modes.
		RenderSettings.fogStartDistance = m_linearFogStart;
		RenderSettings.fogEndDistance = m_linearFogEnd;
		RenderSettings.ambientLight = m_ambientLight;
		RenderSettings.skybox = m_skyBoxMat;
		RenderSettings.haloStrength = m_haloStrength;
		RenderSettings.flareStrength = m_flareStrength;
		RenderSettings.flareFadeSpeed = m_flareFadeSpeed;
	}
}
