// Stand-in for the Unity engine: Time (scaled, unscaled and fixed clocks, driven by Engine.Frame).
namespace UnityEngine
{
	public static class Time
	{
		internal static double t, ut, ft, rt;
		internal static float dt, udt, fdt = 0.02f, scale = 1f;
		internal static int frames;
		internal static bool inFixed;

		internal static double Now
		{
			get { return inFixed ? ft : t; }
		}

		internal static void Reset()
		{
			t = ut = ft = rt = 0.0;
			dt = udt = 0f;
			fdt = 0.02f;
			scale = 1f;
			frames = 0;
			inFixed = false;
		}

		public static float time
		{
			get { return (float)Now; }
		}

		public static float deltaTime
		{
			// Always gives the frame delta, even while inFixed is set, whereas Unity returns
			// fixedDeltaTime when this is read inside FixedUpdate.
			get { return dt; }
		}

		public static float fixedDeltaTime
		{
			get { return fdt; }
			set { fdt = value; }
		}

		public static float unscaledTime
		{
			get { return (float)ut; }
		}

		public static float unscaledDeltaTime
		{
			get { return udt; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)rt; }
		}

		public static float timeScale
		{
			get { return scale; }
			set { scale = value < 0f ? 0f : value; }
		}

		public static int frameCount
		{
			get { return frames; }
		}
	}
}
