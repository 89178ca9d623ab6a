/*
 * Toolbar button that deactivates every selected object and passes the selection to the current
 * editor. It is interactable only while an object is selected.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_DeleteButton : ed_ToolbarButton
	{
		protected override void Start()
		{
			base.Start();

			ed_Selection.AddOnSelectionChangeListener(OnSelectionChanged);

			// Run once with null so interactable matches the selection before any change event
			// arrives.
			OnSelectionChanged(null);
		}

		public override string tooltip
		{
			get { return "Delete Selection"; }
		}

		public void DoDelete()
		{
			foreach(GameObject go in ed_Selection.gameObjects)
				go.SetActive(false);

			ed_SceneEditor editor = ed_InputManager.GetCurrentEditor();

			editor.OnDeleteSelection(ed_Selection.gameObjects);
		}

		private void OnSelectionChanged(IEnumerable<GameObject> added)
		{
			interactable = ed_Selection.activeGameObject != null;
		}
	}
}
