/*
 * Supplies the app version as a fixed string for AppHandler's remote version check.
 */
using UnityEngine;
 
public class BundleVersionUtil {
	static public string BundleVersion
	{
		get
		{
			string version = string.Empty;
			version = "2.7.9";
			return version;
		}
	}
}
