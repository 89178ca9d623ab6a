// Stand-in for the runtime level editor's base: the edited level (the objects under this root), its loading, clearing and copies.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_Scene : ed_MonoBehaviourSingleton<ed_Scene>
	{
		static readonly List<Callback<GameObject>> instantiatedListeners = new List<Callback<GameObject>>();
		static readonly List<Callback> levelLoadedListeners = new List<Callback>();

		public static void AddOnObjectInstantiatedListener(Callback<GameObject> listener)
		{
			instantiatedListeners.Add(listener);
		}

		public static void AddOnLevelLoadedListener(Callback listener)
		{
			levelLoadedListeners.Add(listener);
		}

		// The level's objects: the root's direct children.
		public static IEnumerable<GameObject> Children()
		{
			return instance.transform.Cast<Transform>().Select(t => t.gameObject).ToList();
		}

		// A copy under the scene root without the editor-only components, announced to the listeners.
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject go = (GameObject)Object.Instantiate(original, position, rotation);
			go.name = original.name;
			go.transform.SetParent(instance.transform, true);
			foreach (Component c in go.GetComponentsInChildren<Component>(true))
			{
				if (c != null && c.GetType().IsDefined(typeof(ed_EditorComponentAttribute), true))
					DestroyImmediate(c);
			}
			ed_Gizmo.AddGizmos(go);
			Fire(instantiatedListeners, l => l(go));
			return go;
		}

		// A new scene starts with no selection and no undo history.
		protected override void Awake()
		{
			base.Awake();
			if (instance == this)
			{
				ed_Selection.Clear();
				Undo.Clear();
			}
		}

		void Start()
		{
			LevelLoaded();
		}

		// Empties the level in place: leaves part editing, drops the selection, the history and every object.
		public void Clear()
		{
			if (ed_InputManager.GetCurrentEditor() is ed_SubObjectEditor)
				ed_InputManager.SetEditor(ed_EditorManager.GetEditor<ed_ObjectEditor>());
			ed_Selection.Clear();
			Undo.Clear();
			foreach (GameObject go in Children())
			{
				go.transform.SetParent(null, true);
				Destroy(go);
			}
			LevelLoaded();
		}

		void LevelLoaded()
		{
			foreach (GameObject go in Children())
				ed_Gizmo.AddGizmos(go);
			Fire(levelLoadedListeners, l => l());
		}

		// Listeners of destroyed objects are dropped.
		internal static void Fire<T>(List<T> listeners, System.Action<T> call) where T : System.Delegate
		{
			foreach (T listener in listeners.ToArray())
			{
				Object owner = listener.Target as Object;
				if (!ReferenceEquals(owner, null) && owner == null)
					listeners.Remove(listener);
				else
					call(listener);
			}
		}
	}
}
