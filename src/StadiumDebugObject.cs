/*
 * Destroys its own GameObject on wake unless the loaded scene is "RP_home_Day".
 */
using UnityEngine;

public class StadiumDebugObject : MonoBehaviour
{
	private void Awake()
	{
		if (!Application.loadedLevelName.Equals("RP_home_Day"))
		{
			Destroy(gameObject);
		}
	}
}
