/*
 * Serializable clip settings; CogLength is the circumference 2πr of a cog with radius
 * m_cog_radius.
 */
using UnityEngine;

[System.Serializable]
public class AnimationCogSettings
{
    public AnimationClip m_clip;

    public float m_cog_radius = 1;
    public float CogLength { get { return 2 * Mathf.PI * m_cog_radius; } }
}
