/*
 * Swings an object's local rotation back and forth between two Euler angles. Start picks those
 * angles at random, along with a duration and one of two easing curves. Update advances a timer
 * and eases its progress from 0 to 1, then back from 1 to 0, reversing each time the timer reaches
 * the duration.
 */
using UnityEngine;

public class FlagWaver : MonoBehaviour 
{
    public float           m_duration_min         = 0.5f;
    public float           m_duration_max         = 2.0f;
    public Vector3         m_from_euler_rotation_min;
    public Vector3         m_from_euler_rotation_max;
    public Vector3         m_to_euler_rotation_min;
    public Vector3         m_to_euler_rotation_max;

    private EasingEquation[]    m_possible_eases = { EasingEquation.QuadEaseInOut, EasingEquation.CubicEaseInOut };

    private float          m_duration             = 1f;
    private EasingEquation m_ease_function;

    private Vector3        m_from_euler_rotation;
    private Vector3        m_to_euler_rotation;
    private Transform      m_transform;

    private int            m_direction            = 1;
    private float          m_timer                = 0f;

    void Start()
    {
        m_transform = transform;
        m_ease_function = m_possible_eases[Random.Range(0, m_possible_eases.Length)];

        // m_duration must come out above zero, because Update divides by it.
        m_duration    = Mathf.Lerp( m_duration_min, m_duration_max, Random.value );
        // A single Random.value per Lerp scales all three axes together, so each chosen angle lies
        // on the straight line between its min and max vectors.
        m_from_euler_rotation = Vector3.Lerp( m_from_euler_rotation_min, m_from_euler_rotation_max, Random.value );
        m_to_euler_rotation   = Vector3.Lerp( m_to_euler_rotation_min, m_to_euler_rotation_max, Random.value );
    }

    void Update()
    {
        m_timer += Time.deltaTime;

        m_transform.localRotation = Quaternion.Euler( EffectManager.Vector3Lerp(m_from_euler_rotation, m_to_euler_rotation, EasingManager.GetEaseProgress(m_ease_function, m_direction > 0 ? m_timer / m_duration : 1f - m_timer / m_duration )));

        if (m_timer >= m_duration)
        {
            m_direction *= -1;
            // The modulo keeps the overshoot. With a duration of 1.5, a timer of 1.52 restarts at
            // 0.02 rather than 0.
            m_timer     %= m_duration;
        }
    }
}
