using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class Job15ScratchTests
	{
		readonly ITestOutputHelper o;
		public Job15ScratchTests(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Comet()
		{
			HostGame.Boot("/tmp/save-job15g", 1280, 720, s => o.WriteLine(s));
			Start.Run("press right", "wait 40", "release right", "wait 20", "tap interact", "wait 20", "press jump", "wait 1s");
			typeof(UniverseManager).GetMethod("SpawnComet", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(UniverseManager.Instance, null);
			for (int i = 0; i < 20; i++)
			{
				Start.Run("wait 30");
				var c = UnityEngine.Object.FindObjectsOfType<Comet>();
				o.WriteLine(string.Join(",", c.Select(k => k.transform.position.ToString())) + " lander=" + GameManager.Instance.lander.transform.position + " health=" + GameManager.Instance.player.GetComponent<PlayerHealth>().health);
			}
		}
	}
}
