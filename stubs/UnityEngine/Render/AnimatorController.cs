// Stand-in for the Unity engine: a plain animator controller description the host gives each Animator (stand-in only).
using System.Collections.Generic;

namespace UnityEngine
{
	// States are entered through transitions (from any state unless `from` is set), checked in order each update.
	public class AnimatorController : RuntimeAnimatorController
	{
		/// <summary>
		/// Unity's own AnimatorController lives in UnityEditor.Animations and has a different API.
		/// This one is a plain list that a host fills in, with every state treated as being on the
		/// base layer.
		/// </summary>
		public List<AnimatorState> states = new List<AnimatorState>();
		public List<AnimatorTransition> transitions = new List<AnimatorTransition>();
		public string defaultState;

		public AnimatorState AddState(string name, float length = 1f, bool loop = true)
		{
			AnimatorState s = new AnimatorState { name = name, length = length, loop = loop, controller = this };
			states.Add(s);
			return s;
		}

		public AnimatorTransition AddTransition(string to, string from = null)
		{
			AnimatorTransition t = new AnimatorTransition { to = to, from = from };
			transitions.Add(t);
			return t;
		}

		public AnimatorState FindState(string name)
		{
			if (name == null)
				return null;
			foreach (AnimatorState s in states)
				if (s.name == name)
					return s;
			return null;
		}
	}

	public class AnimatorState
	{
		public string name;
		public float length = 1f;
		public bool loop = true;
		public List<AnimatorStateEvent> events = new List<AnimatorStateEvent>();
		internal AnimatorController controller;

		internal int fullPathHash { get { return Animator.StringToHash("Base Layer." + name); } }
		internal int shortNameHash { get { return Animator.StringToHash(name); } }

		public AnimatorState Event(float normalizedTime, string functionName, object parameter = null)
		{
			events.Add(new AnimatorStateEvent { normalizedTime = normalizedTime, functionName = functionName, parameter = parameter });
			return this;
		}

		public AnimatorState EnterWhen(string parameter, float value)
		{
			controller.AddTransition(name).When(parameter, value);
			return this;
		}
	}

	public class AnimatorTransition
	{
		public string from;
		public string to;
		public Dictionary<string, float> conditions = new Dictionary<string, float>();
		public string trigger;

		public AnimatorTransition When(string parameter, float value) { conditions[parameter] = value; return this; }
		public AnimatorTransition OnTrigger(string name) { trigger = name; return this; }
	}

	public class AnimatorStateEvent
	{
		public float normalizedTime;
		public string functionName;
		public object parameter;
	}
}
