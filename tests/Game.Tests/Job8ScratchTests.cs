using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class Job8ScratchTests
	{
		readonly ITestOutputHelper o;
		public Job8ScratchTests(ITestOutputHelper o) { this.o = o; }

		[Theory]
		[InlineData(-1f)]
		[InlineData(5f)]
		public void Sideways(float t)
		{
			Start.Boot();
			GameplaySettings.Instance.jetpackkTime = t;
			PlayerControl p = GameManager.Instance.player;
			Start.Run("press left", "tap jump", "wait 12", "press jump");
			for (int i = 0; i < 10; i++)
			{
				Start.Run("wait 6");
				Vector3 q = p.transform.position;
				o.WriteLine(t + " " + q.magnitude.ToString("0.00") + " " + (Mathf.Atan2(q.y, q.x) * Mathf.Rad2Deg).ToString("0.0") + " " + p.state + " trail=" + p.jetpackTrail.enableEmission + " parent=" + (p.transform.parent ? p.transform.parent.name : "-"));
			}
		}

		[Fact]
		public void Audio()
		{
			Start.Boot();
			PlayerControl p = GameManager.Instance.player;
			Animator anim = p.GetComponentInChildren<Animator>();
			string[] lines = { "press right", "wait 30", "wait 30", "wait 30", "wait 30", "wait 30", "wait 30", "wait 30", "wait 30", "release right", "tap jump", "wait 12", "press jump", "wait 30", "wait 30", "release jump", "wait 60", "wait 60" };
			foreach (string l in lines)
			{
				Start.Run(l);
				var names = AudioManager.Instance.transform.Cast<Transform>().Select(t => t.name).ToList();
				o.WriteLine(l + ": " + HostGame.V(p.transform.position) + " " + p.state + " anim=" + anim.GetInteger("state") + "/" + anim.GetInteger("subState") + " audio=" + string.Join(",", names) + " trail=" + p.jetpackTrail.enableEmission);
			}
		}

		[Fact]
		public void Explore()
		{
			Start.Boot();
			GameplaySettings.Instance.jetpackkTime = -1f;
			PlayerControl p = GameManager.Instance.player;
			Start.Run("tap jump", "wait 12", "press jump");
			for (int i = 0; i < 40; i++)
			{
				Start.Run("wait 6");
				o.WriteLine(p.transform.position.magnitude.ToString("0.00") + " " + p.state + " trail=" + p.jetpackTrail.enableEmission + " gauge=" + (p.flyGauge != null ? p.flyGauge.fillAmount.ToString() : "-") + " parent=" + (p.transform.parent ? p.transform.parent.name : "-"));
			}
		}
	}
}
