/*
 * Fades this object's material alpha back and forth between m_alpha_1 and m_alpha_2, each leg
 * lasting m_pulse_duration seconds. Only the alpha of the colour read in Start changes.
 */
using UnityEngine;

public class SpriteAlphaPulse : MonoBehaviour {
	
	public float m_alpha_1;
	public float m_alpha_2 = 1.0f;
	public float m_pulse_duration = 1f;
	private float timer = 0f;
	private bool outgoing = true;
	Material sprite_material;
	Color sprite_colour;
	
	void Start () {
		sprite_material = gameObject.renderer.material;
		sprite_colour = sprite_material.GetColor("_Color");
	}
	
	void Update () {
		if(sprite_material == null) 
			return;
		
		// Adds the frame's time, so a pulse lasts m_pulse_duration at any frame rate.
		timer += Time.deltaTime;
		// At the end of a leg the direction flips and the timer restarts at zero, dropping any
		// excess time.
		if(timer > m_pulse_duration) {
			outgoing = !outgoing;
			timer = 0f;
		}

		if(outgoing) {
			sprite_colour.a = Mathf.Lerp(m_alpha_1, m_alpha_2, timer/m_pulse_duration);
		} else {
			sprite_colour.a = Mathf.Lerp(m_alpha_2, m_alpha_1, timer/m_pulse_duration);
		}

		sprite_material.SetColor("_Color", sprite_colour);
	}
}
