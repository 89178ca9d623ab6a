using Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class Job19ScratchTests
	{
		readonly ITestOutputHelper o;
		public Job19ScratchTests(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Scratch()
		{
			Start.Boot();
			Start.Run("press right", "wait 1s", "wait 1s", "release right", "wait 1s");
			var p = GameManager.Instance.player;
			for (int i = 0; i < 40; i++)
			{
				HostGame.Frame();
				o.WriteLine(Time.frameCount + " pos=" + p.transform.position.ToString("F3") + " |p|=" + p.transform.position.magnitude.ToString("F3") + " g=" + p.gravityDir.ToString("F3") + " " + Scenes.CameraStatus());
			}
		}
	}
}
