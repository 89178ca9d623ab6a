/*
 * Lets a type build its own inspector editor for a given component.
 */
using UnityEngine;

namespace RuntimeEditor.Interface
{
	public interface ed_ICustomEditor
	{
		ed_ComponentEditor InstantiateInspector(Component component);
	}
}
