// Stand-in for the Unity engine: Material and Shader (the property values read back are held; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		/// <summary>
		/// The shader is ignored and no material.shader is kept, unlike Unity. SetFloat and
		/// SetTextureOffset below also store nothing.
		/// </summary>
		public Material(Shader shader)
		{
		}

		public Material(Material source)
		{
			name = source.name;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		static T Get<T>(Dictionary<string, T> d, string name, T fallback)
		{
			T v;
			return d.TryGetValue(name, out v) ? v : fallback;
		}

		public void SetFloat(string name, float value) { }
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { return Get(m_Colors, name, name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f)); }
		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
		public Vector4 GetVector(string name) { return Get(m_Vectors, name, Vector4.zero); }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { return Get(m_Textures, name, null); }
		public void SetTextureOffset(string name, Vector2 value) { }
	}

	public sealed class Shader : Object
	{
		static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static Dictionary<string, Color> s_Colors = new Dictionary<string, Color>();

		/// <summary>
		/// Any name gives a shader here, created on first request, whereas Unity returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}

		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalColor(string name, Color value) { s_Colors[name] = value; }
		public static Color GetGlobalColor(string name) { Color v; return s_Colors.TryGetValue(name, out v) ? v : new Color(0f, 0f, 0f, 0f); }
	}
}
