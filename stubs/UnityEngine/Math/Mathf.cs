// Stand-in for the Unity engine: Mathf.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI * 2f / 360f;
		public const float Rad2Deg = 1f / Deg2Rad;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Log(float f) { return (float)Math.Log(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
				value = min;
			else if (value > max)
				value = max;
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
				value = min;
			else if (value > max)
				value = max;
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f)
				return 0f;
			return value > 1f ? 1f : value;
		}

		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float LerpUnclamped(float a, float b, float t) { return a + (b - a) * t; }

		public static float LerpAngle(float a, float b, float t) { return a + DeltaAngle(a, b) * Clamp01(t); }

		public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length); }

		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			if (delta > 180f)
				delta -= 360f;
			return delta;
		}

		static int[] perm;

		public static float PerlinNoise(float x, float y)
		{
			// The permutation table is built once from a fixed seed and the result is rescaled
			// here, so values at the same coordinates should not be expected to equal Unity's,
			// only to fall in roughly the same 0 to 1 range.
			if (perm == null)
			{
				int[] p = new int[256];
				for (int i = 0; i < 256; i++)
					p[i] = i;
				uint s = 2463534242u;
				for (int i = 255; i > 0; i--)
				{
					s ^= s << 13; s ^= s >> 17; s ^= s << 5;
					int j = (int)(s % (uint)(i + 1));
					int t = p[i]; p[i] = p[j]; p[j] = t;
				}
				int[] pp = new int[512];
				for (int i = 0; i < 512; i++)
					pp[i] = p[i & 255];
				perm = pp;
			}
			double fx = Math.Floor(x), fy = Math.Floor(y);
			int xi = (int)((long)fx & 255), yi = (int)((long)fy & 255);
			double dx = x - fx, dy = y - fy;
			double u = Fade(dx), v = Fade(dy);
			int aa = perm[perm[xi] + yi], ab = perm[perm[xi] + yi + 1], ba = perm[perm[xi + 1] + yi], bb = perm[perm[xi + 1] + yi + 1];
			double n = LerpD(v, LerpD(u, Grad(aa, dx, dy), Grad(ba, dx - 1.0, dy)), LerpD(u, Grad(ab, dx, dy - 1.0), Grad(bb, dx - 1.0, dy - 1.0)));
			return (float)((n + 0.69) / (0.793 + 0.69));
		}

		static double Fade(double t) { return t * t * t * (t * (t * 6.0 - 15.0) + 10.0); }
		static double LerpD(double t, double a, double b) { return a + t * (b - a); }

		static double Grad(int hash, double x, double y)
		{
			const double d = 0.70710678118654752;
			switch (hash & 7)
			{
				case 0: return x;
				case 1: return -x;
				case 2: return y;
				case 3: return -y;
				case 4: return (x + y) * d;
				case 5: return (-x + y) * d;
				case 6: return (x - y) * d;
				default: return (-x - y) * d;
			}
		}
	}
}
