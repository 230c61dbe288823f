/*
 * Serializable position and rotation pair that Unity can store and edit.
 */
using UnityEngine;

[System.Serializable]
public class CameraSetup
{
    public Vector3 m_position;
    public Vector3 m_rotation;
}
