/*
 * Component whose Awake does nothing.
 */
using UnityEngine;

public class AndroidManager : MonoBehaviour
{
	void Awake()
	{
	}
}
