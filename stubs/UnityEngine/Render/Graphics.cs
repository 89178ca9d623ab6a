// Stand-in for the Unity engine: Graphics, Gizmos, GUI, GUIText, Light, LightType and RenderSettings (values held; nothing is drawn).
namespace UnityEngine
{
	public static class Graphics
	{
		/// <summary>
		/// These drawing calls have empty bodies and draw nothing, unlike Unity, which renders the
		/// mesh, line, sphere or texture.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer)
		{
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GUI
	{
		public static int depth { get; set; }

		public static void DrawTexture(Rect position, Texture image)
		{
		}
	}

	public sealed class GUIText : Behaviour
	{
		public string text { get; set; } = "";
	}

	public enum LightType { Directional = 1, Point = 2 }

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public static class RenderSettings
	{
		public static Color ambientLight { get; set; } = new Color(0.212f, 0.227f, 0.259f, 1f);
	}
}
