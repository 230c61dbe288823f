using System;
using UnityEngine;

/// <summary>
/// The trigger box behind the goal line. Raises OnGoalTrigger each time the ball enters it and tells
/// the goalkeeper the ball is in.
/// </summary>
public class GoalTrigger : MonoBehaviour
{
	public event Action OnGoalTrigger;

	private void OnTriggerEnter(Collider other)
	{
		if (other.GetComponent<SoccerBall>() == null)
			return;

		if (Goalie.Instance != null)
			Goalie.Instance.onBallInGoal();

		if (OnGoalTrigger != null)
			OnGoalTrigger();
	}
}
