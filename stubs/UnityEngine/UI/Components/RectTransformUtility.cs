// Stand-in for the Unity engine: RectTransformUtility (WorldToScreenPoint).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		// A null camera is a screen space overlay canvas: world coordinates are screen pixels.
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}
	}
}
