/*
 * Cycles a material's main texture through m_textures at m_fps frames per second, wrapping back to
 * the first.
 */
using UnityEngine;

public class MaterialAnim : MonoBehaviour
{
	public Material m_material;
	public Texture2D[] m_textures;
	public float m_fps;
	
	private float m_timer;
	private int m_texture_idx;
	
	private void Start()
	{
		m_timer = 0f;
		// From here on m_fps holds seconds per frame, so 10 becomes 0.1.
		m_fps = 1f / m_fps;
		m_texture_idx = 0;
		m_material.mainTexture = m_textures[m_texture_idx];
	}
	
	private void Update()
	{
		m_timer += Time.deltaTime;
		if (m_timer >= m_fps)
		{
			// Subtracting keeps the leftover time, but at most one frame advances per Update.
			m_timer -= m_fps;
			m_texture_idx++;

			if(m_texture_idx >= m_textures.Length)
			{
			    m_texture_idx = 0;
			}
			m_material.mainTexture = m_textures[m_texture_idx];
		}
	}
}
