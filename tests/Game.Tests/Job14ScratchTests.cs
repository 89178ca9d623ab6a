using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class Job14ScratchTests
	{
		readonly ITestOutputHelper o;
		public Job14ScratchTests(ITestOutputHelper o) { this.o = o; }

		static object F(object x, string n) { Type t = x.GetType(); System.Reflection.FieldInfo f = null; for (; f == null && t != null; t = t.BaseType) f = t.GetField(n, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public); return f.GetValue(x); }

		public class Spy : MonoBehaviour
		{
			public static ITestOutputHelper o;
			void OnTriggerStay2D(Collider2D c) { if (c.name == "Water" && false) o.WriteLine("  stay " + c.name + " v=" + GetComponent<Rigidbody2D>().velocity + " h=" + (transform.position.magnitude - 20f).ToString("0.00")); }
			void OnTriggerEnter2D(Collider2D c) { o.WriteLine("  enter " + c.name); }
		}

		[Fact]
		public void Water()
		{
			Start.Boot();
			Spy.o = o;
			GameObject.Find("Barrel").AddComponent<Spy>();
			var w = GameObject.Find("Water");
			o.WriteLine(string.Join(" ", w.GetComponent<PolygonCollider2D>().points.Select(p => (Vector2)w.transform.TransformPoint(p)).Select(p => p.ToString())));
			Start.Run("wait 30");
			var b2d = GameObject.Find("Barrel").GetComponent<BoxCollider2D>();
			Transform transform = w.transform;
			for (int k = 0; k < 6; k++)
			{
			Start.Run("wait 10");
			Vector2 boxCenter = (Vector2)transform.InverseTransformPoint(b2d.transform.TransformPoint(b2d.offset));
			Vector2 up = (Vector2)transform.InverseTransformVector(b2d.transform.TransformDirection(Vector2.up) * b2d.size.y);
			Vector2 right = (Vector2)transform.InverseTransformVector(b2d.transform.TransformDirection(Vector2.right) * b2d.size.x);
			var coords = new Vector2[4];
			coords[0] = boxCenter + 0.5f * (-right - up);
			coords[1] = boxCenter + 0.5f * (right - up);
			coords[2] = boxCenter + 0.5f * (right + up);
			coords[3] = boxCenter + 0.5f * (-right + up);
			Vector2[] clipped;
			bool ok = MathHelper.ComputeIntersection(coords, w.GetComponent<PolygonCollider2D>().points, out clipped);
			float area = 0; Vector2 c = ok ? MathHelper.ComputeCentroid(clipped, out area) : Vector2.zero;
			var wave = w.GetComponent<Wave>();
			int id = wave.getNearestWavePointId(transform.TransformPoint(c));
			o.WriteLine("ok=" + ok + " n=" + (clipped?.Length) + " area=" + area + " c=" + c + " id=" + id + " box=" + string.Join(" ", coords.Select(p => p.ToString())) + " rot=" + b2d.transform.eulerAngles.z + " h=" + (b2d.transform.position.magnitude - 20f).ToString("0.00"));
			}
		}

		[Fact]
		public void Plate()
		{
			Start.Boot();
			var p = GameManager.Instance.player;
			float a = 10f * Mathf.Deg2Rad;
			p.transform.position = new Vector3(Mathf.Cos(a), Mathf.Sin(a)) * 20.8f;
			p.transform.rotation = Quaternion.Euler(0, 0, -80f);
			var plate = GameObject.Find("WeightPlate");
			var sj = plate.GetComponent<SliderJoint2D>();
			for (int i = 0; i < 15; i++)
			{
				Start.Run("wait 6");
				o.WriteLine("t=" + sj.jointTranslation.ToString("0.000") + " plateH=" + (plate.transform.position.magnitude - 20f).ToString("0.00") + " pH=" + (p.transform.position.magnitude - 20f).ToString("0.00") + " " + p.state + " parent=" + (p.transform.parent ? p.transform.parent.name : "-") + " light=" + (HostGame.FindActive("PlateLight") != null));
			}
			Start.Run("press left", "wait 0.3s", "release left");
			for (int i = 0; i < 8; i++)
			{
				Start.Run("wait 6");
				o.WriteLine("t=" + sj.jointTranslation.ToString("0.000") + " plateH=" + (plate.transform.position.magnitude - 20f).ToString("0.00") + " pH=" + (p.transform.position.magnitude - 20f).ToString("0.00") + " " + p.state + " light=" + (HostGame.FindActive("PlateLight") != null));
			}
		}

		public class FSpy : MonoBehaviour
		{
			public static ITestOutputHelper o;
			void FixedUpdate() { var g = GameObject.Find("Block"); o.WriteLine("fixed frame=" + Time.frameCount + " slot=" + ((uint)g.transform.GetInstanceID() % 30) + " fc%30=" + ((uint)Time.frameCount % 30) + " zone=" + F(g.GetComponent<GravityControl>(), "localGravityCurrent") + " h=" + (g.transform.position.magnitude - 20f).ToString("0.00")); }
		}

		[Fact]
		public void Column()
		{
			Start.Boot();
			FSpy.o = o;
			var z = GameObject.Find("GravityColumn").GetComponent<LocalGravity>();
			z.gravity = 0.5f * Vector3.up;
			for (int i = 0; i < 30; i++) { Start.Run("wait 0.5s"); o.WriteLine("fixed h=" + (GameObject.Find("Block").transform.position.magnitude - 20f).ToString("0.00")); }
		}

		[Fact]
		public void Rockets()
		{
			Start.Boot();
			for (int i = 0; i < 150; i++)
			{
				Start.Run("wait 12");
				var r = UnityEngine.Object.FindObjectsOfType<Rocket>().FirstOrDefault();
				o.WriteLine("t=" + Time.frameCount + " rocket=" + (r != null ? r.GetInstanceID() + " slot=" + ((uint)r.transform.GetInstanceID() % 30) + " h=" + (r.transform.position.magnitude - 20f).ToString("0.00") : "-") + " expl=" + UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name.StartsWith("Explosion")));
			}
		}

		[Fact]
		public void Comet()
		{
			Start.Boot();
			var lander = GameManager.Instance.lander.transform;
			var comet = UnityEngine.Object.Instantiate(UniverseManager.Instance.cometPrefab);
			comet.transform.position = lander.position + lander.up * 1.2f + lander.right * 1f;
			var h = GameManager.Instance.player.GetComponent<PlayerHealth>();
			for (int i = 0; i < 20; i++)
			{
				Start.Run("wait 0.5s");
				o.WriteLine("comet " + (comet ? HostGame.V(comet.transform.position) : "-") + " lander " + HostGame.V(lander.position) + " health=" + h.health + " " + UIManager.Instance.bubbles.text);
			}
		}

		[Fact]
		public void Bodies()
		{
			Start.Boot();
			foreach (string n in new[] { "Block", "Barrel", "Ball", "Rock" })
			{
				GameObject g = GameObject.Find(n);
				o.WriteLine(n + " id=" + g.transform.GetInstanceID() + " mod30=" + (uint)g.transform.GetInstanceID() % 30);
			}
			for (int i = 0; i < 12; i++)
			{
				Start.Run("wait 10");
				foreach (string n in new[] { "Block", "Barrel" })
				{
					GameObject g = GameObject.Find(n);
					var gc = g.GetComponent<GravityControl>();
					var rb = g.GetComponent<Rigidbody2D>();
					o.WriteLine(n + " h=" + (g.transform.position.magnitude - 20f).ToString("0.00") + " v=" + rb.velocity + " zone=" + F(gc, "localGravityCurrent") + " f=" + F(gc, "gravityForce") + " frame=" + Time.frameCount);
				}
				Transform rock = GameObject.Find("Rock").transform;
				o.WriteLine("rock " + rock.position + " boulder " + GameObject.Find("Boulder").transform.position + " r=" + GameObject.Find("Boulder").GetComponent<CircleCollider2D>().radius);
			}
		}
	}
}
