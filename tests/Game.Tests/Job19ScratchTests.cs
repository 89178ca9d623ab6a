using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class Job19ScratchTests
	{
		readonly ITestOutputHelper o;
		public Job19ScratchTests(ITestOutputHelper o) { this.o = o; }

		static object F(object t, string n) { return t.GetType().GetField(n, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(t); }
		static GameObject G(string n) { return HostGame.FindActive(n); }

		void Dump()
		{
			var clouds = G("CloudPlane").GetComponent<Renderer>().material;
			o.WriteLine("uv off=" + clouds.GetVector("_Offset") + " plane=" + clouds.GetVector("_PlaneScale"));
			var moon = G("Moon").transform; o.WriteLine("moon rot=" + moon.eulerAngles + " scale=" + moon.localScale);
			var lm = LightingManager.Instance; o.WriteLine("ambient=" + Shader.GetGlobalColor("_CUSTOM_AMBIENT") + " point=" + (lm.pointSunLight ? lm.pointSunLight.intensity.ToString() : "-") + " dir=" + lm.directionalSunLight.intensity + " rs=" + RenderSettings.ambientLight);
			o.WriteLine("sort=" + G("Sparks").GetComponent<Renderer>().sortingLayerName + " font=" + UIManager.Instance.bubbles.font.material.mainTexture.filterMode);
			var m = G("DebugMarker"); o.WriteLine("marker=" + m.transform.position + " s=" + m.transform.localScale + " a=" + m.GetComponent<SpriteRenderer>().color.a);
			var d = G("SunDisc"); o.WriteLine("disc=" + d.transform.position + " s=" + d.transform.localScale);
			var tiles = G("StarField").transform; o.WriteLine("tiles=" + tiles.childCount + " first=" + tiles.GetChild(0).position + " bg=" + GameManager.Instance.backgroundCamera.transform.position);
			var sw = UIManager.Instance.radarPanel.GetComponent<Radar>(); o.WriteLine("radar active=" + sw.gameObject.activeInHierarchy + " rot=" + sw.sweepImage.transform.eulerAngles);
			var ps = GameManager.Instance.player.transform.Find("Sparkles").GetComponent<ParticleSystem>(); var arr = new ParticleSystem.Particle[100]; int n = ps.GetParticles(arr);
			o.WriteLine("sparkles n=" + n + " " + string.Join(" ", arr.Take(n).Select(q => q.position.ToString("F2"))) + " attractor=" + GameManager.Instance.player.transform.Find("Attractor").position);
			var tr = GameManager.Instance.player.transform.Find("trail").GetComponent<ParticleSystem>(); o.WriteLine("trail n=" + tr.particleCount);
		}

		[Fact]
		public void Scratch()
		{
			HostGame.Boot("/tmp/j19scratch/s" + System.Guid.NewGuid(), 1280, 720, l => o.WriteLine(Time.frameCount + " LOG " + l.Split('\n')[0]));
			Dump();
			Start.Run("press right");
			for (int i = 0; i < 200 && GameManager.Instance.player.transform.position.x < 7.5f; i++) HostGame.Frame();
			Start.Run("release right", "wait 10", "tap interact", "wait 1s");
			Dump();
		}
	}
}
