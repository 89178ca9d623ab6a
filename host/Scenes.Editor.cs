using System.Linq;
using System.Text;
using RuntimeEditor;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		// Build index 4: the runtime level editor on a planet. The level is the root's children (ed_Scene);
		// the editor (its scene editors, input, sub-objects, toolbar) sits on a root of its own.
		static void EditLevel()
		{
			GameObject root = Obj(names[4]);
			var scene = Add<SceneController>(root, c => { c.scene = names[4]; c.teleportPipes = new TeleportPipe[0]; c.savedObjects = new ObjectUniqueID[0]; });
			root.AddComponent<ed_Scene>();
			Spawns(scene);
			Planet("Planet", root.transform, 0f, 0f, Circle(20f, 16));

			GameObject editor = Obj("Editor");
			var objectEditor = Add<ed_ObjectEditor>(Obj("ObjectEditor", editor.transform));
			// Part editing's handles: a point to drag or delete, and an edge's middle that adds a point when clicked.
			var worldEditor = Add<ed_SubObjectWorldEditor>(Obj("SubObjectWorldEditor", editor.transform), e =>
			{
				e.polygonPointDummy = Handle("PolygonPoint", 0.6f, true);
				e.polygonAddPointDummy = Handle("PolygonAddPoint", 0.4f, false);
			});
			// The object editor first: GetEditor<ed_ObjectEditor> returns the first that is one.
			Add<ed_EditorManager>(editor, m => m.sceneEditors = new ed_SceneEditor[] { objectEditor, worldEditor });
			// Gravity zones cover the sky round a planet: not picked, so a press there selects nothing.
			Add<ed_InputManager>(editor, i => i.pickLayers = ~(1 << LocalGravityLayer));
			editor.AddComponent<ed_SubObjectManager>();

			GameObject toolbar = UIObj("Toolbar", editor.transform);
			toolbar.AddComponent<Canvas>();
			ToolbarButton<ed_NewSceneButton>("NewSceneButton", toolbar.transform, b => b.OpenNewScene);
			ToolbarButton<ed_OpenSceneButton>("OpenSceneButton", toolbar.transform, b => { b.scene = names[4]; return b.OpenScene; });
			ToolbarButton<ed_DeleteButton>("DeleteButton", toolbar.transform, b => b.DoDelete);
			ToolbarButton<ed_SubObjectButton>("SubObjectButton", toolbar.transform, b => b.DoSubObject);
		}

		static GameObject Handle(string name, float radius, bool select)
		{
			GameObject go = Prefab(name, null, 2);
			Add<CircleCollider2D>(go, c => { c.radius = radius; c.isTrigger = true; });
			Add<ed_SubObjectDummy>(go, d => { d.canSelect = select; d.canDragSelect = select; });
			return go;
		}

		// A UI Button whose click calls the toolbar component's action.
		static T ToolbarButton<T>(string name, Transform parent, System.Func<T, UnityEngine.Events.UnityAction> action) where T : ed_ToolbarButton
		{
			GameObject go = UIObj(name, parent);
			Image image = Add<Image>(go, i => i.sprite = Sprite());
			Button button = Add<Button>(go, b => b.targetGraphic = image);
			T t = go.AddComponent<T>();
			button.onClick.AddListener(action(t));
			return t;
		}

		// The editor's part of the status: current editor, selection, undo/redo depth, and each planet's outline
		// point count and collider paths (path count x points), with the members recorded for saving.
		public static string EditorStatus()
		{
			if (Object.FindObjectOfType<ed_EditorManager>() == null)
				return "";
			var s = new StringBuilder(" ed=");
			ed_SceneEditor current = ed_InputManager.GetCurrentEditor();
			s.Append(current != null ? current.GetType().Name.Substring(3) : "-");
			s.Append(" sel=[").Append(string.Join(",", ed_Selection.gameObjects.Where(g => g != null).Select(g => g.name + HostGame.V(g.transform.position)))).Append(']');
			s.Append(" undo=").Append(Undo.undoCount).Append('/').Append(Undo.redoCount);
			foreach (PolygonWorld w in Object.FindObjectsOfType<PolygonWorld>())
			{
				s.Append(' ').Append(w.name).Append('=').Append(w.polygonDatas.Sum(d => d.points.Count)).Append("pts");
				PolygonCollider2D c = w.GetComponent<PolygonCollider2D>();
				if (c != null)
					s.Append(" collider=").Append(c.pathCount).Append('x').Append(string.Join("+", Enumerable.Range(0, c.pathCount).Select(i => c.GetPath(i).Length)));
				ed_MetaDataComponent meta = w.GetComponent<ed_MetaDataComponent>();
				if (meta != null)
					s.Append(" modified=[").Append(string.Join(",", meta.metadata.componentDiff.modifiedValues.SelectMany(p => p.Value.Keys))).Append(']');
			}
			return s.ToString();
		}
	}
}
