using System;
using System.Reflection;
using UnityEngine;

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

		// A UI object: laid out by its RectTransform.
		public static GameObject UIObj(string name, Transform parent)
		{
			GameObject go = Obj(name, parent);
			go.AddComponent<RectTransform>();
			return go;
		}

		// An object standing at `at` with its up turned to `degrees` (on a planet round the origin: away from its centre).
		public static GameObject Stand(string name, Transform parent, Vector2 at, float degrees, string tag = null, int layer = 0)
		{
			GameObject go = Obj(name, parent, at.x, at.y, tag, layer);
			go.transform.localRotation = Quaternion.Euler(0f, 0f, degrees - 90f);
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
			Field(target, field).SetValue(target, value);
		}

		// Reads a field that the script keeps private, for the status line.
		public static object Get(object target, string field)
		{
			return Field(target, field).GetValue(target);
		}

		static FieldInfo Field(object target, string field)
		{
			FieldInfo f = null;
			for (Type t = target.GetType(); f == null && t != null; t = t.BaseType)
				f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return f;
		}

		// A trigger circle with a Trigger whose player and lander events are ready for listeners.
		public static Trigger Zone(string name, Transform parent, Vector2 at, float radius)
		{
			GameObject go = Obj(name, parent, at.x, at.y);
			Add<CircleCollider2D>(go, c => { c.radius = radius; c.isTrigger = true; });
			return Add<Trigger>(go, t =>
			{
				t.playerEnter = new PlayerEvent(); t.playerStay = new PlayerEvent(); t.playerExit = new PlayerEvent();
				t.landerEnter = new LunarLanderEvent(); t.landerStay = new LunarLanderEvent(); t.landerExit = new LunarLanderEvent();
			});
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
