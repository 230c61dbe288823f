/*
 * An empty MonoBehaviour with no fields, methods or Unity callbacks.
 */
using UnityEngine;

public class FlickControlView : MonoBehaviour
{
}
