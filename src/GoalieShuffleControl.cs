/*
 * Drives a goalie's shuffle animation from how its transform actually moves each frame.
 * EnableShuffling puts the forward and sideways clips on layer 1 and records the starting
 * position. Update then turns the position change since the last frame into a local-space
 * velocity, and SetAnimStates blends the two clips by the share of forward versus sideways speed,
 * scaling playback speed by the serialized factors. DisableShuffling and SetIdlePose stop that
 * loop, and SetIdlePose then plays the idle clip.
 */
using UnityEngine;

public class GoalieShuffleControl : MonoBehaviour
{
    [SerializeField]
    private Animation m_animation;


    public AnimationClip m_forward_anim;
    public AnimationClip m_sideways_anim;
    public AnimationClip m_idle_anim;

    private AnimationState m_forward_anim_state;
    private AnimationState m_sideways_anim_state;

    [SerializeField]
    private float m_forward_movement_to_anim_speed_factor = 1f;
    [SerializeField]
    private float m_sideways_movement_to_anim_speed_factor = 1f;

    private Transform m_transform;
    private Vector3 m_prev_position;
    private Vector3 m_local_movement_diff;

    private bool m_active;

	void Start ()
    {

        if (m_animation == null)
        {
            // Falls back to the Animation on this same GameObject when none was assigned.
            m_animation = animation;
        }
	
	}

    public void SetAnimationReference(Animation anim)
    {
        m_animation = anim;

        if (m_transform == null)
        {
            // Caches the transform so that SetupAnimationStates and Update can read it.
            m_transform = transform;
        }

    }

    private void SetupAnimationStates()
    {

        if (!m_animation)
        {
            return;
        }

        m_forward_anim_state = m_animation[m_forward_anim.name];
        m_sideways_anim_state = m_animation[m_sideways_anim.name];

        // Stop clears whatever was playing before both clips are enabled together on layer 1, so
        // that their weights blend them.
        m_animation.Stop();

        m_forward_anim_state.layer = 1;
        m_forward_anim_state.enabled = true;

        m_sideways_anim_state.layer = 1;
        m_sideways_anim_state.enabled = true;

        if (m_transform == null)
        {
            m_transform = transform;
        }
        // Recording the position here keeps the first Update from counting all earlier movement as
        // one frame.
        m_prev_position = m_transform.position;

    }

    public void EnableShuffling()
    {
        m_active = true;
        SetupAnimationStates();

    }

    public void DisableShuffling()
    {
        m_active = false;
        m_animation.Stop();
    }

    public void SetIdlePose()
    {
        DisableShuffling();
        m_animation.Play(m_idle_anim.name);
    }

    private void SetAnimStates(float speed_forward, float speed_sideways)
    {

        if (m_sideways_anim_state == null || m_forward_anim_state == null)
        {
            return;
        }

        float f_s = Mathf.Abs(speed_forward);
        float s_s = Mathf.Abs(speed_sideways);

        // Below 0.25 units per second on both axes, the weights and speeds stay as they were, so
        // the last blend keeps playing.
        if (f_s < 0.25f && s_s < 0.25f)
        {
            return;
        }

        // Example: a forward speed of 3 and a sideways speed of -1 give weights 0.75 and 0.25. The
        // speeds keep their sign, so moving backwards or left plays the clip in reverse.
        m_forward_anim_state.weight = f_s != 0f ? f_s / (f_s + s_s) : 0f;
        m_forward_anim_state.speed = speed_forward * m_forward_movement_to_anim_speed_factor;

        m_sideways_anim_state.weight = s_s != 0f ? s_s / (f_s + s_s) : 0f;
        m_sideways_anim_state.speed = speed_sideways * m_sideways_movement_to_anim_speed_factor;


    }

    void Update()
    {

        if (!m_active)
        {
            return;
        }

        // The inverse rotation turns the world displacement into the goalie's own frame, so z is
        // forward and x is sideways. Dividing by deltaTime gives units per second, and y is left
        // unscaled and unused.
        m_local_movement_diff = Quaternion.Inverse(m_transform.rotation) * (m_transform.position - m_prev_position);
        m_local_movement_diff.x *= 1 / Time.deltaTime;
        m_local_movement_diff.z *= 1 / Time.deltaTime;

        m_prev_position = m_transform.position;

        SetAnimStates(m_local_movement_diff.z, m_local_movement_diff.x);

    }



}
