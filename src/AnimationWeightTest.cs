/*
 * Plays one clip on the base layer and, when set, a second clip on layer 1 limited to the listed
 * limb transforms, so both blend on the same legacy Animation component.
 */
using UnityEngine;

[System.Serializable]
public class AnimateLimbOption {
    public Transform m_transform;
    public bool m_recursive = true;
}

public class AnimationWeightTest : MonoBehaviour {

    public AnimationClip m_lower_body_anim;
    public AnimationClip m_upper_body_anim;
    public AnimateLimbOption[] m_limbs_to_animate;
    public float m_speed = 1;

    void Start() {
        if (m_lower_body_anim != null) {
            animation.Play(m_lower_body_anim.name);
        }

        if (m_upper_body_anim != null) {
            animation[m_upper_body_anim.name].layer = 1;
            foreach (AnimateLimbOption limb in m_limbs_to_animate) {
                // Each mixing transform limits the layer-1 clip to that bone, and to its children
                // when recursive; with no limbs listed, the clip drives the whole rig. m_speed
                // applies only to this clip.
                animation[m_upper_body_anim.name].AddMixingTransform(limb.m_transform, limb.m_recursive);
            }
            animation[m_upper_body_anim.name].speed = m_speed;
            animation.Play(m_upper_body_anim.name);
        }
    }

    void Update() {

    }

}
