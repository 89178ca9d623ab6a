// Stand-in for the TypeReferences library: limits a ClassTypeReference field to subclasses of a type
// (an inspector hint only).
using System;
using UnityEngine;

namespace TypeReferences
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ClassExtendsAttribute : PropertyAttribute
	{
		public ClassExtendsAttribute(Type baseType)
		{
		}

		public ClassGrouping Grouping { get; set; }
	}
}
