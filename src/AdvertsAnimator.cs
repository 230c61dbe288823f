/*
 * Animates a sprite sheet by scrolling a material's texture offset, first along x for
 * m_anim_length.x seconds and then along y for m_anim_length.y, alternating. The row it starts on
 * is random.
 */
using UnityEngine;

public class AdvertsAnimator : MonoBehaviour 
{
	[SerializeField] Material m_material;
	[SerializeField] int m_num_rows;
	[SerializeField] Vector2 m_anim_length;
	[SerializeField] Vector2 m_size;

	Vector2 m_offset;
	float m_timer;
	float m_start_offset;
	int m_anim_direction;

	void Start () 
	{
		if (m_size.y == 0) 
		{
			// With no row height set, it is derived: 4 rows give 0.25.
			m_size.y = 1.0f / m_num_rows;
		}

		m_offset = new Vector2 (0, m_size.y * Random.Range (0, m_num_rows));
		m_anim_direction = 0;
		m_start_offset = m_offset.x;
	}

	void Update () 
	{
		m_timer += Time.deltaTime;

		if (m_timer >= m_anim_length [m_anim_direction]) 
		{
			m_timer = m_anim_length[m_anim_direction];
		}

		// The offset moves linearly back by one cell; with size 0.25 at half time it is start
		// minus 0.125.
		m_offset [m_anim_direction] = m_start_offset - (m_size[m_anim_direction] * (m_timer / m_anim_length [m_anim_direction]));

		m_material.mainTextureOffset = m_offset;

		if (m_timer >= m_anim_length [m_anim_direction]) 
		{
			if (m_anim_direction == 0) 
			{
				m_anim_direction = 1;
			} 
			else 
			{
				m_anim_direction = 0;
			}
			// The next axis starts from its current offset, so successive moves accumulate.
			m_start_offset = m_offset [m_anim_direction];
			m_timer = 0;
		}
	}

	void OnDestroy()
	{
		// Zeroes the shared material's offset.
		m_material.mainTextureOffset = Vector2.zero;
	}
}
