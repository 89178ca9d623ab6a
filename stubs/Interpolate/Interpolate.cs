// Stand-in for the Interpolate library: easing curves over 0..1 progress.
using System;

public static class Interpolate
{
	// Linear is the default of an unset field.
	public enum EaseType
	{
		Linear,
		InOutSine,
	}

	// Eased progress for t in 0..1 (t is clamped): 0 at 0, 1 at 1.
	public static float Ease(EaseType type, float t)
	{
		t = Clamp01(t);
		if (type == EaseType.InOutSine)
			return 0.5f * (1f - (float)Math.Cos(t * Math.PI));
		return t;
	}

	public static float EaseInOutCubic(float t)
	{
		t = Clamp01(t);
		float u = 1f - t;
		return t < 0.5f ? 4f * t * t * t : 1f - 4f * u * u * u;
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
}
