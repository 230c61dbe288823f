/*
 * Produces team kit textures. The team overload reads the active or passive team's colors and
 * pattern, and the full overload bakes them with KitTextureBaker from Resources images, in MC or
 * FE variants. For the active team, the result is cached as a PNG under persistentDataPath and
 * reused unless a rebake is forced. The RebakeMCKit preference marks the MC file stale after each
 * FE save and is cleared by an MC save. Passive-team kits are baked on every call and never saved.
 */
using UnityEngine;
using System.IO;

public class KitManager : MonoSingleton<KitManager> {
	/// <summary>
	/// Initial size for loading the cached file; LoadImage resizes the texture to the PNG's own
	/// dimensions.
	/// </summary>
	private const int kitDimensionsFE = 256;
	private const int kitDimensionsMC = 512;

	public enum KIT_PATTERN {
		PATTERN_1 = 0,
		PATTERN_2 = 1,
		PATTERN_3 = 2,
		PATTERN_4 = 3,
		PATTERN_5 = 4,
		PATTERN_6 = 5,
		PATTERN_NONE = 6,
	}

	public static Texture2D LoadKit(bool isActiveTeam, bool fullQuality, bool forceRebake = false) {
		Team team = isActiveTeam ? TeamManager.ActiveTeam : TeamManager.PassiveTeam;
		return LoadKit(isActiveTeam,
            fullQuality,
            forceRebake,
            team.KitShirtColor,
            team.KitShirtSecondColor,
            team.KitShortsColor,
            team.KitSocksColor,
            (KIT_PATTERN)team.KitPatternIndex);
	}

	public static Texture2D LoadKit(bool isActiveTeam,
        bool fullQuality,
        bool forceRebake,
        Color shirtPrimaryColour,
        Color shirtSecondaryColour,
        Color shortsColour,
        Color socksColour,
        KIT_PATTERN pattern) {
		Texture2D kitTexture = null;
		// One file per quality, for example teamKitFE.png, read and written only for the active
		// team.
		string kitPath = Application.persistentDataPath + "/teamKit" + (fullQuality ? "MC" : "FE") + ".png";
		// For the active team without force, FE reuses an existing file, while MC also requires
		// RebakeMCKit to be 0. After an FE bake sets the flag to 1, the next MC request rebakes
		// and resets it to 0.
		if (isActiveTeam && !forceRebake && (!fullQuality || PlayerPrefs.GetInt("RebakeMCKit", 0) == 0)) {
			if (File.Exists(kitPath)) {
				kitTexture = new Texture2D(fullQuality ? kitDimensionsMC : kitDimensionsFE,
                    fullQuality ? kitDimensionsMC : kitDimensionsFE);
				kitTexture.LoadImage(File.ReadAllBytes(kitPath));
			} else {
				kitTexture = KitTextureBaker.BakeTexture(
					Resources.Load<Texture2D>("kitBake/" + (fullQuality ? "MC/kit_base" : "FE/kit_base_FE")),
					Resources.Load<Texture2D>("kitBake/" + (fullQuality ? "MC/" : "FE/") + ((pattern == KIT_PATTERN.PATTERN_1 || pattern == KIT_PATTERN.PATTERN_2 || pattern == KIT_PATTERN.PATTERN_3) ? "kit_patterns_1" : "kit_patterns_2") + (fullQuality ? string.Empty : "_FE")),
					Resources.Load<Texture2D>("kitBake/" + (fullQuality ? "MC/" : "FE/") + "mk7_kit_boot"),
					shirtPrimaryColour, shirtSecondaryColour, shortsColour, socksColour, pattern);
				File.WriteAllBytes(kitPath, kitTexture.EncodeToPNG());
				if (!fullQuality) {
					PlayerPrefs.SetInt("RebakeMCKit", 1);
				} else if (PlayerPrefs.GetInt("RebakeMCKit", 0) == 1) {
					PlayerPrefs.SetInt("RebakeMCKit", 0);
				}
			}
		} else {
			kitTexture = KitTextureBaker.BakeTexture(
				Resources.Load<Texture2D>("kitBake/" + (fullQuality ? "MC/kit_base" : "FE/kit_base_FE")),
				Resources.Load<Texture2D>("kitBake/" + (fullQuality ? "MC/" : "FE/") + ((pattern == KIT_PATTERN.PATTERN_1 || pattern == KIT_PATTERN.PATTERN_2 || pattern == KIT_PATTERN.PATTERN_3) ? "kit_patterns_1" : "kit_patterns_2") + (fullQuality ? string.Empty : "_FE")),
				Resources.Load<Texture2D>("kitBake/" + (fullQuality ? "MC/" : "FE/") + "mk7_kit_boot"),
				shirtPrimaryColour, shirtSecondaryColour, shortsColour, socksColour, pattern);
			// Forced or stale MC rebakes still refresh the active team's file and flag.
			if (isActiveTeam) {
				File.WriteAllBytes(kitPath, kitTexture.EncodeToPNG());
				if (!fullQuality) {
					PlayerPrefs.SetInt("RebakeMCKit", 1);
				} else if (PlayerPrefs.GetInt("RebakeMCKit", 0) == 1) {
					PlayerPrefs.SetInt("RebakeMCKit", 0);
				}
			}
		}
		return kitTexture;
	}

	public static Texture LoadKitNumberForPosition(PLAYER_POSITIONS position) {
		return LoadKitNumber((int)position);
	}

	public static Texture LoadKitNumber(int kit_number) {
		// Clamped so that 0 loads 1 and 25 loads 20.
		kit_number = Mathf.Clamp(kit_number, 1, 20);
		return Resources.Load<Texture>("decal_numbers/" + kit_number);
	}
}
