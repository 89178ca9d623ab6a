/*
 * Toolbar button that toggles between the object editor and the sub-object editor. It is enabled
 * only when the selected object carries an ed_SubObject component, with extra rules while
 * sub-object editing is active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_SubObjectButton : ed_ToolbarButton
	{
		protected override void Start()
		{
			base.Start();

			ed_Selection.AddOnSelectionChangeListener(OnSelectionChanged);

			OnSelectionChanged(null);
		}

		public override string tooltip
		{
			get { return "Edit Selection"; }
		}

		public void DoSubObject()
		{
			// When leaving sub-object mode, the edited object is read before switching editors,
			// then reselected so the object editor starts with it selected.
			if(ed_InputManager.GetCurrentEditor() is ed_SubObjectEditor)
			{
				ed_SubObjectEditor editor = ed_InputManager.GetCurrentEditor() as ed_SubObjectEditor;
				GameObject go = editor.activeGameObject;
				ed_InputManager.SetEditor( ed_EditorManager.GetEditor<ed_ObjectEditor>() );
				ed_Selection.SetSelection(go);
			}
			else
				ed_InputManager.SetEditor( ed_EditorManager.GetEditor<ed_SubObjectEditor>() );
		}

		private void OnSelectionChanged(IEnumerable<GameObject> added)
		{
			if(ed_InputManager.GetCurrentEditor() is ed_SubObjectEditor)
			{
				ed_SubObjectEditor editor = ed_InputManager.GetCurrentEditor() as ed_SubObjectEditor;

				if( editor != null && editor.activeGameObject != null)
				{
					// While an object is under sub-object edit, the button is re-evaluated only if
					// the selection is some other object that is not a direct child of it.
					// Otherwise interactable keeps its previous value.
					if( ed_Selection.activeGameObject != null &&
						ed_Selection.activeGameObject != editor.activeGameObject &&
						ed_Selection.activeGameObject.transform.parent != editor.activeGameObject.transform)
					{
						interactable = ed_Selection.activeGameObject.GetComponent<ed_SubObject>() != null;
					}
				}
				else
					interactable = ed_Selection.activeGameObject != null && ed_Selection.activeGameObject.GetComponent<ed_SubObject>() != null;
			}
			else
				interactable = ed_Selection.activeGameObject != null && ed_Selection.activeGameObject.GetComponent<ed_SubObject>() != null;
		}
	}
}
