// Stand-in for the Unity engine: Object (identity, null-on-destroy equality, Destroy, Instantiate, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal string m_Name = "";
		[NonSerialized] internal int m_Id;
		[NonSerialized] internal bool destroyed;

		public Object()
		{
			m_Id = ++Engine.nextId;
		}

		public string name
		{
			get
			{
				var c = this as Component;
				if (c != null)
				{
					return c.go != null ? c.go.m_Name : "";
				}
				return m_Name;
			}
			set
			{
				var c = this as Component;
				if (c != null)
				{
					if (c.go != null)
					{
						c.go.m_Name = value;
					}
				}
				else
				{
					m_Name = value;
				}
			}
		}

		public int GetInstanceID()
		{
			return m_Id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode()
		{
			return m_Id;
		}

		public override bool Equals(object other)
		{
			var o = other as Object;
			if (o == null && other != null && !(other is Object))
			{
				return false;
			}
			return Compare(this, o);
		}

		internal static bool Alive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		static bool Compare(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
			if (an && bn)
			{
				return true;
			}
			if (bn)
			{
				return a.destroyed;
			}
			if (an)
			{
				return b.destroyed;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator ==(Object x, Object y)
		{
			return Compare(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !Compare(x, y);
		}

		public static implicit operator bool(Object exists)
		{
			return Alive(exists);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			Engine.QueueDestroy(obj, t);
		}

		public static void DestroyObject(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void DestroyImmediate(Object obj)
		{
			Engine.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).go;
			}
			if (Alive(go))
			{
				go.persistent = true;
			}
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			return (T)Cloner.Instantiate(original, true, position, rotation);
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var o in Engine.FindAll(type))
			{
				return o;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return new List<Object>(Engine.FindAll(type)).ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var list = new List<T>();
			foreach (var o in Engine.FindAll(typeof(T)))
			{
				list.Add((T)o);
			}
			return list.ToArray();
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message)
		{
		}
	}
}
