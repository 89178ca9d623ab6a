// Stand-in for the Unity engine: Engine, the stand-in's driver (scenes, frame loop, messages, registries, reset).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		public static float frameTime = 1f / 60f;
		public static bool quitRequested;
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");
		public static event Action<string> Log;
		public static Action FrameStart;

		internal static int nextId;
		internal static int loadedLevel;
		static bool anyLoaded;
		internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static bool started;
		static double fixedAcc;
		static int fixedStep;
		static bool inEndOfFrame;

		internal sealed class Msg
		{
			internal MethodInfo method;
			internal bool hasArg;
		}

		internal sealed class TypeMsgs
		{
			internal Msg Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy;
		}

		static readonly Dictionary<Type, Dictionary<string, Msg>> msgCache = new Dictionary<Type, Dictionary<string, Msg>>();
		static readonly Dictionary<Type, TypeMsgs> typeMsgs = new Dictionary<Type, TypeMsgs>();

		public static void RegisterScene(string name, Action build)
		{
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static void MakePrefab(GameObject go)
		{
			if (go.LiveActive && !go.pending)
			{
				DeactivateTree(go);
			}
			go.isAsset = true;
		}

		public static void SetLog(Action<string> log)
		{
			Log = log;
		}

		internal static void Write(string line)
		{
			var h = Log;
			if (h != null)
			{
				h(line);
			}
			else
			{
				Console.WriteLine(line);
			}
		}

		internal static void LogCallbackException(Exception e, Object target, string method)
		{
			var stack = new List<string>();
			foreach (var line in (e.StackTrace ?? "").Split('\n'))
			{
				if (!line.Contains("System.Reflection.") && !line.Contains("InvokeStub_"))
				{
					stack.Add(line.TrimEnd());
				}
			}
			Write("[Exception] " + e.GetType().FullName + ": " + e.Message + " (in " + target.GetType().FullName + "." + method + ")\n" + string.Join("\n", stack));
		}

		internal static Msg FindMsg(Type type, string name, bool withArg)
		{
			Dictionary<string, Msg> d;
			if (!msgCache.TryGetValue(type, out d))
			{
				msgCache[type] = d = new Dictionary<string, Msg>();
			}
			var key = withArg ? name + "/1" : name;
			Msg m;
			if (d.TryGetValue(key, out m))
			{
				return m;
			}
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
			{
				MethodInfo zero = null, one = null;
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && !mi.IsGenericMethodDefinition)
					{
						int n = mi.GetParameters().Length;
						if (n == 0)
						{
							zero = mi;
						}
						else if (n == 1)
						{
							one = mi;
						}
					}
				}
				var pick = withArg && one != null ? one : zero;
				if (pick != null)
				{
					m = new Msg { method = pick, hasArg = pick == one };
					break;
				}
			}
			d[key] = m;
			return m;
		}

		internal static TypeMsgs MsgsOf(Type type)
		{
			TypeMsgs tm;
			if (!typeMsgs.TryGetValue(type, out tm))
			{
				typeMsgs[type] = tm = new TypeMsgs
				{
					Awake = FindMsg(type, "Awake", false),
					OnEnable = FindMsg(type, "OnEnable", false),
					Start = FindMsg(type, "Start", false),
					FixedUpdate = FindMsg(type, "FixedUpdate", false),
					Update = FindMsg(type, "Update", false),
					LateUpdate = FindMsg(type, "LateUpdate", false),
					OnDisable = FindMsg(type, "OnDisable", false),
					OnDestroy = FindMsg(type, "OnDestroy", false)
				};
			}
			return tm;
		}

		internal static void Call(Object target, Msg m, object arg)
		{
			if (m == null)
			{
				return;
			}
			try
			{
				var r = m.method.Invoke(target, m.hasArg ? new[] { arg } : null);
				var e = r as IEnumerator;
				// Any message whose method returns an IEnumerator is run as a coroutine here,
				// Update included, unlike Unity, which runs only some messages such as Start that
				// way and reports an error for an Update that is a coroutine.
				if (e != null && target is MonoBehaviour)
				{
					StartCoroutine((MonoBehaviour)target, e);
				}
			}
			catch (TargetInvocationException ex)
			{
				LogCallbackException(ex.InnerException ?? ex, target, m.method.Name);
			}
			catch (Exception ex)
			{
				LogCallbackException(ex, target, m.method.Name);
			}
		}

		internal static void Send(GameObject go, string message, object arg)
		{
			if (!Object.Alive(go) || !go.LiveActive)
			{
				return;
			}
			foreach (var c in go.comps.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed || !mb.awoken)
				{
					continue;
				}
				if (!go.LiveActive)
				{
					return;
				}
				Call(mb, FindMsg(mb.GetType(), message, true), arg);
			}
		}

		internal static int SceneIndex(string name)
		{
			for (int i = 0; i < scenes.Count; i++)
			{
				if (scenes[i].Key == name)
				{
					return i;
				}
			}
			Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			return -1;
		}

		internal static AsyncOperation QueueLoad(int index, bool additive)
		{
			if (index < 0 || index >= scenes.Count)
			{
				if (index >= 0)
				{
					Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				}
				return null;
			}
			var op = new AsyncOperation { level = index, additive = additive, dueFrame = Time.frames + 1 };
			loads.Add(op);
			return op;
		}

		static void RunLoads()
		{
			if (!started)
			{
				started = true;
				if (loads.Count == 0 && !anyLoaded && scenes.Count > 0)
				{
					LoadScene(0, false);
				}
			}
			while (loads.Count > 0)
			{
				var op = loads[0];
				if (op.dueFrame > Time.frames)
				{
					break;
				}
				if (!op.allowSceneActivation)
				{
					op.progress = 0.9f;
					break;
				}
				loads.RemoveAt(0);
				LoadScene(op.level, op.additive);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		static void LoadScene(int level, bool additive)
		{
			bool notify = false;
			if (!additive)
			{
				foreach (var go in gameObjects.ToArray())
				{
					if (!go.destroyed && go.m_Transform.m_Parent == null && !go.persistent && !go.isAsset)
					{
						foreach (var t in go.GetComponentsInChildren<Transform>(true))
						{
							if (t.go.persistent && t.m_Parent != null)
							{
								t.SetParent(null, true);
							}
						}
						DestroyNow(go);
					}
				}
				notify = anyLoaded;
				anyLoaded = true;
				loadedLevel = level;
			}
			suspend++;
			try
			{
				scenes[level].Value();
			}
			catch (Exception e)
			{
				Write("[Exception] " + e.GetType().FullName + ": " + e.Message + " (in scene build '" + scenes[level].Key + "')\n" + e.StackTrace);
			}
			finally
			{
				suspend--;
			}
			FlushPending();
			if (notify)
			{
				int n = behaviours.Count;
				for (int i = 0; i < n; i++)
				{
					var b = behaviours[i];
					if (!b.destroyed && b.awoken && b.go.LiveActive)
					{
						Call(b, FindMsg(b.GetType(), "OnLevelWasLoaded", true), level);
					}
				}
			}
		}

		public static void Frame()
		{
			Time.frames++;
			Time.udt = frameTime;
			Time.ut += frameTime;
			Time.rt += frameTime;
			float dt = frameTime * Time.scale;
			Time.dt = dt;
			Time.t += dt;
			// Behaviours enabled last frame start before this frame's input, as Unity starts them before the EventSystem's Update.
			RunStarts();
			if (FrameStart != null)
			{
				try
				{
					FrameStart();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			Input.BeginFrame();
			RunLoads();
			RunStarts();
			fixedAcc = Math.Min(fixedAcc + dt, 1.0 / 3.0 + Time.fdt);
			while (Time.fdt > 0f && Time.scale > 0f && fixedAcc >= Time.fdt)
			{
				float fdt = Time.fdt;
				fixedAcc -= fdt;
				Time.ft += fdt;
				Time.dt = fdt;
				Time.inFixed = true;
				fixedStep++;
				Pass(0);
				try
				{
					Physics2D.Simulate(fdt);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				RunWaits(Wait.Fixed, fixedStep);
				Time.inFixed = false;
			}
			Time.inFixed = false;
			Time.dt = dt;
			Pass(1);
			RunInvokes();
			RunCoroutines();
			try
			{
				Animator.UpdateAll(Time.deltaTime, Time.unscaledDeltaTime);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			Pass(2);
			inEndOfFrame = true;
			RunWaits(Wait.EndOfFrame, Time.frames);
			inEndOfFrame = false;
			// Queued destroys run after the end-of-frame waits, so an object passed to Destroy
			// during Update is still alive when WaitForEndOfFrame coroutines resume, unlike Unity,
			// which destroys it before rendering and so before those coroutines.
			RunDestroys();
			Input.EndFrame();
			Compact();
		}

		static void RunStarts()
		{
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				var b = behaviours[i];
				if (!b.started && !b.destroyed && b.enableCalled)
				{
					RunStart(b);
				}
			}
		}

		static void RunStart(MonoBehaviour b)
		{
			b.started = true;
			Call(b, b.msgs.Start, null);
		}

		static void Pass(int phase)
		{
			int n = behaviours.Count;
			for (int i = 0; i < n; i++)
			{
				var b = behaviours[i];
				if (b.destroyed || !b.enableCalled)
				{
					continue;
				}
				if (!b.started)
				{
					if (phase == 2)
					{
						continue;
					}
					RunStart(b);
					if (b.destroyed || !b.enableCalled)
					{
						continue;
					}
				}
				Call(b, phase == 0 ? b.msgs.FixedUpdate : phase == 1 ? b.msgs.Update : b.msgs.LateUpdate, null);
			}
		}

		public static void Reset()
		{
			foreach (var go in gameObjects.ToArray())
			{
				if (!go.destroyed && go.m_Transform.m_Parent == null)
				{
					DestroyNow(go);
				}
			}
			gameObjects.Clear();
			components.Clear();
			behaviours.Clear();
			pendingAwake.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			loads.Clear();
			scenes.Clear();
			suspend = 0;
			started = false;
			fixedAcc = 0.0;
			fixedStep = 0;
			inEndOfFrame = false;
			loadedLevel = 0;
			anyLoaded = false;
			quitRequested = false;
			nextId = 0;
			Time.Reset();
			Input.Reset();
			// A new start draws the same random numbers as a fresh process.
			UnityEngine.Random.InitState(0);
			Resources.Clear();
			LayerMask.ResetNames();
			Physics2D.ResetState();
			UnityEngine.EventSystems.UIInput.Reset();
			UnityEngine.Advertisements.Advertisement.ready = true;
			UnityEngine.Advertisements.Advertisement.nextResult = UnityEngine.Advertisements.ShowResult.Finished;
		}
	}
}
