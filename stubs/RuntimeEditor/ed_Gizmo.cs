// Stand-in for the runtime level editor's base: gizmos, the editor's icons on objects of a given component type.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RuntimeEditor
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class ed_GizmoAttribute : Attribute
	{
		public Type type;

		public ed_GizmoAttribute(Type type)
		{
			this.type = type;
		}

		public virtual bool CanEditType(Type rhs)
		{
			return type.IsAssignableFrom(rhs);
		}
	}

	[ed_EditorComponent]
	public class ed_Gizmo : MonoBehaviour
	{
		public Material icon;
		public Vector3 scale = Vector3.one;

		// Called by ed_ComponentDiff.AddDiff when a component of this object was changed.
		public virtual void OnComponentModified()
		{
		}

		static List<KeyValuePair<ed_GizmoAttribute, Type>> gizmoTypes;

		// Gives go and its children the gizmo of each component type that has one.
		public static void AddGizmos(GameObject go)
		{
			if (gizmoTypes == null)
				gizmoTypes = typeof(ed_Gizmo).Assembly.GetTypes()
					.Where(t => typeof(ed_Gizmo).IsAssignableFrom(t) && !t.IsAbstract)
					.Select(t => new KeyValuePair<ed_GizmoAttribute, Type>((ed_GizmoAttribute)t.GetCustomAttributes(typeof(ed_GizmoAttribute), false).FirstOrDefault(), t))
					.Where(p => p.Key != null).ToList();

			foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			{
				foreach (Component c in t.GetComponents<Component>())
				{
					if (c == null)
						continue;
					foreach (var g in gizmoTypes)
					{
						if (g.Key.CanEditType(c.GetType()) && t.GetComponent(g.Value) == null)
							t.gameObject.AddComponent(g.Value);
					}
				}
			}
		}
	}
}
