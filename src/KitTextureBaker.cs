/*
 * Bakes a kit texture pixel by pixel from a base image, a pattern sheet and a boots overlay. In
 * the base, red supplies shading and blue the alpha, and green picks the colors: above 0.78 blends
 * shorts toward shirt primary, while 0.46 to 0.78 takes socks. The pattern channel chosen by the
 * pattern enum adds the shirt secondary color. All three textures are read with GetPixel, so they
 * must be CPU-readable.
 */
using UnityEngine;

public class KitTextureBaker : MonoBehaviour {

	public static Texture2D BakeTexture(Texture2D baseTexture,
        Texture2D patternTexture,
        Texture2D bootsTexture,
        Color shirtPrimaryColour,
        Color shirtSecondaryColour,
        Color shortsColour,
        Color socksColour,
        KitManager.KIT_PATTERN pattern) {
		int kitWidth = baseTexture.width;
		int kitHeight = baseTexture.height;
		Texture2D bakedTexture = new Texture2D(kitWidth, kitHeight);
		for (int x = 0; x < kitWidth; x++) {
			for (int y = 0; y < kitHeight; y++) {
				float hasPattern = 0;
				Color pixelColor = new Color(0, 0, 0, 1);
				Color basePixel = baseTexture.GetPixel(x, y);
				// Shading copies red into RGB, and blue becomes the alpha.
				Color bakedPixel = new Color(basePixel.r, basePixel.r, basePixel.r, basePixel.b);
				if (pattern != KitManager.KIT_PATTERN.PATTERN_NONE) {
					Color patternPixel = patternTexture.GetPixel(x, y);
					// Patterns 1 and 4 both read red, each from the different sheet KitManager
					// supplies.
					if (pattern == KitManager.KIT_PATTERN.PATTERN_1 || pattern == KitManager.KIT_PATTERN.PATTERN_4) {
						if (patternPixel.r > 0) {
							hasPattern = patternPixel.r;
							pixelColor += shirtSecondaryColour * hasPattern;
						}
					} else if (pattern == KitManager.KIT_PATTERN.PATTERN_2 || pattern == KitManager.KIT_PATTERN.PATTERN_5) {
						if (patternPixel.g > 0) {
							hasPattern = patternPixel.g;
							pixelColor += shirtSecondaryColour * hasPattern;
						}
					} else if (pattern == KitManager.KIT_PATTERN.PATTERN_3 || pattern == KitManager.KIT_PATTERN.PATTERN_6) {
						if (patternPixel.b > 0) {
							hasPattern = patternPixel.b;
							pixelColor += shirtSecondaryColour * hasPattern;
						}
					}
				}
				// Full pattern coverage skips the base colors, and partial coverage mixes in the
				// remainder. For example, pattern 0.25 with green 0.89 gives (0.89 - 0.78) / 0.22
				// = 0.5, so the pixel is 0.25 secondary + 0.75 * (0.5 primary + 0.5 shorts).
				if (hasPattern < 1 && basePixel.g > 0.46f) {
					if (basePixel.g > 0.78f) {
						pixelColor += (((basePixel.g - 0.78f) / 0.22f) * shirtPrimaryColour + (1 - ((basePixel.g - 0.78f) / 0.22f)) * shortsColour) * (1 - hasPattern);
					} else {
						pixelColor += socksColour * (1 - hasPattern);
					}
					hasPattern = 1;
				}
				// Pixels with no pattern and green at or below 0.46 keep the plain shading.
				if (hasPattern > 0) {
					bakedPixel *= pixelColor;
				}

				Color bootPixel = bootsTexture.GetPixel(x, y);
				// Any nonzero boot RGB adds the whole boot pixel, alpha included.
				if ((bootPixel.r > 0) || (bootPixel.g > 0 || bootPixel.b > 0)) {
					bakedPixel += bootPixel;
				}
				bakedTexture.SetPixel(x, y, bakedPixel);
			}
		}
		bakedTexture.Apply();
		// Clamp stops edge sampling from wrapping to the opposite side of the texture.
		bakedTexture.wrapMode = TextureWrapMode.Clamp;
		return bakedTexture;
	}
}
