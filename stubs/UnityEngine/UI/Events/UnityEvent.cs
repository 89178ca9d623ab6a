// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates, UnityEventBase, UnityEvent and UnityEvent<T0..T3>).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	// Only runtime listeners (AddListener) exist here; like Unity's, they are not copied by Instantiate.
	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> calls;
		[NonSerialized] Delegate[] snapshot;

		protected void AddCall(Delegate call)
		{
			if (call == null)
				return;
			if (calls == null)
				calls = new List<Delegate>();
			calls.Add(call);
			snapshot = null;
		}

		protected void RemoveCall(Delegate call)
		{
			if (calls == null || call == null)
				return;
			calls.RemoveAll(c => c.Target == call.Target && c.Method == call.Method);
			snapshot = null;
		}

		public void RemoveAllListeners()
		{
			if (calls != null)
				calls.Clear();
			snapshot = null;
		}

		// Listeners added or removed while invoking take effect at the next Invoke, as in Unity.
		protected Delegate[] Calls()
		{
			if (snapshot == null)
				snapshot = calls == null ? Array.Empty<Delegate>() : calls.ToArray();
			return snapshot;
		}

		// A listener whose target is a destroyed UnityEngine.Object is skipped, as in Unity.
		protected static bool AllowInvoke(Delegate call)
		{
			UnityEngine.Object target = call.Target as UnityEngine.Object;
			return (object)target == null || target != null;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			foreach (Delegate d in Calls())
				if (AllowInvoke(d))
					((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Calls())
				if (AllowInvoke(d))
					((UnityAction<T0>)d)(arg0);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1> call) { RemoveCall(call); }

		public void Invoke(T0 arg0, T1 arg1)
		{
			foreach (Delegate d in Calls())
				if (AllowInvoke(d))
					((UnityAction<T0, T1>)d)(arg0, arg1);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveCall(call); }

		public void Invoke(T0 arg0, T1 arg1, T2 arg2)
		{
			foreach (Delegate d in Calls())
				if (AllowInvoke(d))
					((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0, T1, T2, T3> call) { RemoveCall(call); }

		public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3)
		{
			foreach (Delegate d in Calls())
				if (AllowInvoke(d))
					((UnityAction<T0, T1, T2, T3>)d)(arg0, arg1, arg2, arg3);
		}
	}
}
