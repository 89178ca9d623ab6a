// Stand-in for the Unity engine: Animator, AnimatorStateInfo, AnimatorUpdateMode, RuntimeAnimatorController, StateMachineBehaviour.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, UnscaledTime }

	public class RuntimeAnimatorController : Object
	{
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public struct AnimatorStateInfo
	{
		int m_FullPath, m_Name;
		float m_NormalizedTime;

		internal AnimatorStateInfo(AnimatorState state, float normalizedTime)
		{
			m_FullPath = state.fullPathHash;
			m_Name = state.shortNameHash;
			m_NormalizedTime = normalizedTime;
		}

		public int fullPathHash { get { return m_FullPath; } }
		public float normalizedTime { get { return m_NormalizedTime; } }

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return m_FullPath != 0 && (h == m_FullPath || h == m_Name);
		}
	}

	public class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }

		[NonSerialized] Dictionary<string, float> m_Values = new Dictionary<string, float>();
		[NonSerialized] HashSet<string> m_Triggers = new HashSet<string>();
		[NonSerialized] AnimatorController m_Controller;
		[NonSerialized] AnimatorState m_State;
		[NonSerialized] float m_Time;
		[NonSerialized] bool m_Fresh;
		[NonSerialized] int m_LastTick;
		static int s_Tick;

		/// <summary>
		/// Root motion is not computed here: deltaPosition is always zero and deltaRotation always
		/// identity, whereas Unity reports the motion from the last update.
		/// </summary>
		public Vector3 deltaPosition { get { return Vector3.zero; } }
		public Quaternion deltaRotation { get { return Quaternion.identity; } }

		/// <summary>
		/// Floats and integers share one table, and names need not be declared, so an unknown name
		/// reads 0. Unity keeps typed parameters that are declared on the controller.
		/// </summary>
		public void SetFloat(string name, float value) { m_Values[name] = value; }
		public void SetInteger(string name, int value) { m_Values[name] = value; }
		public float GetFloat(string name) { float v; return m_Values.TryGetValue(name, out v) ? v : 0f; }
		public int GetInteger(string name) { return (int)GetFloat(name); }
		public void SetTrigger(string name) { m_Triggers.Add(name); }
		/// <summary>
		/// Always false, because Step enters the next state at once. Unity reports true while a
		/// transition is blending.
		/// </summary>
		public bool IsInTransition(int layerIndex) { return false; }

		/// <summary>
		/// layerIndex is ignored and one state is kept, whereas Unity reads the state of the given
		/// layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			EnsureState();
			return m_State == null ? default(AnimatorStateInfo) : new AnimatorStateInfo(m_State, m_Time);
		}

		public void SetTime(double time)
		{
			EnsureState();
			if (m_State != null)
				m_Time = m_State.length > 0f ? (float)(time / m_State.length) : 0f;
		}

		public void Update(float deltaTime)
		{
			Step(deltaTime);
		}

		public static int StringToHash(string name)
		{
			if (name == null)
				return 0;
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return unchecked((int)~crc);
		}

		internal static void UpdateAll(float dt, float unscaledDt)
		{
			int tick = ++s_Tick;
			foreach (Animator a in new List<Animator>(Engine.All<Animator>()))
			{
				if (a == null || !a.enabled)
					continue;
				// Like Unity, an Animator that was disabled or inactive starts again from its default state.
				if (a.m_LastTick != 0 && a.m_LastTick != tick - 1)
					a.m_Controller = null;
				a.m_LastTick = tick;
				try
				{
					a.Step(a.updateMode == AnimatorUpdateMode.UnscaledTime ? unscaledDt : dt);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			ParticleSystem.UpdateAll(dt);
			AudioSource.UpdateAll(unscaledDt);
		}

		void EnsureState()
		{
			AnimatorController c = runtimeAnimatorController as AnimatorController;
			if (c == m_Controller && (m_State != null || c == null))
				return;
			m_Controller = c;
			m_State = null;
			m_Time = 0f;
			if (c != null && c.states.Count > 0)
				Enter(c.FindState(c.defaultState) ?? c.states[0]);
		}

		void Enter(AnimatorState next)
		{
			m_State = next;
			m_Time = 0f;
			m_Fresh = true;
		}

		bool Holds(AnimatorTransition t)
		{
			if (t.from != null && t.from != m_State.name)
				return false;
			if (t.from == null && t.to == m_State.name)
				return false;
			foreach (KeyValuePair<string, float> c in t.conditions)
				if (GetFloat(c.Key) != c.Value)
					return false;
			return t.trigger == null || m_Triggers.Contains(t.trigger);
		}

		void Step(float dt)
		{
			EnsureState();
			if (m_State == null)
				return;
			foreach (AnimatorTransition t in m_Controller.transitions)
			{
				AnimatorState target = m_Controller.FindState(t.to);
				if (target == null || !Holds(t))
					continue;
				if (t.trigger != null)
					m_Triggers.Remove(t.trigger);
				Enter(target);
				break;
			}
			AnimatorState state = m_State;
			float prev = m_Time;
			if (state.length > 0f)
				m_Time += dt * speed / state.length;
			FireEvents(state, prev, m_Time, m_Fresh);
			m_Fresh = false;
			if (m_State != null && this != null)
				Engine.Send(gameObject, "OnAnimatorMove", null);
		}

		void FireEvents(AnimatorState state, float prev, float now, bool fresh)
		{
			if (state.events.Count == 0 || now < prev)
				return;
			float low = fresh ? prev - 1e-6f : prev;
			int first = Math.Max(0, (int)Math.Floor(prev));
			int last = state.loop ? (int)Math.Floor(now) : 0;
			for (int k = first; k <= last; k++)
				foreach (AnimatorStateEvent e in state.events.ToArray())
				{
					float at = k + e.normalizedTime;
					if (at > low && at <= now && m_State == state && this != null)
						Engine.Send(gameObject, e.functionName, e.parameter);
				}
		}
	}
}
