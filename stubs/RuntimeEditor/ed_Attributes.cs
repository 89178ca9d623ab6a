// Stand-in for the runtime level editor's base: the marker attributes (editor-only components, not saved).
using System;

namespace RuntimeEditor
{
	// Editor-only: ed_Scene.Instantiate strips it from copies.
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class ed_EditorComponentAttribute : Attribute
	{
	}

	// Left out of the saved level.
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
	public class ed_JsonIgnoreAttribute : Attribute
	{
	}
}
