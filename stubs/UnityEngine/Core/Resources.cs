// Stand-in for the Unity engine: Resources (assets the host registers by path) and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public static void Register(string path, Object asset)
		{
			assets[path] = asset;
		}

		internal static void Clear()
		{
			assets.Clear();
		}

		/// <summary>
		/// Only assets given to Register are found, by exact path, unlike Unity, which loads from
		/// the project's Resources folders.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object a;
			if (path == null || !assets.TryGetValue(path, out a) || a == null)
			{
				return null;
			}
			if (systemTypeInstance.IsInstanceOfType(a))
			{
				return a;
			}
			var go = a as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				return go.GetComponent(systemTypeInstance);
			}
			return null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.ScriptableCreated(so);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
