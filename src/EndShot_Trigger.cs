/*
 * When a collider tagged "ball" enters this trigger, starts MatchChanceManager's ChanceFinished
 * coroutine with 0 and false.
 */
using UnityEngine;

public class EndShot_Trigger : MonoBehaviour
{
    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("ball"))
        {
            StartCoroutine(MatchChanceManager.Instance.ChanceFinished(0, false));
        }
    }
}
