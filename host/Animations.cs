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

		// A shooter's attack fires on its "Shoot" event; a repeated bite or aim restarts the attack on "transitionToSelf".
		// The lengths are what the scripts' normalizedTime waits need.
		public static AnimatorController Enemy(bool shooter)
		{
			var c = new AnimatorController { defaultState = "Idle" };
			c.AddState("Idle").EnterWhen("state", (int)EnemyControl.State.Idle);
			c.AddState("Walk").EnterWhen("state", (int)EnemyControl.State.Walk);
			c.AddState("Run", 0.5f).EnterWhen("state", (int)EnemyControl.State.Run);
			c.AddState("Detect", 0.6f, false).EnterWhen("state", (int)EnemyControl.State.Detect);
			c.AddState("Search", 1.5f, false).EnterWhen("state", (int)EnemyControl.State.Search);
			AnimatorState attack = c.AddState("Attack", 0.8f).EnterWhen("state", (int)EnemyControl.State.Attack);
			if (shooter) attack.Event(0.5f, "OnAnimEvent", "Shoot");
			c.AddTransition("Attack", "Attack").OnTrigger("transitionToSelf");
			c.AddState("Dead", 1f, false).EnterWhen("state", (int)EnemyControl.State.Dead);
			c.AddState("Climb").EnterWhen("state", (int)EnemyControl.State.Climb);
			c.AddState("Stun", 1.5f, false).EnterWhen("state", (int)EnemyControl.State.Stun);
			return c;
		}

		public static AnimatorController Buddy()
		{
			var c = new AnimatorController { defaultState = "Idle" };
			c.AddState("Idle").EnterWhen("state", (int)BuddyControl.State.Idle);
			c.AddState("Walk").EnterWhen("state", (int)BuddyControl.State.Walk);
			c.AddState("Run", 0.5f).EnterWhen("state", (int)BuddyControl.State.Run);
			return c;
		}

		// A bubble's pop; a pooled one's clip ends on Destroyer.DestroyGameObject, which hands it back to its pool.
		public static AnimatorController Pop(bool destroy)
		{
			var c = new AnimatorController { defaultState = "Pop" };
			AnimatorState pop = c.AddState("Pop", 0.3f, false);
			if (destroy) pop.Event(1f, "DestroyGameObject");
			return c;
		}
	}
}
