/*
 * A singleton registry of cameras, indexed by the integer value of CameraType. Awake caches each
 * camera's GameObject at the same index. SwitchCamera activates only the GameObject at the
 * requested index and deactivates the others, and CopyCamera copies position, rotation and field
 * of view from one slot to another.
 */
using System;
using UnityEngine;

public class CameraManager : MonoSingleton<CameraManager> {
	[SerializeField]
	private Camera[] m_cameras;
	private GameObject[] m_camerasGOs;

	void Awake() {
		Instance = this;
		// The GameObject array is sized by the number of CameraType names, but the loop walks
		// m_cameras, so m_cameras must not be longer than that count.
		int numberOfCameras = Enum.GetNames(typeof(CameraType)).Length;
		m_camerasGOs = new GameObject[numberOfCameras];

		for (int i = 0; i < m_cameras.Length; i++) {
			if (Instance.m_cameras[i] != null) {
				m_camerasGOs[i] = Instance.m_cameras[i].gameObject;
			}
		}
	}

	public static void SetPlayerCameraReference(Camera player_camera)
    {
		Instance.m_cameras [(int)CameraType.FirstPersonPlayer] = player_camera;
		// Both arrays are updated so that SwitchCamera can toggle the new player camera.
		Instance.m_camerasGOs[(int)CameraType.FirstPersonPlayer] = player_camera.gameObject;
	}

	public static void SetActionCameraReference(Camera player_camera) {
		Instance.m_cameras [2] = player_camera;
	}

	private static Camera GetCamera(CameraType camType) {
		return Instance.m_cameras[(int)camType];
	}

	public static void CopyCamera(CameraType camera_from, CameraType camera_to) {
        
		Camera cam_from = GetCamera (camera_from);
		Camera cam_to = GetCamera (camera_to);

		// If either slot is empty, nothing is copied.
		if (cam_from != null && cam_to != null) {
			cam_to.transform.position = cam_from.transform.position;
			cam_to.transform.rotation = cam_from.transform.rotation;
			cam_to.fieldOfView = cam_from.fieldOfView;
		}
	}

	public static void SwitchCamera(CameraType camType) {
		for (int i = 0; i < Instance.m_camerasGOs.Length; i++) {
			// Empty slots are skipped rather than throwing.
			if (Instance.m_camerasGOs[i] != null) {
				Instance.m_camerasGOs[i].SetActive(i == (int)camType);
			}
		}
	}
}
