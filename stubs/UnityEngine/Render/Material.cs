// Stand-in for the Unity engine: Material and Shader (property values are held; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		public Shader shader { get; set; }
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
			m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
			m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		static T Get<T>(Dictionary<string, T> d, string name, T fallback)
		{
			T v;
			return d.TryGetValue(name, out v) ? v : fallback;
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { return Get(m_Floats, name, 0f); }
		public void SetInt(string name, int value) { m_Floats[name] = value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { return Get(m_Colors, name, name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f)); }
		public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
		public Vector4 GetVector(string name) { return Get(m_Vectors, name, Vector4.zero); }
		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { return Get(m_Textures, name, null); }
		public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(m_Offsets, name, Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; }
		public Vector2 GetTextureScale(string name) { return Get(m_Scales, name, Vector2.one); }

		public bool HasProperty(string name)
		{
			return name == "_Color" || name == "_MainTex" || m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name)
				|| m_Vectors.ContainsKey(name) || m_Textures.ContainsKey(name) || m_Offsets.ContainsKey(name) || m_Scales.ContainsKey(name);
		}
	}

	public sealed class Shader : Object
	{
		static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static Dictionary<string, float> s_Floats = new Dictionary<string, float>();
		static Dictionary<string, Color> s_Colors = new Dictionary<string, Color>();
		static Dictionary<string, Vector4> s_Vectors = new Dictionary<string, Vector4>();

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

		public static int PropertyToID(string name) { return Animator.StringToHash(name); }
		public static void SetGlobalFloat(string name, float value) { s_Floats[name] = value; }
		public static float GetGlobalFloat(string name) { float v; return s_Floats.TryGetValue(name, out v) ? v : 0f; }
		public static void SetGlobalColor(string name, Color value) { s_Colors[name] = value; }
		public static Color GetGlobalColor(string name) { Color v; return s_Colors.TryGetValue(name, out v) ? v : new Color(0f, 0f, 0f, 0f); }
		public static void SetGlobalVector(string name, Vector4 value) { s_Vectors[name] = value; }
		public static Vector4 GetGlobalVector(string name) { Vector4 v; return s_Vectors.TryGetValue(name, out v) ? v : Vector4.zero; }
	}
}
