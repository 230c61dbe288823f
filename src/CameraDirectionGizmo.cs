/*
 * When the object is selected in the editor, draws a cyan arrow one unit long along its forward
 * axis, with two short strokes at the tip forming the head.
 */
using UnityEngine;

public class CameraDirectionGizmo : MonoBehaviour
{
	private const float ARROW_HEAD_ANGLE = 35.0f;
	private const float ARROW_HEAD_LENGTH = 0.3f;

	private void OnDrawGizmosSelected()
	{
		Vector3 directionVector = transform.forward;
        Vector3 rayOrigin = transform.position;

        Color arrowColor = new Color(0, 1.0f, 1.0f);
        Gizmos.color = arrowColor;

        Gizmos.DrawRay(rayOrigin, directionVector);

        // The head strokes are the forward direction turned 180 ± 35 degrees about the up axis, so
        // they point back toward the origin; each is drawn 0.3 units long.
        Vector3 arrowHeadRight = Quaternion.LookRotation(directionVector) * Quaternion.Euler(0, 180 + ARROW_HEAD_ANGLE, 0) * new Vector3(0, 0, 1);
        Vector3 arrowHeadLeft = Quaternion.LookRotation(directionVector) * Quaternion.Euler(0, 180 - ARROW_HEAD_ANGLE, 0) * new Vector3(0, 0, 1);
        Gizmos.DrawRay(rayOrigin + directionVector, arrowHeadRight * ARROW_HEAD_LENGTH);
        Gizmos.DrawRay(rayOrigin + directionVector, arrowHeadLeft * ARROW_HEAD_LENGTH);
	}
}
