/*
 * Free-fly debug camera: the vertical axis moves it along its forward direction and the horizontal
 * axis along its right, scaled by frame time. Holding left shift switches to sprint speed. It
 * destroys its own object in the match and main menu scenes.
 */
using UnityEngine;

public class DebugCamera : MonoBehaviour
{
    #region Private Variables
    private Transform m_cachedTransform;
    #endregion

    #region Inspector Variables
    [SerializeField]
    private float m_walkSpeed;

    [SerializeField]
    private float m_sprintSpeed;
    private float m_startSpeed;
    #endregion

    #region Unity Methods
    private void Awake()
    {
        m_cachedTransform = transform;
        // Sprinting overwrites m_walkSpeed, so the inspector value is kept here and restored when
        // shift is released.
        m_startSpeed = m_walkSpeed; 

        if (Application.loadedLevelName.Equals("MatchChanceScene") || Application.loadedLevelName.Equals("MainMenu"))
        {
            DestroyImmediate(this.gameObject);
        }
    }

    private void Update()
    {
        float verticalInput = Input.GetAxis("Vertical");
        float horizontalInput = Input.GetAxis("Horizontal");

        if (verticalInput != 0)
        {
            // Example: axis 1, speed 5 and a 0.02 s frame move the camera 0.1 units.
            m_cachedTransform.position += m_cachedTransform.forward * Input.GetAxis("Vertical") * Time.deltaTime * m_walkSpeed;
        }

        if (horizontalInput != 0)
        {
            m_cachedTransform.position += m_cachedTransform.right * Input.GetAxis("Horizontal") * Time.deltaTime * m_walkSpeed;
        }
		
		if(Input.GetKeyDown(KeyCode.LeftShift)){
			m_walkSpeed = m_sprintSpeed;
		}
		
		
		if(Input.GetKeyUp(KeyCode.LeftShift)){
			m_walkSpeed = m_startSpeed;
		}
    }
    #endregion
}
