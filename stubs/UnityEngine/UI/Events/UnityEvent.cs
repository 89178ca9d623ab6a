// Stand-in for the Unity engine: UnityEngine.Events (UnityAction delegates, UnityEventBase, UnityEvent and UnityEvent<T0>).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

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

		// Listeners added while invoking take effect at the next Invoke, as in Unity.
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

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in Calls())
				if (AllowInvoke(d))
					((UnityAction<T0>)d)(arg0);
		}
	}
}
