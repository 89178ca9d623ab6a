// Stand-in for the runtime level editor's base: the selection, and who hears of its changes.
using System.Collections.Generic;
using UnityEngine;

namespace RuntimeEditor
{
	public static class ed_Selection
	{
		static readonly List<GameObject> selection = new List<GameObject>();
		static readonly List<Callback<IEnumerable<GameObject>>> listeners = new List<Callback<IEnumerable<GameObject>>>();

		// The live list, first object active.
		public static List<GameObject> gameObjects
		{
			get { return selection; }
		}

		public static GameObject activeGameObject
		{
			get { return selection.Count > 0 && selection[0] != null ? selection[0] : null; }
		}

		public static void AddOnSelectionChangeListener(Callback<IEnumerable<GameObject>> listener)
		{
			listeners.Add(listener);
		}

		public static void SetSelection(GameObject go)
		{
			selection.Clear();
			if (go != null)
				selection.Add(go);
			Changed(go != null ? new List<GameObject> { go } : null);
		}

		public static void SetSelection(IEnumerable<GameObject> gos)
		{
			var added = new List<GameObject>();
			foreach (GameObject go in gos)
			{
				if (go != null && !added.Contains(go))
					added.Add(go);
			}
			selection.Clear();
			selection.AddRange(added);
			Changed(added);
		}

		public static void Clear()
		{
			selection.Clear();
			Changed(null);
		}

		// The current editor first, then the listeners; those of destroyed objects are dropped.
		static void Changed(IEnumerable<GameObject> added)
		{
			ed_SceneEditor editor = ed_InputManager.GetCurrentEditor();
			if (editor != null)
				editor.OnSelectionChange(added);

			ed_Scene.Fire(listeners, l => l(added));
		}
	}
}
