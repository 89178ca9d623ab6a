using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class Job10ScratchTests
	{
		readonly ITestOutputHelper o;
		public Job10ScratchTests(ITestOutputHelper o) { this.o = o; }
		static float Angle(Transform t) { return Mathf.Repeat(Mathf.Atan2(t.position.y, t.position.x) * Mathf.Rad2Deg, 360f); }

		[Theory]
		[InlineData(351f, false)]
		public void Trace(float jumpAt, bool throwFirst)
		{
			Start.Boot();
			var player = GameManager.Instance.player;
			var cat = UnityEngine.Object.FindObjectOfType<EnemyControl>();
			var block = GameObject.Find("Block").transform;
			if (throwFirst) { Start.Run("tap left", "tap throw"); var b = UnityEngine.Object.FindObjectsOfType<Projectile>().First(x => x.name.StartsWith("BubbleP")); while (b != null) Start.Run("wait 1"); }
			Start.Run("press right");
			bool jumped = false;
			for (int i = 0; i < 600; i++)
			{
				float a = Angle(player.transform);
				if (!jumped && a <= jumpAt && a > 300f) { Start.Run("press jump", "wait 0.3s", "release jump"); jumped = true; }
				if (a <= 342f && a > 300f) break;
				if (a < 358f && a > 300f && i % 3 == 0) o.WriteLine(i + " p=" + a.ToString("0.0") + " " + player.state + " cat=" + Angle(cat.transform).ToString("0.0") + " " + cat.state + " block=" + Angle(block).ToString("0.0"));
				Start.Run("wait 1");
			}
			Start.Run("release right");
			for (int i = 0; i < 0; i++) { o.WriteLine("rel p=" + Angle(player.transform).ToString("0.0") + " " + player.state + " cat=" + Angle(cat.transform).ToString("0.0") + " " + cat.state + " hp=" + cat.GetHealth()); Start.Run("wait 1"); }
			Start.Run("tap throw");
			for (int i = 0; i < 20; i++) { o.WriteLine("after p=" + Angle(player.transform).ToString("0.0") + " " + player.state + " cat=" + Angle(cat.transform).ToString("0.0") + " " + cat.state + " parent=" + (cat.transform.parent == null ? "-" : cat.transform.parent.name) + " hp=" + cat.GetHealth() + " sender=" + typeof(EnemyControl).GetField("damageSender", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(cat) + " cath=" + (cat.transform.position.magnitude - 20f).ToString("0.00") + " shots=" + string.Join(",", UnityEngine.Object.FindObjectsOfType<Projectile>().Where(x => x.name.StartsWith("BubbleP")).Select(x => x.name + Angle(x.transform).ToString("0.0") + " h=" + (x.transform.position.magnitude - 20f).ToString("0.00") + " s=" + x.transform.localScale.x.ToString("0.00")))); Start.Run("wait 1"); }
		}
	}
}
