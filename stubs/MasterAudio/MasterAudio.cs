// Stand-in for Dark Tonic's MasterAudio: the sound calls the game makes, played silently.
using UnityEngine;

namespace DarkTonic.MasterAudio {
	public class MasterAudio : MonoBehaviour {
		// The MasterAudio object in the scene, if there is one.
		public static MasterAudio Instance {
			get { return FindObjectOfType<MasterAudio>(); }
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) {
			return true;
		}

		public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null) {
			return true;
		}

		public static void StopAllOfSound(string sType) {
		}

		public static void FadeOutAllOfSound(string sType, float fadeTime) {
		}

		public static void SetGroupVolume(string sType, float volumeLevel) {
		}

		public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime) {
		}

		public static void MuteGroup(string sType) {
		}

		public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) {
		}
	}
}
