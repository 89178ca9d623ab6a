// Stand-in for the Interpolate library: easing curves over 0..1 progress.
using System;

public static class Interpolate
{
	public enum EaseType
	{
		Linear,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InQuart,
		OutQuart,
		InOutQuart,
		InQuint,
		OutQuint,
		InOutQuint,
		InSine,
		OutSine,
		InOutSine,
		InExpo,
		OutExpo,
		InOutExpo,
		InCirc,
		OutCirc,
		InOutCirc,
	}

	// Eased progress for t in 0..1 (t is clamped): 0 at 0, 1 at 1.
	public static float Ease(EaseType type, float t)
	{
		t = Clamp01(t);
		switch (type)
		{
			case EaseType.InQuad:
				return t * t;
			case EaseType.OutQuad:
				return 1f - (1f - t) * (1f - t);
			case EaseType.InOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
			case EaseType.InCubic:
				return t * t * t;
			case EaseType.OutCubic:
				return 1f - Pow(1f - t, 3);
			case EaseType.InOutCubic:
				return EaseInOutCubic(t);
			case EaseType.InQuart:
				return Pow(t, 4);
			case EaseType.OutQuart:
				return 1f - Pow(1f - t, 4);
			case EaseType.InOutQuart:
				return t < 0.5f ? 8f * Pow(t, 4) : 1f - 8f * Pow(1f - t, 4);
			case EaseType.InQuint:
				return Pow(t, 5);
			case EaseType.OutQuint:
				return 1f - Pow(1f - t, 5);
			case EaseType.InOutQuint:
				return t < 0.5f ? 16f * Pow(t, 5) : 1f - 16f * Pow(1f - t, 5);
			case EaseType.InSine:
				return 1f - (float)Math.Cos(t * Math.PI * 0.5);
			case EaseType.OutSine:
				return (float)Math.Sin(t * Math.PI * 0.5);
			case EaseType.InOutSine:
				return 0.5f * (1f - (float)Math.Cos(t * Math.PI));
			case EaseType.InExpo:
				return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.OutExpo:
				return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.InOutExpo:
				if (t <= 0f || t >= 1f)
					return t;
				return t < 0.5f ? 0.5f * (float)Math.Pow(2, 20 * t - 10) : 1f - 0.5f * (float)Math.Pow(2, -20 * t + 10);
			case EaseType.InCirc:
				return 1f - (float)Math.Sqrt(1 - t * t);
			case EaseType.OutCirc:
				return (float)Math.Sqrt(1 - (t - 1f) * (t - 1f));
			case EaseType.InOutCirc:
				return t < 0.5f ? 0.5f * (1f - (float)Math.Sqrt(1 - 4 * t * t)) : 0.5f * (1f + (float)Math.Sqrt(1 - (2 * t - 2) * (2 * t - 2)));
			default:
				return t;
		}
	}

	public static float EaseInOutCubic(float t)
	{
		t = Clamp01(t);
		return t < 0.5f ? 4f * t * t * t : 1f - 4f * Pow(1f - t, 3);
	}

	// start + distance * f(elapsed / duration); the end value once elapsed reaches duration.
	public static float Linear(float start, float distance, float elapsed, float duration)
	{
		return start + distance * Progress(elapsed, duration);
	}

	public static float EaseOutBounce2(float start, float distance, float elapsed, float duration)
	{
		return start + distance * OutBounce(Progress(elapsed, duration));
	}

	private static float OutBounce(float t)
	{
		const float n = 7.5625f;
		const float d = 2.75f;
		if (t < 1f / d)
			return n * t * t;
		if (t < 2f / d)
		{
			t -= 1.5f / d;
			return n * t * t + 0.75f;
		}
		if (t < 2.5f / d)
		{
			t -= 2.25f / d;
			return n * t * t + 0.9375f;
		}
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}

	private static float Progress(float elapsed, float duration)
	{
		if (duration <= 0f)
			return 1f;
		return Clamp01(elapsed / duration);
	}

	private static float Clamp01(float t)
	{
		if (float.IsNaN(t) || t < 0f)
			return 0f;
		return t > 1f ? 1f : t;
	}

	private static float Pow(float t, int n)
	{
		float r = 1f;
		for (int i = 0; i < n; i++)
			r *= t;
		return r;
	}
}
