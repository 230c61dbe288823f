// Stand-in for UnityEngine's SystemInfo: a fixed description of the device.
namespace UnityEngine {
	public static class SystemInfo {
		public static string deviceName { get { return "Stand-in Device"; } }
		public static string deviceModel { get { return "iPhone"; } }
		public static string deviceUniqueIdentifier { get { return "stand-in-device-0001"; } }
		public static string operatingSystem { get { return "iPhone OS 8.0"; } }
	}
}
