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

		static object F(object o, string n) { var f = o.GetType().GetField(n, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public); var v = f.GetValue(o); if (v is Timer t) return t.running ? t.elapsed.ToString("0.00") : "off"; return v; }

		[Theory]
		[InlineData(240, 0)]
		[InlineData(240, 60)]
		[InlineData(60, 0)]
		public void JumpAfterRun(int run, int rest)
		{
			Start.Boot();
			PlayerControl p = GameManager.Instance.player;
			Rigidbody2D rb = p.GetComponent<Rigidbody2D>();
			Start.Run("press right", "wait " + run, "release right", "wait " + (rest + 1));
			HostGame.Apply("tap jump");
			for (int i = 0; i < 12; i++)
			{
				o.WriteLine(run + "/" + rest + " " + i + " " + HostGame.V(p.transform.position) + " r=" + p.transform.position.magnitude.ToString("0.00") + " " + p.state + " v=" + HostGame.V(rb.velocity) + " kin=" + rb.isKinematic + " g=" + F(p, "groundCollider") + " gc=" + F(p, "groundCheckCollider") + " stick=" + F(p, "stickToGround") + " jt=" + F(p, "jumpTimer") + " up=" + F(p, "localGravityDefaultDir") + " parent=" + (p.transform.parent ? p.transform.parent.name : "-") + " canUpd=" + F(p, "canUpdate") + " inp=" + F(p, "canInputControl"));
				Start.Run("wait 1");
			}
		}

		[Fact]
		public void Flips()
		{
			Start.Boot();
			PlayerControl p = GameManager.Instance.player;
			PolygonCollider2D planet = GameObject.Find("Planet").GetComponent<PolygonCollider2D>();
			string[] lines = { "press right", "wait 240", "release right", "wait 60", "press left", "wait 120", "release left", "wait 60", "press left", "wait 60", "release left", "wait 60", "tap jump", "wait 90", "press right", "wait 30", "release right", "wait 60" };
			foreach (string l in lines)
			{
				HostGame.Apply(l.StartsWith("wait") ? "show" : l);
				int n = l.StartsWith("wait") ? int.Parse(l.Substring(5)) : 0, flips = 0, inside = 0;
				for (int i = 0; i < n; i++)
				{
					Start.Run("wait 1");
					Vector2 d = (Vector2)F(p, "localGravityDefaultDir");
					if (Vector2.Dot(d, p.transform.position) > 0f) flips++;
					if (Physics2D.OverlapPointAll(p.transform.position, 1 << 12).Contains(planet)) inside++;
				}
				o.WriteLine(l + " " + HostGame.V(p.transform.position) + " " + p.state + " flips=" + flips + " inside=" + inside);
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
