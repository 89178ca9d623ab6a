using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class Spy : MonoBehaviour
	{
		public static ITestOutputHelper o;
		void OnCollisionEnter2D(Collision2D c) { o.WriteLine("  coll " + c.collider.name + " n=" + c.contacts[0].normal + " rv=" + c.relativeVelocity + " v=" + GetComponent<Rigidbody2D>().velocity); }
		void OnTriggerEnter2D(Collider2D c) { o.WriteLine("  trig " + c.name); }
		void FixedUpdate() { o.WriteLine("  fixed v=" + GetComponent<Rigidbody2D>().velocity); }
	}

	public class Job10ScratchTests
	{
		readonly ITestOutputHelper o;
		public Job10ScratchTests(ITestOutputHelper o) { this.o = o; }

		static object F(object o, string n) { return o.GetType().GetField(n, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o); }

		[Fact]
		public void Trace()
		{
			Start.Boot();
			foreach (var c in Physics2D.OverlapCircleAll(new Vector2(2.5f, 20.2f), 0.6f)) o.WriteLine("near: " + c.name + " " + c.GetType().Name + " trig=" + c.isTrigger + " layer=" + c.gameObject.layer);
			var pc = GameObject.Find("Planet").GetComponent<PolygonCollider2D>();
			var path = pc.GetPath(0); o.WriteLine("pathlen " + path.Length + " pos " + pc.transform.position + " scale " + pc.transform.lossyScale);
			for (int k = 30; k < 38; k++) o.WriteLine("v" + k + " " + path[k] + " r=" + path[k].magnitude);
			GameManager.Instance.player.GetComponentInChildren<Gun>().rocket.gameObject.AddComponent<Spy>();
			Spy.o = o;
			Start.Run("tap left", "tap throw");
			for (int i = 0; i < 400; i++)
			{
				var p = UnityEngine.Object.FindObjectsOfType<Projectile>().FirstOrDefault();
				if (p == null) { o.WriteLine(i + " none"); break; }
				var rb = p.GetComponent<Rigidbody2D>();
				o.WriteLine(i + " " + p.transform.position + " v=" + rb.velocity + " drag=" + rb.drag + " reb=" + p.reboundCount + " anim=" + p.GetComponent<Animator>().enabled + " g=" + F(p, "gravityDir") + " h=" + F(p, "horizontalDir") + " id=" + p.colliderPathId + "/" + p.colliderPointId + " gc=" + F(p, "groundCollider"));
				HostGame.Frame();
			}
		}
	}
}
