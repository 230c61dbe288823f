/*
 * Plays a goal-frame hit sound at the first contact point when an object tagged "ball" starts
 * touching this collider.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class GoalFrameCollider : MonoBehaviour {

	void OnCollisionEnter(Collision other) {
		if (other.gameObject.CompareTag("ball")) {
			MasterAudio.PlaySound3DAtVector3AndForget("GoalFrameHit", other.contacts[0].point, 1.0f, null, 0.0f, null);
		}
	}
}
