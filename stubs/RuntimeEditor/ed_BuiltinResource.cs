// Stand-in for the runtime level editor's base: its built-in materials, loaded from Resources by path.
using System.Collections.Generic;
using UnityEngine;

namespace RuntimeEditor
{
	public static class ed_BuiltinResource
	{
		static readonly Dictionary<string, Material> made = new Dictionary<string, Material>();

		// A path with no asset gets a plain material of that name, made once.
		public static Material GetMaterial(string path)
		{
			Material m = Resources.Load<Material>(path);
			if (m != null)
				return m;
			if (!made.TryGetValue(path, out m) || m == null)
				made[path] = m = new Material(Shader.Find("Unlit/Color")) { name = path };
			return m;
		}
	}
}
