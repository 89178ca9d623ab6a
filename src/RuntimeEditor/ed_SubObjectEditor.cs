using System.Collections.Generic;
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_SubObjectEditor : ed_ObjectEditor
	{
		public GameObject activeGameObject { get; private set; }
		public ed_SubObject subObjectComponent { get; private set; }

		public override void OnEditorEnable()
		{
			base.OnEditorEnable();

			// The selection at enable time becomes the edited object. It must carry an
			// ed_SubObject, because the next lines call it unchecked.
			activeGameObject = ed_Selection.activeGameObject;
			subObjectComponent = activeGameObject.GetComponent<ed_SubObject>();
			subObjectComponent.OnEnableSubObject();
		}

		public override void OnEditorDisabled()
		{
			base.OnEditorDisabled();

			subObjectComponent.OnDisableSubObject();
			subObjectComponent = null;
			activeGameObject = null;
		}

		public override void OnHandleMove(ed_Transform transform)
		{
			base.OnHandleMove(transform);

			// The component is updated only when a child of the edited object moved, not the
			// edited object itself.
			if(ed_Selection.activeGameObject != activeGameObject)
				subObjectComponent.OnUpdateSubObject();
		}

		public override void OnSelectionChange(IEnumerable<GameObject> added)
		{
			base.OnSelectionChange(added);

			if(ed_Selection.activeGameObject != activeGameObject)
				subObjectComponent.OnUpdateSubObject();
		}

		public override void OnDeleteSelection(IEnumerable<GameObject> deleted)
		{
			// The base handler is not called. The component handles the deletion, and the
			// selection is then emptied.
			subObjectComponent.OnDeleteSubObject(deleted);
			ed_Selection.Clear();
		}

/// <summary>
/// Called when the Select raycast hits a gameObject, if this method returns false then the editor will abort.  Useful for
/// filtering out only certain objects that are valid.
/// </summary>
/// <param name="go">The GameObject that the Select raycast hit.</param>
/// <returns>True if the hit gameObject can be selected, false if the selection should be ignored</returns>
		protected override bool CanSelectGameObject(GameObject go)
		{
			// Clicking outside the edited object's hierarchy leaves part editing and clears the
			// selection. The hit still returns true.
			if(activeGameObject != null && go != activeGameObject)
			{
				if(go.transform.IsChildOf(activeGameObject.transform))
				{
					subObjectComponent.OnSelectSubObject(go);
				}
				else
				{
					ed_InputManager.SetEditor( ed_EditorManager.GetEditor<ed_ObjectEditor>() );
					ed_Selection.Clear();
				}
			}

			return true;
		}

/// <summary>
/// Called before adding the hit gameObject to selection in a drag selection.  Useful for filtering out only selectable
/// gameObjects that lie within the bounds of the drag select.
/// </summary>
/// <param name="go">The GameObject that the drag select hit.</param>
/// <returns>True if the hit gameObject can be selected, false if the selection should be ignored</returns>
		protected override bool CanDragSelectGameObject(GameObject go)
		{
			// Only the edited object and its direct children pass. Deeper descendants are skipped.
			// activeGameObject must be set while this editor is active.
			return go == activeGameObject || go.transform.parent == activeGameObject.transform;
		}
	}
}
