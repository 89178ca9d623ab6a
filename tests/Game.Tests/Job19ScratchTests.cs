using System.IO;
using System.Linq;
using System.Reflection;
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

		static object F(object t, string n) { return t.GetType().GetField(n, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(t); }

		[Fact]
		public void Scratch()
		{
			Start.Boot();
			var cc = GameManager.Instance.mainCamera.GetComponent<CameraControl>();
			Start.Run("press right");
			for (int i = 0; i < 200 && GameManager.Instance.player.transform.position.x < 7.5f; i++) HostGame.Frame();
			o.WriteLine(HostGame.Status());
			Start.Run("release right", "wait 10");
			o.WriteLine(HostGame.Status());
			Start.Run("tap interact", "wait 20", "press jump", "wait 1s", "press right", "wait 1s", "release right", "wait 8s");
			o.WriteLine(HostGame.Status());
			Start.Run("release jump", "press throw");
			for (int k = 0; k < 24; k++)
			{
				Start.Run(k == 16 ? "release throw" : "wait 0.5s");
				var t = (Transform)F(cc, "target"); var at = (Transform)F(cc, "additionalTarget");
				o.WriteLine(k + " | target=" + (t ? t.name + t.position : "null") + " add=" + (at ? at.name + at.position : "null") + " track=" + F(cc, "trackPosition") + " tso=" + F(cc, "targetSwitchOffset") + " f=" + F(cc, "targetSwitchOffsetFactor") + " lf=" + ((CameraModifierValue)F(cc, "appliedModifier")).lerpFactor + " att=" + F(cc, "additionalTargetTimer") + " atp=" + F(cc, "additionalTargetPosition") + " rb=" + F(cc, "targetRigidBody2D") + " same=" + (GameManager.Instance.mainCamera.GetComponent<CameraControl>() == cc) + " cams=" + Object.FindObjectsOfType<CameraControl>().Length + " ts=" + Time.timeScale + " en=" + cc.enabled + " mods=" + ((System.Collections.IList)F(cc, "cameraModifiers")).Count + Scenes.CameraStatus() + " lander=" + GameManager.Instance.lander.transform.position);
			}
		}
	}
}
