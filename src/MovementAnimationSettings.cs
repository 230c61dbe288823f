/*
 * Cog animation settings extended with a starting speed and the movement animation type to play.
 */
using UnityEngine;
using Boomlagoon.JSON;

[System.Serializable]
public class MovementAnimationSettings : AnimationCogSettings
{
    public float m_start_speed;
    public MOVEMENT_ANIMATION_TYPE m_movement_type;
}
