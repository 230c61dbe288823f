/*
 * Adds a hidden debug camera under this object and lets number keys switch it between fixed
 * viewpoints and a free-moving custom view. Start creates the camera disabled. Update reads key
 * presses and calls SwitchCamera to store the chosen mode and show or hide the camera, then
 * applies that mode's pose every frame. The mode and the custom pose carry over between frames, so
 * the custom view resumes where it was left after switching away and back.
 */
using System;
using UnityEngine;

/*
 * Quick debug camera that can be used to see the scene from a different angle
 */
public class DebugModeManager : MonoBehaviour
{
    private enum DEBUG_CAM_TARGET
    {
        NONE,

        BALL,
        BALL2,
        BALL3,

        OVERALL,
        OVERALL2,
        OVERALL3,

        CUSTOM
    }

    /// <summary>
    /// Free-camera pose for CUSTOM mode, in world units and Euler degrees. It is never reset, so it
    /// persists across mode switches.
    /// </summary>
    private Vector3 m_custom_cam_position = new Vector3(0f, 2f, 0f);
    private Vector3 m_custom_cam_rotation = new Vector3(0f, 90f, 0f);
    /// <summary>
    /// These steps apply for each frame a key is held, with no deltaTime scaling: 0.2 units of
    /// movement and 1 degree of rotation.
    /// </summary>
    private float m_custom_cam_move_speed = 0.2f;
    private float m_custom_cam_rotation_speed = 1f;

	private DEBUG_CAM_TARGET m_debug_cam_mode;
    private Camera m_debug_camera;


	private void Start()
	{
        // The camera sits on its own child GameObject, so SetActive can hide it without disabling
        // this manager's Update.
        GameObject debug_object = new GameObject("DEBUG_CAM");
        debug_object.transform.parent = transform;

        m_debug_camera = debug_object.AddComponent<Camera>();
        m_debug_camera.farClipPlane = 100000;

	    m_debug_camera.gameObject.SetActive(false);
	}

    private void SwitchCamera(string camID, DEBUG_CAM_TARGET camTarget, bool isCamActive = true)
    {
        //No actual camera GameObjects might exist.. cant use the camIDs
        if (camID != String.Empty)
        {
            Debug.LogError(camID);
        }

        m_debug_cam_mode = camTarget;
        m_debug_camera.gameObject.SetActive(isCamActive);
    }

    private void Update()
    {
        // Each key is checked on its own, so when several are pressed in one frame the last
        // matching call wins, and Alpha0 is checked last.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SwitchCamera("Debug Ball Cam", DEBUG_CAM_TARGET.BALL, true);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SwitchCamera("Debug Ball Cam 2", DEBUG_CAM_TARGET.BALL2, true);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SwitchCamera("Debug Overall Cam", DEBUG_CAM_TARGET.OVERALL, true);
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SwitchCamera("Debug Overall Cam 2", DEBUG_CAM_TARGET.OVERALL2, true);
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            SwitchCamera("Debug Overall Cam 2", DEBUG_CAM_TARGET.OVERALL3, true);
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            SwitchCamera("Debug Overall CUSTOM", DEBUG_CAM_TARGET.CUSTOM, true);
        }

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            SwitchCamera("Debug Cam OFF", DEBUG_CAM_TARGET.NONE, false);
        }
        
        // Runs after the key checks, so a mode chosen this frame takes effect at once. NONE, BALL
        // and BALL2 leave the camera transform untouched.
        switch (m_debug_cam_mode)
        {
            case DEBUG_CAM_TARGET.NONE:
                break;

            case DEBUG_CAM_TARGET.BALL:
                break;
            case DEBUG_CAM_TARGET.BALL2:
                break;

            case DEBUG_CAM_TARGET.OVERALL:
                // The three OVERALL modes share the point (52, 5, 0) and a 10 degree downward
                // pitch, and differ only in yaw: -90 faces along -X, while -130 and -50 turn 40
                // degrees to either side. The pose is rewritten every frame, which overrides
                // anything else that moves the camera.
                m_debug_camera.transform.position = new Vector3(52f, 5f, 0f);

                m_debug_camera.transform.rotation = Quaternion.Euler(10f, -90f, 0f);

                break;
            case DEBUG_CAM_TARGET.OVERALL2:
                m_debug_camera.transform.position = new Vector3(52f, 5f, 0f);
                
                m_debug_camera.transform.rotation = Quaternion.Euler(10f, -130f, 0f);
                break;

            case DEBUG_CAM_TARGET.OVERALL3:
                m_debug_camera.transform.position = new Vector3(52f, 5f, 0f);

                m_debug_camera.transform.rotation = Quaternion.Euler(10f, -50f, 0f);
                break;

            case DEBUG_CAM_TARGET.CUSTOM:
                bool log = false;
                if (Input.GetKey(KeyCode.W))
                {
                    // Movement follows the current view. With the starting rotation (0, 90, 0),
                    // forward maps to +X, so holding W adds (0.2, 0, 0) each frame.
                    m_custom_cam_position += Quaternion.Euler(m_custom_cam_rotation) * Vector3.forward * m_custom_cam_move_speed;
                    log = true;
                }
                if (Input.GetKey(KeyCode.S))
                {
                    m_custom_cam_position -= Quaternion.Euler(m_custom_cam_rotation) * Vector3.forward * m_custom_cam_move_speed;
                    log = true;
                }
                if (Input.GetKey(KeyCode.A))
                {
                    m_custom_cam_position += Quaternion.Euler(m_custom_cam_rotation) * Vector3.left * m_custom_cam_move_speed;
                    log = true;
                }
                if (Input.GetKey(KeyCode.D))
                {
                    m_custom_cam_position += Quaternion.Euler(m_custom_cam_rotation) * Vector3.right * m_custom_cam_move_speed;
                    log = true;
                }
                // Up and Down change pitch (x) and Left and Right change yaw (y). In Unity a
                // positive x angle tilts the view downward, so UpArrow turns the camera toward the
                // ground. Neither angle is clamped or wrapped.
                if (Input.GetKey(KeyCode.UpArrow))
                {
                    m_custom_cam_rotation = new Vector3(m_custom_cam_rotation.x + m_custom_cam_rotation_speed, m_custom_cam_rotation.y, m_custom_cam_rotation.z);
                    log = true;
                }
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    m_custom_cam_rotation = new Vector3(m_custom_cam_rotation.x - m_custom_cam_rotation_speed, m_custom_cam_rotation.y, m_custom_cam_rotation.z);
                    log = true;
                }
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    m_custom_cam_rotation = new Vector3(m_custom_cam_rotation.x, m_custom_cam_rotation.y - m_custom_cam_rotation_speed, m_custom_cam_rotation.z);
                    log = true;
                }
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    m_custom_cam_rotation = new Vector3(m_custom_cam_rotation.x, m_custom_cam_rotation.y + m_custom_cam_rotation_speed, m_custom_cam_rotation.z);
                    log = true;
                }

                m_debug_camera.transform.position = m_custom_cam_position;
                m_debug_camera.transform.rotation = Quaternion.Euler(m_custom_cam_rotation);
                break;
        }
    }
}
