// Stand-in for the Unity engine: a plain animator controller description the host gives each Animator (stand-in only).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// States are entered through transitions (from any state unless `from` is set), checked in order each update;
	// a non-looping state with `next` goes there once its normalizedTime reaches 1.
	public class AnimatorController : RuntimeAnimatorController
	{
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
		public string tag;
		public float length = 1f;
		public float speed = 1f;
		public bool loop = true;
		public string next;
		public List<AnimatorStateEvent> events = new List<AnimatorStateEvent>();
		public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
		internal AnimatorController controller;

		internal int fullPathHash { get { return Animator.StringToHash("Base Layer." + name); } }
		internal int shortNameHash { get { return Animator.StringToHash(name); } }
		internal int tagHash { get { return Animator.StringToHash(tag ?? ""); } }

		public AnimatorState Tag(string value) { tag = value; return this; }
		public AnimatorState Then(string state) { next = state; return this; }
		public AnimatorState Behaviour(StateMachineBehaviour b) { behaviours.Add(b); return this; }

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

		public AnimatorState EnterOnTrigger(string trigger)
		{
			controller.AddTransition(name).OnTrigger(trigger);
			return this;
		}
	}

	public class AnimatorTransition
	{
		public string from;
		public string to;
		public Dictionary<string, float> conditions = new Dictionary<string, float>();
		public string trigger;
		public bool canTransitionToSelf;

		public AnimatorTransition When(string parameter, float value) { conditions[parameter] = value; return this; }
		public AnimatorTransition When(string parameter, bool value) { conditions[parameter] = value ? 1f : 0f; return this; }
		public AnimatorTransition OnTrigger(string name) { trigger = name; return this; }
		public AnimatorTransition ToSelf(bool allowed = true) { canTransitionToSelf = allowed; return this; }
	}

	public class AnimatorStateEvent
	{
		public float normalizedTime;
		public string functionName;
		public object parameter;
	}
}
