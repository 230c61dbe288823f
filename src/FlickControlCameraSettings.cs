/*
 * Inspector-set camera follow settings: a starting field of view, a follow duration, a minimum
 * follow distance, a target and offset, curves shaping the follow, rotation and FOV lerps, and a
 * post-shot position helper.
 */
using UnityEngine;

[System.Serializable]
public class FlickControlCameraSettings
{
    public string name;

    public float    m_init_fov;
    public float    m_follow_duration       = 1f;
    public float    m_minFollowDistance     = .3f;
    public Transform    m_cameraTarget;
    public Vector3      m_cameraOffset;

    public AnimationCurve   m_follow_lerp_progression;
    public AnimationCurve   m_rotate_lerp_progression;
    public AnimationCurve   m_fov_lerp_progression;

    //Where should the camera move after postshot obs?
    public CameraDirectionGizmo m_postShotPositionHelper;
}
