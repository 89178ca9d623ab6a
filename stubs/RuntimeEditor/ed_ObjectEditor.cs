// Stand-in for the runtime level editor's base: the object editor (click and rectangle selection, moving, deleting).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_ObjectEditor : ed_SceneEditor
	{
		const float DragPixels = 4f;

		enum Drag { None, Pending, Move, Rect }

		Drag drag;
		Vector2 downScreen;
		Vector3 downWorld;
		List<GameObject> moved;
		List<Vector3> movedFrom;

		public override void OnEditorEnable()
		{
			drag = Drag.None;
		}

		public override void OnEditorDisabled()
		{
			drag = Drag.None;
		}

		// The level's own objects, those directly under the scene root.
		protected virtual bool CanSelectGameObject(GameObject go)
		{
			return go.transform.parent == ed_Scene.instance.transform;
		}

		protected virtual bool CanDragSelectGameObject(GameObject go)
		{
			return go.transform.parent == ed_Scene.instance.transform;
		}

		public override void OnDeleteSelection(IEnumerable<GameObject> deleted)
		{
			Undo.RegisterStates(new IUndo[] { new UndoSelection(), new UndoActive(deleted) }, "Delete Selection");
			ed_Selection.Clear();
		}

		// A press on an object selects it (if the editor lets it) and may go on to move the selection;
		// a press on nothing may go on to a rectangle selection, or clear it on release.
		internal override void MouseDown(Vector2 screen)
		{
			downScreen = screen;
			downWorld = ed_InputManager.ScreenToWorld(screen);
			drag = Drag.Rect;
			GameObject hit = ed_InputManager.Pick(screen);
			if (hit == null)
				return;
			drag = Drag.None;
			if (!CanSelectGameObject(hit))
				return;
			if (!ed_Selection.gameObjects.Contains(hit))
				ed_Selection.SetSelection(hit);
			drag = Drag.Pending;
		}

		internal override void MouseDrag(Vector2 screen)
		{
			if (drag == Drag.Pending && (screen - downScreen).magnitude >= DragPixels)
			{
				moved = ed_Selection.gameObjects.Where(go => go != null).ToList();
				movedFrom = moved.Select(go => go.transform.position).ToList();
				Undo.RegisterStates(new IUndo[] { new UndoSelection(), new UndoTransform(moved) }, "Move Selection");
				drag = Drag.Move;
			}
			if (drag != Drag.Move || moved.Count == 0)
				return;
			Vector3 delta = ed_InputManager.ScreenToWorld(screen) - downWorld;
			for (int i = 0; i < moved.Count; i++)
			{
				if (moved[i] != null)
					moved[i].transform.position = movedFrom[i] + delta;
			}
			if (moved[0] != null)
				OnHandleMove(new ed_Transform(moved[0].transform));
		}

		internal override void MouseUp(Vector2 screen)
		{
			if (drag == Drag.Rect)
			{
				if ((screen - downScreen).magnitude < DragPixels)
					ed_Selection.Clear();
				else
					ed_Selection.SetSelection(InRect(downWorld, ed_InputManager.ScreenToWorld(screen)));
			}
			drag = Drag.None;
		}

		// Objects with a collider on a picked layer whose position lies in the world rectangle a-b.
		List<GameObject> InRect(Vector3 a, Vector3 b)
		{
			Rect r = Rect.MinMaxRect(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
			var found = new List<GameObject>();
			foreach (Collider2D c in ed_Scene.instance.GetComponentsInChildren<Collider2D>())
			{
				GameObject go = c.gameObject;
				if (!found.Contains(go) && go.activeInHierarchy && (ed_InputManager.instance.pickLayers & (1 << go.layer)) != 0 && r.Contains((Vector2)go.transform.position) && CanDragSelectGameObject(go))
					found.Add(go);
			}
			return found;
		}
	}
}
