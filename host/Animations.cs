using UnityEngine;

namespace Host
{
	// The animator controllers Unity keeps as assets: states by the scripts' "state" values, with their events.
	public static class Animations
	{
		public static AnimatorController Player()
		{
			var c = new AnimatorController { defaultState = "Idle" };
			c.AddState("Idle").EnterWhen("state", (int)PlayerControl.State.Idle);
			c.AddState("Run", 0.5f).EnterWhen("state", (int)PlayerControl.State.Run).Event(0.25f, "OnAnimEvent", "Footstep").Event(0.75f, "OnAnimEvent", "Footstep");
			c.AddState("Jump").EnterWhen("state", (int)PlayerControl.State.Jump);
			c.AddState("ExternalControl").EnterWhen("state", (int)PlayerControl.State.ExternalControl);
			c.AddState("Swim").EnterWhen("state", (int)PlayerControl.State.Swim);
			return c;
		}
	}
}
