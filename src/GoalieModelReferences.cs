/*
 * Holds inspector-assigned references to a goalie model's animation, head bone and hand pads.
 */
using UnityEngine;

public class GoalieModelReferences : MonoBehaviour
{
    public Animation m_animation;
    public Transform m_head_bone;
    public Transform m_right_hand_pad;
    public Transform m_left_hand_pad;
}
