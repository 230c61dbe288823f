/*
 * Destroys its own GameObject in Awake whenever m_active is true.
 */
using UnityEngine;

public class DestroyOnLoad : MonoBehaviour
{
    public bool m_active = true;

    private void Awake()
    {
        if (m_active)
        {
            Destroy(gameObject);
        }
    }
}
