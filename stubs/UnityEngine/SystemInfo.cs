// Stand-in for UnityEngine's SystemInfo: a fixed description of the device.
namespace UnityEngine {
	public static class SystemInfo {
		public static string deviceName { get { return "Stand-in Device"; } }
	}
}
