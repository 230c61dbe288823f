/*
 * Calls OnEditorPositionChanged on a sibling IEditorPositionCheckable component whenever the
 * transform's hasChanged flag is set. Each frame it records position and rotation and starts a
 * coroutine that clears hasChanged 0.1 s later only if neither has moved since. As a result,
 * notifications keep coming while the object moves and stop soon after it rests.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(IEditorPositionCheckable))]
public class EditorPositionUpdateCheck : MonoBehaviour
{
    protected IEditorPositionCheckable movableTarget;

    private Vector3 oldPos = Vector3.zero;
    private Vector3 oldRot = Vector3.zero;

    // Update is called once per frame
    void Update()
    {
        if (movableTarget == null)
        {
            // On the frame that finds the target no check is made; notifications start from the
            // next frame.
            movableTarget = GetComponent(typeof(IEditorPositionCheckable)) as IEditorPositionCheckable;
        }
        else
        {
            if (transform.hasChanged)
            {
                movableTarget.OnEditorPositionChanged();
            }		
        }
        oldPos = transform.position;
        oldRot = transform.rotation.eulerAngles;

        StartCoroutine (WaitAndCheck (0.1f));
    }
    /// <summary>
    /// Both position and rotation must match the values recorded when this coroutine started before
    /// the flag is cleared.
    /// </summary>
    IEnumerator WaitAndCheck(float waittime) {
        yield return new WaitForSeconds (waittime);
        if (oldPos == transform.position) {
            if (oldRot == transform.rotation.eulerAngles) {
                transform.hasChanged = false;
            }
        }
    }
}
