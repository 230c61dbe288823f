/*
 * When the ball hits the net bounds, reports the ball and the first contact point to
 * GoalNetManager, then cuts the ball's linear and angular velocity to a fifth, so 15 becomes 3.
 */
using UnityEngine;

public class NetBoundingCollider : MonoBehaviour 
{
    [SerializeField]
    private GoalNetManager goal_net_manager = null;
    
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("ball"))
        {
            goal_net_manager.HitNet(collision.gameObject.GetComponent<SoccerBall>(), collision.contacts[0].point);
            collision.collider.rigidbody.velocity *= 0.2f;
            collision.collider.rigidbody.angularVelocity *= 0.2f;
        }
    }
}
