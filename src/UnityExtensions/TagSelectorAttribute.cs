/*
 * Field-only PropertyAttribute, at most one per field, whose AllowUntagged flag travels with it as
 * data.
 */
using UnityEngine;
using System;

namespace UnityExtensions
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class TagSelectorAttribute : PropertyAttribute
	{
	    public bool AllowUntagged;
	}
}
