// Stand-in for TextFx's easing (EasingEquation, EasingManager): the standard easing curves.
using System;

public enum EasingEquation {
	Linear,
	QuadEaseIn, QuadEaseOut, QuadEaseInOut,
	CubicEaseIn, CubicEaseOut, CubicEaseInOut,
	QuartEaseIn, QuartEaseOut, QuartEaseInOut,
	QuintEaseIn, QuintEaseOut, QuintEaseInOut,
	SineEaseIn, SineEaseOut, SineEaseInOut,
	ExpoEaseIn, ExpoEaseOut, ExpoEaseInOut,
	CircEaseIn, CircEaseOut, CircEaseInOut,
	ElasticEaseIn, ElasticEaseOut, ElasticEaseInOut,
	BackEaseIn, BackEaseOut, BackEaseInOut,
	BounceEaseIn, BounceEaseOut, BounceEaseInOut
}

public static class EasingManager {
	// Eased progress for linear progress t: 0 at t <= 0, 1 at t >= 1 (Back and Elastic overshoot in between).
	public static float GetEaseProgress(EasingEquation equation, float t) {
		if (t <= 0f) return 0f;
		if (t >= 1f) return 1f;
		return (float)Ease(equation, t);
	}

	private static double Ease(EasingEquation e, double t) {
		const double back = 1.70158;
		const double backInOut = back * 1.525;
		switch (e) {
		case EasingEquation.QuadEaseIn: return t * t;
		case EasingEquation.QuadEaseOut: return t * (2 - t);
		case EasingEquation.QuadEaseInOut: return t < 0.5 ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
		case EasingEquation.CubicEaseIn: return t * t * t;
		case EasingEquation.CubicEaseOut: return 1 - Math.Pow(1 - t, 3);
		case EasingEquation.CubicEaseInOut: return t < 0.5 ? 4 * t * t * t : 1 - Math.Pow(2 - 2 * t, 3) / 2;
		case EasingEquation.QuartEaseIn: return Math.Pow(t, 4);
		case EasingEquation.QuartEaseOut: return 1 - Math.Pow(1 - t, 4);
		case EasingEquation.QuartEaseInOut: return t < 0.5 ? 8 * Math.Pow(t, 4) : 1 - Math.Pow(2 - 2 * t, 4) / 2;
		case EasingEquation.QuintEaseIn: return Math.Pow(t, 5);
		case EasingEquation.QuintEaseOut: return 1 - Math.Pow(1 - t, 5);
		case EasingEquation.QuintEaseInOut: return t < 0.5 ? 16 * Math.Pow(t, 5) : 1 - Math.Pow(2 - 2 * t, 5) / 2;
		case EasingEquation.SineEaseIn: return 1 - Math.Cos(t * Math.PI / 2);
		case EasingEquation.SineEaseOut: return Math.Sin(t * Math.PI / 2);
		case EasingEquation.SineEaseInOut: return (1 - Math.Cos(t * Math.PI)) / 2;
		case EasingEquation.ExpoEaseIn: return Math.Pow(2, 10 * t - 10);
		case EasingEquation.ExpoEaseOut: return 1 - Math.Pow(2, -10 * t);
		case EasingEquation.ExpoEaseInOut:
			return t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, 10 - 20 * t)) / 2;
		case EasingEquation.CircEaseIn: return 1 - Math.Sqrt(1 - t * t);
		case EasingEquation.CircEaseOut: return Math.Sqrt(1 - (t - 1) * (t - 1));
		case EasingEquation.CircEaseInOut:
			return t < 0.5 ? (1 - Math.Sqrt(1 - 4 * t * t)) / 2 : (1 + Math.Sqrt(1 - (2 - 2 * t) * (2 - 2 * t))) / 2;
		case EasingEquation.ElasticEaseIn:
			return -Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * (2 * Math.PI / 3));
		case EasingEquation.ElasticEaseOut:
			return Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1;
		case EasingEquation.ElasticEaseInOut:
			double s = Math.Sin((20 * t - 11.125) * (2 * Math.PI / 4.5));
			return t < 0.5 ? -Math.Pow(2, 20 * t - 10) * s / 2 : Math.Pow(2, 10 - 20 * t) * s / 2 + 1;
		case EasingEquation.BackEaseIn: return (back + 1) * t * t * t - back * t * t;
		case EasingEquation.BackEaseOut: return 1 + (back + 1) * Math.Pow(t - 1, 3) + back * Math.Pow(t - 1, 2);
		case EasingEquation.BackEaseInOut:
			return t < 0.5
				? Math.Pow(2 * t, 2) * ((backInOut + 1) * 2 * t - backInOut) / 2
				: (Math.Pow(2 * t - 2, 2) * ((backInOut + 1) * (2 * t - 2) + backInOut) + 2) / 2;
		case EasingEquation.BounceEaseIn: return 1 - BounceOut(1 - t);
		case EasingEquation.BounceEaseOut: return BounceOut(t);
		case EasingEquation.BounceEaseInOut: return t < 0.5 ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
		default: return t;
		}
	}

	private static double BounceOut(double t) {
		const double n = 7.5625;
		const double d = 2.75;
		if (t < 1 / d) return n * t * t;
		if (t < 2 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
		if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
		t -= 2.625 / d;
		return n * t * t + 0.984375;
	}
}
