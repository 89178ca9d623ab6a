using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Level mechanics: pipes, switches, interactions, water, gravity zones, movers and a comet in the home system.
	public class MechanicsTests
	{
		static PlayerControl Player { get { return GameManager.Instance.player; } }

		static void At(float degrees)
		{
			Start.Place(degrees);
			Start.Run("wait 0.5s");
		}

		// The zones ask for the action from OnTriggerStay2D; every frame has a physics step, so one tap is enough.
		static void Tap(Func<bool> done)
		{
			Start.Run("tap interact", "wait 2");
			Assert.True(done());
		}

		static float Height(string name)
		{
			return GameObject.Find(name).transform.position.magnitude - 20f;
		}

		static bool Lit(string name)
		{
			return HostGame.FindActive(name) != null;
		}

		[Fact]
		public void CometSwitchesSignPlateWaterAndSwarmActAndThePipeLeadsInsideAndBackKeepingTheSwitches()
		{
			Start.Boot();
			// A comet setting off beside the lander: its trail crosses the lander and gives a bubble.
			Transform lander = GameManager.Instance.lander.transform;
			UnityEngine.Object.Instantiate(UniverseManager.Instance.cometPrefab, lander.position + lander.up * 1.2f + lander.right, Quaternion.identity);
			Start.Run("wait 1.5s");
			Assert.Equal("101", UIManager.Instance.bubbles.text);
			At(10f);
			Assert.True(Lit("PlateLight"));
			At(5f);
			Tap(() => UIManager.Instance.tutorialPanel.State == UIPanel.UIState.Active);
			Start.Run("button TutorialClose");
			At(357f);
			Tap(() => Lit("Lamp"));
			At(348f);
			Tap(() => GameObject.Find("GravityColumn").GetComponent<LocalGravity>().gravity == Vector3.up);
			Start.Run("wait 2s");
			Assert.InRange(Height("Block"), 6f, 7f);
			Assert.InRange(Height("Barrel"), 3.5f, 5f);
			Transform swarm = GameObject.Find("Swarm").transform;
			Vector3 fly = swarm.GetChild(1).position;
			Start.Run("wait 2");
			Assert.Equal(9, swarm.childCount);
			Assert.NotEqual(fly, swarm.GetChild(1).position);

			At(255f);
			Tap(() => Player.state == PlayerControl.State.ExternalControl);
			Assert.Equal("PathMover", Player.transform.parent.name);
			Start.Run("wait 4s");
			Assert.Equal(new[] { "InsidePipe1" }, Scenes.Loaded());
			Assert.Equal("Cave", Player.transform.parent.name);
			At(65f);
			Tap(() => Player.state == PlayerControl.State.ExternalControl);
			Start.Run("wait 3s");
			Assert.InRange(Vector2.Angle(Vector2.right, Player.transform.position), 112f, 118f);
			At(90f);
			Tap(() => Player.state == PlayerControl.State.ExternalControl);
			Start.Run("wait 4s");
			Assert.Equal(new[] { "WorldSystem1" }, Scenes.Loaded());
			Assert.InRange(Vector2.SignedAngle(Vector2.right, Player.transform.position) + 360f, 252f, 258f);
			Assert.True(Lit("Lamp"));
			Assert.Equal(Vector3.up, GameObject.Find("GravityColumn").GetComponent<LocalGravity>().gravity);
			Assert.InRange(Height("Block"), 6f, 7f);
		}

		// GravityControl searches its zone on one frame in 30 (by instance id); where frames and physics steps differ in
		// rate some ids never get a step on their frame, so a body that has no zone yet searches at once.
		[Fact]
		public void EveryGravityControlledBodyFallsFromItsFirstStep()
		{
			Start.Boot();
			var bodies = Enumerable.Range(0, 6).Select(i =>
			{
				var go = new GameObject("Body" + i);
				go.transform.position = new Vector3(-4f + i, 30f);
				go.AddComponent<Rigidbody2D>();
				go.AddComponent<CircleCollider2D>().radius = 0.2f;
				go.AddComponent<GravityControl>();
				return go.transform;
			}).ToList();
			Start.Run("wait 0.2s");
			Assert.All(bodies, b => Assert.True(b.position.y < 29.95f, b.name + " hangs at " + b.position.y));
		}
	}
}
