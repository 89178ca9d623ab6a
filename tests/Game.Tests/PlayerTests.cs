using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The player: runs round the home planet, jumps, flies the jetpack, swims in the water (42° to 15°).
	public class PlayerTests
	{
		static PlayerControl P { get { return GameManager.Instance.player; } }
		static float Radius { get { return P.transform.position.magnitude; } }
		static float Degrees { get { Vector3 p = P.transform.position; return Mathf.Atan2(p.y, p.x) * Mathf.Rad2Deg; } }

		static bool Playing(string audioEvent)
		{
			return AudioManager.Instance.transform.Cast<Transform>().Any(t => t.name == audioEvent);
		}

		// The time since t0 when the player stands again.
		static float Landed(float t0)
		{
			for (int i = 0; i < 1200 && P.state == PlayerControl.State.Jump; i++)
				Start.Run("wait 1");
			Assert.NotEqual(PlayerControl.State.Jump, P.state);
			return Time.time - t0;
		}

		// Afloat, the water carries most of the player's weight: at rest its centre rides near the surface.
		[Fact]
		public void AfloatThePlayerRidesNearTheSurface()
		{
			Start.Boot();
			Start.Place(30f);
			Start.Run("wait 2s");
			Assert.Equal(PlayerControl.State.Swim, P.state);
			float depth = Object.FindObjectsOfType<Wave>().Max(w => w.getWaveDepth(P.transform.position));
			Assert.True(depth < 0.75f, "depth " + depth);
		}

		// A touch held over a level load is released where it was pressed: the player stops.
		[Fact]
		public void ATouchHeldOverALoadIsReleased()
		{
			Start.Boot();
			Start.Run("press left", "wait 0.3s", "key Escape", "type load 1", "key Escape", "wait 2s", "release left", "wait 1s");
			Assert.Equal(PlayerControl.State.Idle, P.state);
		}

		// Bodies on the ground keep a small gap to it (the contact offset): running, the feet never sink into the planet,
		// so the gravity search and the shadow's ray work on every frame, and a jump tap from standing always jumps.
		[Fact]
		public void TheFeetStayOutOfThePlanetSoTheShadowHitsAndEveryJumpTapJumps()
		{
			Start.Boot();
			SpriteRenderer shadow = P.transform.Find("Shadow").GetComponent<SpriteRenderer>();
			Collider2D planet = GameObject.Find("Planet").GetComponent<PolygonCollider2D>();
			Start.Run("press left");
			for (int i = 0; i < 80; i++)
			{
				Start.Run("wait 1");
				Assert.True(!Physics2D.OverlapPointAll(P.transform.position).Contains(planet) && shadow.color.a > 0f, "frame " + i + ": r=" + Radius);
			}
			Start.Run("release left");
			for (int k = 0; k < 5; k++)
			{
				Start.Run("wait " + (20 + k), "tap jump", "wait 5");
				Assert.True(P.state == PlayerControl.State.Jump && !P.jetpackTrail.enableEmission, "tap " + k + " jumps");
				Landed(Time.time);
			}
		}

		[Fact]
		public void RunsRoundThePlanetJumpsFliesTheJetpackAndSwims()
		{
			Start.Boot();
			Animator anim = P.GetComponentInChildren<Animator>();
			Start.Run("press right");
			for (int i = 0; i < 150 && Degrees > 55f; i++)
				Start.Run("wait 1");
			Assert.True(Degrees < 60f && Mathf.Abs(Radius - 20f) < 0.3f && P.IsFacingRight(), "ran right along the surface: " + Degrees + "° r=" + Radius);
			Assert.True(anim.GetInteger("state") == 1 && Playing("FOOTSTEP"), "run animation with footsteps");
			Start.Run("release right", "press left", "wait 2s", "release left", "wait 30");
			Assert.True(Degrees > 80f && Mathf.Abs(Radius - 20f) < 0.3f && !P.IsFacingRight(), "back left: " + Degrees + "° r=" + Radius);

			float t = Time.time;
			Start.Run("tap jump", "wait 15");
			Assert.True(Radius > 21f && Playing("JUMP"), "a tap jumps off the ground");
			float tap = Landed(t);
			// Jump, then press again in the air and hold: the jetpack runs jetpackkTime (1 s), its gauge empties.
			t = Time.time;
			Start.Run("wait 30", "tap jump", "wait 12", "press jump", "wait 1.5s");
			Assert.Equal(0f, P.flyGauge.fillAmount);
			Start.Run("wait 0.5s", "release jump");
			float fly = Landed(t) - 0.5f;
			// -1 is unlimited: it climbs while jump is held, with the trail and the jetpack's sound, the gauge full.
			Start.Run("key Escape", "type jetpack_time -1", "key Escape", "wait 30");
			Assert.Equal(-1f, GameplaySettings.Instance.jetpackkTime);
			t = Time.time;
			Start.Run("tap jump", "wait 12", "press jump", "wait 2s");
			Assert.True(P.jetpackTrail.enableEmission && Playing("JETPACK") && P.flyGauge.fillAmount == 1f, "unlimited jetpack");
			Start.Run("release jump");
			float unlimited = Landed(t);
			Assert.True(tap < 1.5f && fly > tap + 1f && unlimited > fly + 1f, "air time " + tap + " < " + fly + " < " + unlimited);

			// Walks into the water, swims across on its surface and walks out on the far side.
			Start.Run("wait 30", "press right");
			for (int i = 0; i < 300 && P.state != PlayerControl.State.Swim; i++)
				Start.Run("wait 1");
			Assert.True(P.state == PlayerControl.State.Swim && Degrees < 45f, "swims from the water's edge: " + Degrees + "°");
			Start.Run("wait 0.5s");
			Assert.True(Radius > 22f && anim.GetInteger("state") == 4 && anim.GetInteger("subState") == 1, "floats up and swims: r=" + Radius);
			for (int i = 0; i < 600 && P.state == PlayerControl.State.Swim; i++)
				Start.Run("wait 1");
			Assert.True(P.state == PlayerControl.State.Run && Degrees < 16f, "out of the water: " + P.state + " " + Degrees + "°");
		}
	}
}
