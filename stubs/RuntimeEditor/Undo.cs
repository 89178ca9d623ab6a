// Stand-in for the runtime level editor's base: undo and redo, each step a list of IUndo with the states they recorded.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RuntimeEditor
{
	public static class Undo
	{
		class Step
		{
			public List<IUndo> targets;
			public List<Hashtable> states;
		}

		class History
		{
			public readonly List<Step> undo = new List<Step>(), redo = new List<Step>();
		}

		static readonly List<History> scopes = new List<History> { new History() };
		static bool applying;

		static History current
		{
			get { return scopes[scopes.Count - 1]; }
		}

		public static int undoCount
		{
			get { return current.undo.Count; }
		}

		public static int redoCount
		{
			get { return current.redo.Count; }
		}

		// Each target records its state now; that is what an undo of this step brings back. Clears redo.
		public static void RegisterStates(IEnumerable<IUndo> targets, string message)
		{
			if (applying)
				return;
			current.undo.Add(Record(targets.ToList()));
			Drop(current.redo);
		}

		public static void PerformUndo()
		{
			Apply(current.undo, current.redo);
		}

		public static void PerformRedo()
		{
			Apply(current.redo, current.undo);
		}

		// Drops every history.
		public static void Clear()
		{
			while (scopes.Count > 1)
				PopScope();
			Drop(current.undo);
			Drop(current.redo);
		}

		// A nested history (part editing); the outer one comes back, untouched, at PopScope.
		internal static void PushScope()
		{
			scopes.Add(new History());
		}

		internal static void PopScope()
		{
			if (scopes.Count < 2)
				return;
			Drop(current.undo);
			Drop(current.redo);
			scopes.RemoveAt(scopes.Count - 1);
		}

		static Step Record(List<IUndo> targets)
		{
			return new Step { targets = targets, states = targets.Select(t => t.RecordState()).ToList() };
		}

		// The targets' present states go to the other stack, then the stored ones are applied in order.
		static void Apply(List<Step> from, List<Step> to)
		{
			if (from.Count == 0 || applying)
				return;
			Step step = from[from.Count - 1];
			from.RemoveAt(from.Count - 1);
			to.Add(Record(step.targets));
			applying = true;
			try
			{
				for (int i = 0; i < step.targets.Count; i++)
					step.targets[i].ApplyState(step.states[i]);
			}
			finally
			{
				applying = false;
			}
		}

		static void Drop(List<Step> steps)
		{
			foreach (Step step in steps)
			{
				foreach (IUndo target in step.targets)
					target.OnExitScope();
			}
			steps.Clear();
		}
	}

	// The selection; applying it selects those objects again.
	public class UndoSelection : IUndo
	{
		public Hashtable RecordState()
		{
			return new Hashtable { { "selection", new List<GameObject>(ed_Selection.gameObjects) } };
		}

		public void ApplyState(Hashtable values)
		{
			ed_Selection.SetSelection((List<GameObject>)values["selection"]);
		}

		public void OnExitScope()
		{
		}
	}

	// A sub-object's new object: its first state is "not there yet" (inactive).
	public class UndoSubObjectInstantiate : IUndo
	{
		readonly ed_SubObject subObject;
		readonly GameObject go;
		readonly object values;
		bool recorded;

		public UndoSubObjectInstantiate(ed_SubObject subObject, GameObject go, object values)
		{
			this.subObject = subObject;
			this.go = go;
			this.values = values;
		}

		public Hashtable RecordState()
		{
			bool active = recorded && go.activeSelf;
			recorded = true;
			return new Hashtable { { "active", active } };
		}

		public void ApplyState(Hashtable state)
		{
			go.SetActive((bool)state["active"]);
			subObject.OnUndoInstantiateApply(go, values);
		}

		public void OnExitScope()
		{
		}
	}

	// A sub-object's deleted objects (already deactivated).
	public class UndoSubObjectDelete : UndoActive
	{
		readonly ed_SubObject subObject;
		readonly object values;

		public UndoSubObjectDelete(ed_SubObject subObject, IEnumerable<GameObject> deleted, object values)
			: base(deleted)
		{
			this.subObject = subObject;
			this.values = values;
		}

		public override void ApplyState(Hashtable state)
		{
			base.ApplyState(state);
			subObject.OnUndoDeleteApply(objects, values);
		}
	}

	// Objects' activity, the caller having already deactivated them: their first state is active.
	public class UndoActive : IUndo
	{
		protected readonly List<GameObject> objects;
		bool recorded;

		public UndoActive(IEnumerable<GameObject> objects)
		{
			this.objects = new List<GameObject>(objects);
		}

		public Hashtable RecordState()
		{
			bool first = !recorded;
			recorded = true;
			return new Hashtable { { "active", objects.Select(go => first || go.activeSelf).ToList() } };
		}

		public virtual void ApplyState(Hashtable state)
		{
			var active = (List<bool>)state["active"];
			for (int i = 0; i < objects.Count; i++)
			{
				if (objects[i] != null)
					objects[i].SetActive(active[i]);
			}
		}

		public void OnExitScope()
		{
		}
	}

	// Objects' transforms; applying them tells the current editor the first one moved.
	internal class UndoTransform : IUndo
	{
		readonly List<GameObject> objects;

		public UndoTransform(IEnumerable<GameObject> objects)
		{
			this.objects = new List<GameObject>(objects);
		}

		public Hashtable RecordState()
		{
			return new Hashtable { { "transforms", objects.Select(go => new ed_Transform(go.transform)).ToList() } };
		}

		public void ApplyState(Hashtable state)
		{
			var transforms = (List<ed_Transform>)state["transforms"];
			for (int i = 0; i < objects.Count; i++)
			{
				if (objects[i] != null)
					objects[i].transform.SetTRS(transforms[i]);
			}
			ed_SceneEditor editor = ed_InputManager.GetCurrentEditor();
			if (editor != null && objects.Count > 0 && objects[0] != null)
				editor.OnHandleMove(new ed_Transform(objects[0].transform));
		}

		public void OnExitScope()
		{
		}
	}
}
