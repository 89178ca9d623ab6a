using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

namespace Host
{
	// Small helpers for the scene builders: what Unity's editor and asset files would hold, set in code.
	public static class Build
	{
		public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, string tag = null, int layer = 0)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = new Vector3(x, y, 0f);
			if (tag != null) go.tag = tag;
			go.layer = layer;
			return go;
		}

		public static T Add<T>(GameObject go, Action<T> init = null) where T : Component
		{
			T c = go.AddComponent<T>();
			if (init != null) init(c);
			return c;
		}

		// A prefab: an asset that Instantiate copies, not a live scene object.
		public static GameObject Prefab(string name, string tag = null, int layer = 0)
		{
			GameObject go = Obj(name, null, 0f, 0f, tag, layer);
			Engine.MakePrefab(go);
			return go;
		}

		// Sets a serialized field that the script keeps private, as Unity's scene file would.
		public static void Set(object target, string field, object value)
		{
			FieldInfo f = null;
			for (Type t = target.GetType(); f == null && t != null; t = t.BaseType)
				f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			f.SetValue(target, value);
		}

		public static ObjectUniqueID Id(GameObject go, string guid, ObjectUniqueID.SerializableFlags flags = ObjectUniqueID.SerializableFlags.Transform | ObjectUniqueID.SerializableFlags.ActiveSelf)
		{
			var id = go.AddComponent<ObjectUniqueID>();
			Set(id, "guidAsString", guid);
			id.serializableFlags = flags;
			return id;
		}

		public static string Guid(int scene, int n)
		{
			return string.Format("00000000-0000-0000-{0:x4}-{1:x12}", scene, n);
		}

		// Blank placeholder art.
		public static Sprite Sprite()
		{
			return UnityEngine.Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		}

		public static Material Material(string name)
		{
			return new Material(Shader.Find("Standard")) { name = name, mainTexture = new Texture2D(256, 64) };
		}

		public static AnimationCurve Curve(float from, float to)
		{
			return AnimationCurve.Linear(0f, from, 1f, to);
		}

		public static Vector2[] Circle(float radius, int count, float cx = 0f, float cy = 0f)
		{
			var points = new Vector2[count];
			for (int i = 0; i < count; i++)
			{
				float a = 2f * Mathf.PI * i / count;
				points[i] = new Vector2(cx + radius * Mathf.Cos(a), cy + radius * Mathf.Sin(a));
			}
			return points;
		}

		// Runs once the scene's objects are awake: what Unity bakes in the editor and stores in the scene.
		public static void AfterAwake(GameObject go, Action action)
		{
			go.AddComponent<Bake>().action = action;
		}
	}

	public class Bake : MonoBehaviour
	{
		public Action action;

		void Awake()
		{
			action();
			Destroy(this);
		}
	}
}
