// Stand-in for the runtime level editor's base: a scene editor, the mode that gets the pointer while it is current.
using System.Collections.Generic;
using UnityEngine;

namespace RuntimeEditor
{
	public abstract class ed_SceneEditor : MonoBehaviour
	{
		public virtual void OnEditorEnable()
		{
		}

		public virtual void OnEditorDisabled()
		{
		}

		// After the selection was moved: the active object's new transform.
		public virtual void OnHandleMove(ed_Transform transform)
		{
		}

		// added is null when objects were only removed.
		public virtual void OnSelectionChange(IEnumerable<GameObject> added)
		{
		}

		// The objects are already inactive.
		public virtual void OnDeleteSelection(IEnumerable<GameObject> deleted)
		{
		}

		// The left mouse button, in screen pixels, from ed_InputManager.
		internal virtual void MouseDown(Vector2 screen)
		{
		}

		internal virtual void MouseDrag(Vector2 screen)
		{
		}

		internal virtual void MouseUp(Vector2 screen)
		{
		}
	}
}
