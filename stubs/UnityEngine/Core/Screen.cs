// Stand-in for the Unity engine: Screen (resolution set by the host through SetResolution).
namespace UnityEngine
{
	public static class Screen
	{
		static int w = 1280, h = 720;

		public static int width
		{
			get { return w; }
		}

		public static int height
		{
			get { return h; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			w = width;
			h = height;
		}
	}
}
