using UnityEngine;

/// <summary>
/// A colour as hue, saturation and brightness (and alpha), each from 0 to 1. Hue 0 and 1 are both
/// red; 1/3 is green and 2/3 blue.
/// </summary>
[System.Serializable]
public struct HSBColor {
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(float h, float s, float b, float a) {
		this.h = h;
		this.s = s;
		this.b = b;
		this.a = a;
	}

	public HSBColor(float h, float s, float b) : this(h, s, b, 1f) {
	}

	/// <summary>
	/// Brightness is the largest channel and saturation how far the smallest falls below it; the
	/// hue picks which channel rises or falls between the six primary and secondary colours.
	/// </summary>
	public Color ToColor() {
		float max = Mathf.Clamp01(b);
		float min = max * (1f - Mathf.Clamp01(s));
		// Hue in sixths of the circle: 0 red, 1 yellow, 2 green, 3 cyan, 4 blue, 5 magenta.
		float sixth = Mathf.Repeat(h, 1f) * 6f;
		int sector = Mathf.FloorToInt(sixth) % 6;
		float rising = min + (max - min) * (sixth - Mathf.Floor(sixth));
		float falling = max - (rising - min);

		switch (sector) {
			case 0: return new Color(max, rising, min, a);
			case 1: return new Color(falling, max, min, a);
			case 2: return new Color(min, max, rising, a);
			case 3: return new Color(min, falling, max, a);
			case 4: return new Color(rising, min, max, a);
			default: return new Color(max, min, falling, a);
		}
	}
}
