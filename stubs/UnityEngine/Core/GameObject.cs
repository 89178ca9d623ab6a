// Stand-in for the Unity engine: GameObject (components in add order, activation, tags, queries).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> comps = new List<Component>();
		[NonSerialized] internal Transform m_Transform;
		[NonSerialized] internal bool m_Active = true;
		[NonSerialized] internal string m_Tag = "Untagged";
		[NonSerialized] internal int m_Layer;
		[NonSerialized] internal bool persistent;
		[NonSerialized] internal bool isAsset;
		[NonSerialized] internal bool pending;
		[NonSerialized] internal bool destroying;

		public GameObject(string name) : this(name, true)
		{
		}

		internal GameObject(string name, bool withTransform)
		{
			m_Name = name;
			Engine.RegisterGameObject(this);
			if (withTransform)
			{
				Attach(new Transform());
			}
		}

		internal void Attach(Component c)
		{
			c.go = this;
			comps.Add(c);
			if (c is Transform && m_Transform == null)
			{
				m_Transform = (Transform)c;
			}
			Engine.RegisterComponent(c);
		}

		internal void Check()
		{
			if (destroyed)
			{
				throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
			}
		}

		internal bool ChainActive
		{
			get
			{
				for (var t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.go.m_Active)
					{
						return false;
					}
				}
				return true;
			}
		}

		internal bool IsAsset
		{
			get
			{
				for (var t = m_Transform; t != null; t = t.m_Parent)
				{
					if (t.go.isAsset)
					{
						return true;
					}
				}
				return isAsset;
			}
		}

		internal bool LiveActive
		{
			get
			{
				if (destroyed || destroying)
				{
					return false;
				}
				for (var t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.go.m_Active || t.go.isAsset)
					{
						return false;
					}
				}
				return !isAsset;
			}
		}

		public Transform transform
		{
			get { Check(); return m_Transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws when the tag being set
		/// is not defined.
		/// </summary>
		public string tag
		{
			get { return m_Tag; }
			set { m_Tag = value; }
		}

		/// <summary>
		/// Any int is kept as the layer here, unlike Unity, which logs an error for a layer outside
		/// 0 to 31.
		/// </summary>
		public int layer
		{
			get { return m_Layer; }
			set { m_Layer = value; }
		}

		public bool activeSelf
		{
			get { return m_Active; }
		}

		public bool activeInHierarchy
		{
			get { return LiveActive; }
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		public void SetActive(bool value)
		{
			// On a destroyed object this returns silently, unlike Unity, which throws
			// MissingReferenceException.
			if (m_Active == value || destroyed)
			{
				return;
			}
			bool was = LiveActive;
			m_Active = value;
			bool now = LiveActive;
			if (pending)
			{
				return;
			}
			if (!was && now)
			{
				Engine.ActivateTree(this);
			}
			else if (was && !now)
			{
				Engine.DeactivateTree(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			Check();
			if (componentType == typeof(Transform))
			{
				return m_Transform;
			}
			if (componentType == typeof(RectTransform))
			{
				return m_Transform as RectTransform ?? m_Transform.ReplaceWithRect();
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(rc.m_Type0) == null)
				{
					AddComponent(rc.m_Type0);
				}
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			Engine.Created(c);
			if (!pending && LiveActive)
			{
				Engine.ActivateComponent(c);
			}
			return c;
		}

		public T GetComponent<T>()
		{
			Check();
			foreach (var c in comps)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			Check();
			foreach (var c in comps)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			Check();
			var list = new List<T>();
			foreach (var c in comps)
			{
				if (c is T)
				{
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}

		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> into, bool first)
		{
			if (!includeInactive && !go.ChainActive)
			{
				return;
			}
			foreach (var c in go.comps)
			{
				if (type.IsInstanceOfType(c))
				{
					into.Add(c);
					if (first)
					{
						return;
					}
				}
			}
			foreach (var child in go.m_Transform.m_Children)
			{
				Collect(child.go, type, includeInactive, into, first);
				if (first && into.Count > 0)
				{
					return;
				}
			}
		}

		internal List<Component> InChildren(Type type, bool includeInactive, bool first)
		{
			Check();
			var list = new List<Component>();
			Collect(this, type, includeInactive, list, first);
			return list;
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			var list = InChildren(typeof(T), includeInactive, true);
			return list.Count > 0 ? (T)(object)list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = InChildren(typeof(T), includeInactive, false);
			var result = new T[list.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (T)(object)list[i];
			}
			return result;
		}

		public Component GetComponentInParent(Type type)
		{
			Check();
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				if (t.go.ChainActive)
				{
					foreach (var c in t.go.comps)
					{
						if (type.IsInstanceOfType(c))
						{
							return c;
						}
					}
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			var path = rooted ? name.Substring(1) : name;
			int slash = path.IndexOf('/');
			var head = slash < 0 ? path : path.Substring(0, slash);
			foreach (var go in Engine.LiveGameObjects())
			{
				if (go.m_Name != head || (rooted && go.m_Transform.m_Parent != null))
				{
					continue;
				}
				if (slash < 0)
				{
					return go;
				}
				var t = go.m_Transform.Find(path.Substring(slash + 1));
				if (t != null && t.go.LiveActive)
				{
					return t.go;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var go in Engine.LiveGameObjects())
			{
				if (go.m_Tag == tag)
				{
					return go;
				}
			}
			return null;
		}
	}
}
