// Stand-in for the TypeReferences library: a serializable reference to a class, kept as its
// assembly-qualified name.
using System;
using UnityEngine;

namespace TypeReferences
{
	[Serializable]
	public class ClassTypeReference
	{
		[SerializeField]
		private string classRef;

		[NonSerialized]
		private Type type;

		public ClassTypeReference()
		{
		}

		public ClassTypeReference(Type type)
		{
			Type = type;
		}

		// Null when unset or when the stored name no longer resolves.
		public Type Type
		{
			get
			{
				if (type == null && !string.IsNullOrEmpty(classRef))
					type = Type.GetType(classRef);
				return type;
			}
			set
			{
				type = value;
				classRef = value != null ? value.AssemblyQualifiedName : null;
			}
		}
	}
}
