using UnityEngine;

public class RotateObject : MonoBehaviour {

	[SerializeField] private float m_speed;
	private Transform m_transform;

	// Use this for initialization
	void Start () {
		m_transform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Spins about the local up axis at m_speed degrees per second, independent of frame rate.
		m_transform.Rotate(Vector3.up * Time.deltaTime * m_speed);
	}
}
