// Stand-in for the Unity engine: Instantiate's deep copy (hierarchy, components, serialized fields, reference remapping).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly engine = typeof(Object).Assembly;
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();
		static readonly Dictionary<Type, bool> serializable = new Dictionary<Type, bool>();
		static readonly Dictionary<Type, bool> plain = new Dictionary<Type, bool>();

		internal static Object Instantiate(Object original, bool setPose, Vector3 position, Quaternion rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			var srcRoot = original as GameObject ?? (original is Component ? ((Component)original).go : null);
			var map = new Dictionary<Object, Object>();
			if (srcRoot == null)
			{
				var copy = (Object)New(original.GetType());
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.m_Name = original.m_Name + "(Clone)";
				if (copy is ScriptableObject)
				{
					Engine.ScriptableCreated((ScriptableObject)copy);
				}
				return copy;
			}
			var list = new List<GameObject>();
			Engine.CollectTree(srcRoot, list);
			Engine.suspend++;
			try
			{
				foreach (var src in list)
				{
					var dst = new GameObject(src.m_Name, false);
					dst.m_Tag = src.m_Tag;
					dst.m_Layer = src.m_Layer;
					dst.m_Active = src.m_Active;
					map[src] = dst;
					foreach (var c in src.comps)
					{
						var cc = (Component)New(c.GetType());
						dst.Attach(cc);
						map[c] = cc;
					}
					if (src != srcRoot)
					{
						var parent = (Transform)map[src.m_Transform.m_Parent];
						dst.m_Transform.m_Parent = parent;
						parent.m_Children.Add(dst.m_Transform);
					}
				}
				foreach (var src in list)
				{
					foreach (var c in src.comps)
					{
						CopyFields(c, map[c], map);
					}
				}
				var root = (GameObject)map[srcRoot];
				root.m_Name = srcRoot.m_Name + "(Clone)";
				if (setPose)
				{
					root.m_Transform.m_LocalPosition = position;
					root.m_Transform.m_LocalRotation = rotation;
				}
				else if (srcRoot.m_Transform.m_Parent != null)
				{
					root.m_Transform.m_LocalPosition = srcRoot.m_Transform.position;
					root.m_Transform.m_LocalRotation = srcRoot.m_Transform.rotation;
				}
				foreach (var src in list)
				{
					foreach (var c in src.comps)
					{
						Engine.Created((Component)map[c]);
					}
				}
			}
			finally
			{
				Engine.suspend--;
			}
			Engine.FlushPending();
			return map[original];
		}

		static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			var o = RuntimeHelpers.GetUninitializedObject(t);
			var uo = o as Object;
			if (uo != null)
			{
				uo.m_Name = "";
				uo.m_Id = ++Engine.nextId;
			}
			return o;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			var before = src as ISerializationCallbackReceiver;
			if (before != null)
			{
				try
				{
					before.OnBeforeSerialize();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			foreach (var f in Fields(src.GetType()))
			{
				object v;
				if (TryCopy(f.GetValue(src), map, depth, out v))
				{
					f.SetValue(dst, v);
				}
			}
			var after = dst as ISerializationCallbackReceiver;
			if (after != null)
			{
				try
				{
					after.OnAfterDeserialize();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		static List<FieldInfo> Fields(Type type)
		{
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list))
			{
				return list;
			}
			list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						continue;
					}
					if (t.Assembly == engine || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && IsSerializable(f.FieldType))
					{
						list.Add(f);
					}
				}
			}
			fieldCache[type] = list;
			return list;
		}

		static bool IsSerializable(Type t)
		{
			bool r;
			if (serializable.TryGetValue(t, out r))
			{
				return r;
			}
			serializable[t] = false;
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				r = true;
			}
			else if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
			{
				r = false;
			}
			else if (t.IsArray)
			{
				r = t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
			}
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var e = t.GetGenericArguments()[0];
				r = !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(e);
			}
			else if (t.Assembly == engine)
			{
				r = !t.IsAbstract;
			}
			else
			{
				var an = t.Assembly.GetName().Name;
				r = !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !an.StartsWith("System") && an != "mscorlib" && an != "netstandard";
			}
			serializable[t] = r;
			return r;
		}

		static bool IsPlain(Type t)
		{
			bool r;
			if (plain.TryGetValue(t, out r))
			{
				return r;
			}
			r = true;
			if (!t.IsPrimitive && !t.IsEnum)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!f.FieldType.IsValueType || f.FieldType == t || !IsPlain(f.FieldType))
					{
						r = false;
						break;
					}
				}
			}
			plain[t] = r;
			return r;
		}

		static bool TryCopy(object v, Dictionary<Object, Object> map, int depth, out object result)
		{
			result = v;
			// Null is kept as null for every field type. Unity's serializer instead turns a null
			// field of a custom serializable class into a fresh instance in the copy.
			if (v == null || v is string)
			{
				return true;
			}
			var uo = v as Object;
			if (uo != null)
			{
				Object m;
				if (map.TryGetValue(uo, out m))
				{
					result = m;
				}
				return true;
			}
			var t = v.GetType();
			// A struct whose fields are all plain value types is copied whole, so its private,
			// [NonSerialized] and readonly fields carry over too. Unity copies only a struct's
			// serialized fields and leaves the rest at their defaults.
			if (t.IsValueType && IsPlain(t))
			{
				return true;
			}
			if (v is Delegate || depth > 10)
			{
				return false;
			}
			if (t.IsArray)
			{
				var a = (Array)v;
				if (a.Rank != 1)
				{
					return false;
				}
				var copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (TryCopy(a.GetValue(i), map, depth + 1, out e))
					{
						copy.SetValue(e, i);
					}
				}
				result = copy;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (var item in (IList)v)
				{
					object e;
					list.Add(TryCopy(item, map, depth + 1, out e) ? e : null);
				}
				result = list;
				return true;
			}
			if (!IsSerializable(t))
			{
				return false;
			}
			var obj = New(t);
			CopyFields(v, obj, map, depth + 1);
			result = obj;
			return true;
		}
	}
}
