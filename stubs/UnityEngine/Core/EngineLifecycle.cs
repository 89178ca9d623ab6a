// Stand-in for the Unity engine: Engine's object registry, Awake/OnEnable/OnDisable/OnDestroy, Destroy, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal enum Wait
		{
			Frame,
			Seconds,
			EndOfFrame,
			Fixed,
			Child,
			Async
		}

		internal sealed class InvokeEntry
		{
			internal MonoBehaviour owner;
			internal string name;
			internal double due;
			internal float rate;
			internal bool repeat;
			internal bool cancelled;
		}

		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<GameObject> pendingAwake = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		internal static int suspend;

		internal static IEnumerable<T> All<T>() where T : class
		{
			int n = components.Count;
			for (int i = 0; i < n && i < components.Count; i++)
			{
				var c = components[i];
				var t = c as T;
				if (t != null && !c.destroyed && c.go.LiveActive)
				{
					yield return t;
				}
			}
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			int n = gameObjects.Count;
			for (int i = 0; i < n && i < gameObjects.Count; i++)
			{
				var go = gameObjects[i];
				if (go.LiveActive)
				{
					yield return go;
				}
			}
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			if (type == typeof(GameObject))
			{
				foreach (var go in LiveGameObjects())
				{
					yield return go;
				}
				yield break;
			}
			int n = components.Count;
			for (int i = 0; i < n && i < components.Count; i++)
			{
				var c = components[i];
				if (!c.destroyed && type.IsInstanceOfType(c) && c.go.LiveActive)
				{
					yield return c;
				}
			}
		}

		internal static void RegisterGameObject(GameObject go)
		{
			gameObjects.Add(go);
			if (suspend > 0)
			{
				go.pending = true;
				pendingAwake.Add(go);
			}
		}

		internal static void RegisterComponent(Component c)
		{
			components.Add(c);
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.msgs = MsgsOf(mb.GetType());
				behaviours.Add(mb);
			}
		}

		internal static void Created(Component c)
		{
			try
			{
				c.OnEngineCreate();
			}
			catch (Exception e)
			{
				LogCallbackException(e, c, "OnEngineCreate");
			}
		}

		internal static void ScriptableCreated(ScriptableObject so)
		{
			Call(so, FindMsg(so.GetType(), "Awake", false), null);
			Call(so, FindMsg(so.GetType(), "OnEnable", false), null);
		}

		internal static void FlushPending()
		{
			if (suspend > 0 || pendingAwake.Count == 0)
			{
				return;
			}
			var list = pendingAwake;
			pendingAwake = new List<GameObject>();
			foreach (var go in list)
			{
				go.pending = false;
			}
			foreach (var go in list)
			{
				if (go.LiveActive)
				{
					ActivateComponents(go);
				}
			}
		}

		internal static void ActivateComponent(Component c)
		{
			var mb = c as MonoBehaviour;
			if (!c.awoken)
			{
				c.awoken = true;
				if (mb != null)
				{
					Call(mb, mb.msgs.Awake, null);
				}
			}
			var b = c as Behaviour;
			if (b != null && !c.destroyed && c.go.LiveActive && b.m_Enabled && !b.enableCalled)
			{
				b.enableCalled = true;
				if (mb != null)
				{
					Call(mb, mb.msgs.OnEnable, null);
				}
			}
		}

		internal static void ActivateComponents(GameObject go)
		{
			foreach (var c in go.comps.ToArray())
			{
				if (!go.LiveActive)
				{
					return;
				}
				if (!c.destroyed && c.go == go)
				{
					ActivateComponent(c);
				}
			}
		}

		internal static void ActivateTree(GameObject go)
		{
			if (!go.LiveActive)
			{
				return;
			}
			if (!go.pending)
			{
				ActivateComponents(go);
			}
			foreach (var child in go.m_Transform.m_Children.ToArray())
			{
				if (child.go.m_Active && go.LiveActive)
				{
					ActivateTree(child.go);
				}
			}
		}

		internal static void DeactivateTree(GameObject go)
		{
			foreach (var c in go.comps.ToArray())
			{
				var b = c as Behaviour;
				if (b != null && b.enableCalled)
				{
					Disable(b);
				}
				var mb = c as MonoBehaviour;
				if (mb != null)
				{
					StopCoroutines(mb, null);
				}
			}
			foreach (var child in go.m_Transform.m_Children.ToArray())
			{
				if (child.go.m_Active)
				{
					DeactivateTree(child.go);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.destroyed || b.go == null || b.go.pending || !b.awoken)
			{
				return;
			}
			if (b.m_Enabled)
			{
				ActivateComponent(b);
			}
			else if (b.enableCalled)
			{
				Disable(b);
			}
		}

		static void Disable(Behaviour b)
		{
			b.enableCalled = false;
			var mb = b as MonoBehaviour;
			if (mb != null)
			{
				Call(mb, mb.msgs.OnDisable, null);
			}
		}

		static bool IsAsset(Object obj)
		{
			var go = obj as GameObject ?? (obj is Component ? ((Component)obj).go : null);
			return go != null && go.IsAsset;
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (ReferenceEquals(obj, null))
			{
				return;
			}
			if (IsAsset(obj))
			{
				Debug.LogError("Destroying assets is not permitted to avoid data loss.");
				return;
			}
			destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.Now + t));
		}

		internal static void DestroyNow(Object obj)
		{
			if (!Object.Alive(obj))
			{
				return;
			}
			var go = obj as GameObject;
			var c = obj as Component;
			if (go != null)
			{
				DestroyGameObject(go);
			}
			else if (c != null)
			{
				DestroyComponent(c);
			}
			else
			{
				if (obj is ScriptableObject)
				{
					Call(obj, FindMsg(obj.GetType(), "OnDisable", false), null);
					Call(obj, FindMsg(obj.GetType(), "OnDestroy", false), null);
				}
				obj.destroyed = true;
			}
		}

		internal static void CollectTree(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (var child in go.m_Transform.m_Children)
			{
				CollectTree(child.go, into);
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.destroying)
			{
				return;
			}
			var tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (var g in tree)
			{
				g.destroying = true;
			}
			DeactivateTree(go);
			foreach (var g in tree)
			{
				foreach (var c in g.comps.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null)
					{
						SendDestroy(mb);
					}
				}
			}
			foreach (var g in tree)
			{
				foreach (var c in g.comps)
				{
					if (!c.destroyed)
					{
						EngineDestroy(c);
					}
				}
				g.destroyed = true;
			}
			var t = go.m_Transform;
			if (t.m_Parent != null)
			{
				t.m_Parent.m_Children.Remove(t);
				t.m_Parent = null;
			}
		}

		/// <summary>
		/// A component that another component on the object names in RequireComponent is still
		/// removed here, unlike Unity, which refuses and logs an error.
		/// </summary>
		static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
				return;
			}
			var b = c as Behaviour;
			if (b != null && b.enableCalled)
			{
				Disable(b);
			}
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				SendDestroy(mb);
			}
			if (c.destroyed)
			{
				return;
			}
			EngineDestroy(c);
			c.go.comps.Remove(c);
		}

		static void SendDestroy(MonoBehaviour mb)
		{
			StopCoroutines(mb, null);
			CancelInvokes(mb, null);
			if (mb.awoken)
			{
				Call(mb, mb.msgs.OnDestroy, null);
			}
		}

		static void EngineDestroy(Component c)
		{
			try
			{
				c.OnEngineDestroy();
			}
			catch (Exception e)
			{
				LogCallbackException(e, c, "OnEngineDestroy");
			}
			c.destroyed = true;
		}

		static void RunDestroys()
		{
			double now = Time.t;
			for (int i = 0; i < destroyQueue.Count; i++)
			{
				var e = destroyQueue[i];
				if (e.Value <= now)
				{
					destroyQueue.RemoveAt(i);
					i--;
					DestroyNow(e.Key);
				}
			}
		}

		static void Compact()
		{
			coroutines.RemoveAll(c => c.done);
			invokes.RemoveAll(e => e.cancelled);
			behaviours.RemoveAll(b => b.destroyed);
			components.RemoveAll(c => c.destroyed);
			gameObjects.RemoveAll(g => g.destroyed);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (owner.go == null || !owner.go.LiveActive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			if (co.done)
			{
				return;
			}
			var owner = co.owner;
			if (owner.destroyed || !owner.go.LiveActive)
			{
				co.done = true;
				return;
			}
			object y;
			try
			{
				if (!co.routine.MoveNext())
				{
					Finish(co);
					return;
				}
				y = co.routine.Current;
			}
			catch (Exception e)
			{
				LogCallbackException(e, owner, co.routine.GetType().Name);
				Finish(co);
				return;
			}
			if (co.done)
			{
				return;
			}
			co.wait = Wait.Frame;
			co.frame = Time.frames + 1;
			co.child = null;
			co.op = null;
			if (y is WaitForSeconds)
			{
				co.wait = Wait.Seconds;
				co.until = Time.Now + ((WaitForSeconds)y).m_Seconds;
			}
			else if (y is WaitForEndOfFrame)
			{
				co.wait = Wait.EndOfFrame;
				co.frame = inEndOfFrame ? Time.frames + 1 : Time.frames;
			}
			else if (y is WaitForFixedUpdate)
			{
				co.wait = Wait.Fixed;
				co.frame = fixedStep + 1;
			}
			else if (y is AsyncOperation)
			{
				if (!((AsyncOperation)y).isDone)
				{
					co.wait = Wait.Async;
					co.op = (AsyncOperation)y;
				}
			}
			else if (y is Coroutine || y is IEnumerator)
			{
				var c = y as Coroutine ?? StartCoroutine(owner, (IEnumerator)y);
				if (c != null && !c.done)
				{
					co.wait = Wait.Child;
					co.child = c;
					if (c.waiters == null)
					{
						c.waiters = new List<Coroutine>();
					}
					c.waiters.Add(co);
				}
			}
		}

		static void Finish(Coroutine co)
		{
			if (co.done)
			{
				return;
			}
			co.done = true;
			if (co.waiters != null)
			{
				var ws = co.waiters;
				co.waiters = null;
				foreach (var w in ws)
				{
					if (!w.done && w.wait == Wait.Child && w.child == co)
					{
						w.child = null;
						Step(w);
					}
				}
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Coroutine which)
		{
			foreach (var co in coroutines)
			{
				if (!co.done && ReferenceEquals(co.owner, owner) && (which == null || co == which))
				{
					co.done = true;
				}
			}
		}

		static void RunCoroutines()
		{
			int n = coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				var co = coroutines[i];
				if (co.done)
				{
					continue;
				}
				if (co.wait == Wait.Frame && co.frame <= Time.frames
					|| co.wait == Wait.Seconds && co.frame <= Time.frames && Time.t >= co.until
					|| co.wait == Wait.Async && co.op.isDone)
				{
					Step(co);
				}
			}
		}

		static void RunWaits(Wait kind, int upTo)
		{
			int n = coroutines.Count;
			for (int i = 0; i < n; i++)
			{
				var co = coroutines[i];
				if (!co.done && co.wait == kind && co.frame <= upTo)
				{
					Step(co);
				}
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate, bool repeat)
		{
			invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.Now + time, rate = rate, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string name)
		{
			foreach (var e in invokes)
			{
				if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name))
				{
					e.cancelled = true;
				}
			}
		}

		static void RunInvokes()
		{
			if (Time.scale <= 0f)
			{
				return;
			}
			int n = invokes.Count;
			for (int i = 0; i < n; i++)
			{
				var e = invokes[i];
				if (e.cancelled || Time.t < e.due)
				{
					continue;
				}
				if (e.owner.destroyed)
				{
					e.cancelled = true;
					continue;
				}
				if (e.repeat && e.rate > 0f)
				{
					e.due += e.rate;
				}
				else
				{
					e.cancelled = true;
				}
				var m = FindMsg(e.owner.GetType(), e.name, false);
				if (m == null)
				{
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
					e.cancelled = true;
					continue;
				}
				Call(e.owner, m, null);
			}
		}
	}
}
