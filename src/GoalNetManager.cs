using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// The goal net. A ball hitting one of its bounding colliders plays the net sound there, louder for
/// a faster ball.
/// </summary>
public class GoalNetManager : MonoBehaviour
{
	// Speeds from 0 to this give volumes from 0.2 to 1.
	private const float FULL_VOLUME_BALL_SPEED = 20.0f;

	public void HitNet(SoccerBall ball, Vector3 hit_point)
	{
		float speed = ball != null ? ball.GetCurrentSpeed() : 0.0f;
		MasterAudio.PlaySound3DAtVector3AndForget("GoalNetHit", hit_point, Mathf.Lerp(0.2f, 1.0f, speed / FULL_VOLUME_BALL_SPEED), null, 0.0f, null);
	}
}
