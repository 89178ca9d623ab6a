// Stand-in for the runtime level editor's base: the current scene editor, and the mouse and keys routed to it.
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_InputManager : ed_MonoBehaviourSingleton<ed_InputManager>
	{
		static ed_SceneEditor current;

		// The layers the pointer picks and the rectangle selects on.
		public LayerMask pickLayers = -1;

		public static ed_SceneEditor GetCurrentEditor()
		{
			return current != null ? current : null;
		}

		// The old editor is disabled before the new one is enabled. Part editing (ed_SubObjectEditor)
		// keeps its own undo history, dropped when it ends.
		public static void SetEditor(ed_SceneEditor editor)
		{
			ed_SceneEditor old = GetCurrentEditor();
			if (old == editor)
				return;
			current = null;
			if (old != null)
			{
				old.OnEditorDisabled();
				if (old is ed_SubObjectEditor)
					Undo.PopScope();
			}
			current = editor;
			if (editor != null)
			{
				if (editor is ed_SubObjectEditor)
					Undo.PushScope();
				editor.OnEditorEnable();
			}
		}

		protected override void Awake()
		{
			base.Awake();
			current = null;
		}

		// The first scene editor of the manager starts current.
		void Start()
		{
			if (GetCurrentEditor() == null)
			{
				ed_EditorManager manager = FindObjectOfType<ed_EditorManager>();
				if (manager != null && manager.sceneEditors != null && manager.sceneEditors.Length > 0)
					SetEditor(manager.sceneEditors[0]);
			}
		}

		// Ctrl+Z undoes, Ctrl+Y or Ctrl+Shift+Z redoes; the left button goes to the current editor.
		void Update()
		{
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
				if (Input.GetKeyDown(KeyCode.Z) && !shift)
					Undo.PerformUndo();
				else if (Input.GetKeyDown(KeyCode.Y) || Input.GetKeyDown(KeyCode.Z))
					Undo.PerformRedo();
			}

			Vector2 mouse = Input.mousePosition;
			if (Input.GetMouseButtonDown(0) && GetCurrentEditor() != null)
				current.MouseDown(mouse);
			else if (Input.GetMouseButton(0) && GetCurrentEditor() != null)
				current.MouseDrag(mouse);
			if (Input.GetMouseButtonUp(0) && GetCurrentEditor() != null)
				current.MouseUp(mouse);
		}

		// The point of the z = 0 plane under a screen point, through the main camera.
		public static Vector3 ScreenToWorld(Vector2 screen)
		{
			Camera cam = Camera.main;
			if (cam == null)
				return screen;
			Vector3 a = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, cam.nearClipPlane));
			Vector3 b = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, cam.nearClipPlane + 1f));
			Vector3 dir = b - a;
			if (Mathf.Abs(dir.z) < 1e-6f)
				return new Vector3(a.x, a.y, 0f);
			Vector3 p = a - dir * (a.z / dir.z);
			p.z = 0f;
			return p;
		}

		// The level object whose collider under the screen point is smallest (handles before their planet).
		public static GameObject Pick(Vector2 screen)
		{
			Transform root = ed_Scene.instance.transform;
			GameObject best = null;
			float bestArea = float.MaxValue;
			foreach (Collider2D c in Physics2D.OverlapPointAll(ScreenToWorld(screen), instance.pickLayers))
			{
				GameObject go = c.gameObject;
				if (go == root.gameObject || !go.activeInHierarchy || !go.transform.IsChildOf(root))
					continue;
				Vector3 size = c.bounds.size;
				float area = size.x * size.y;
				if (area < bestArea)
				{
					best = go;
					bestArea = area;
				}
			}
			return best;
		}
	}
}
