using System;
using System.Linq;
using Host;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
	// The universe: world-system streaming, the universe map, teleport and map_unlock.
	public class UniverseTests
	{
		static void Until(Func<bool> done, int frames)
		{
			for (int i = 0; i < frames && !done(); i++)
				Start.Run("wait 1");
			Assert.True(done(), "timed out");
		}

		// A click on a world system as the background camera shows it on the open map.
		static string Click(WorldSystem ws)
		{
			Vector3 at = GameManager.Instance.backgroundCamera.WorldToScreenPoint(ws.transform.position);
			return "click " + Mathf.RoundToInt(at.x) + " " + Mathf.RoundToInt(at.y);
		}

		[Fact]
		public void FlyToTheNextSystemThenPickItOnTheMapAndTeleport()
		{
			Start.Boot();
			GameManager gm = GameManager.Instance;
			UniverseManager universe = UniverseManager.Instance;
			WorldSystem ws2 = universe.constellations[0].worldSystems[1];
			Transform lander = gm.lander.transform;

			// Walk to the lander, board, lift off leaning right and fly on until the second system takes over.
			Start.Run("press right");
			Until(() => UIManager.Instance.touchArea[4].gameObject.activeInHierarchy, 120);
			Start.Run("release right", "wait 20", "tap interact", "wait 20", "press jump", "wait 1s", "press right", "wait 1s", "release right");
			// The switch frame: the lander's scene position steps back by 120 while its universe position goes on.
			Vector2 last = universe.GetPlayerPosition(), local = lander.position;
			Until(() =>
			{
				Vector2 now = universe.GetPlayerPosition();
				Assert.True((now - last).magnitude < 1f, "the universe position goes on smoothly");
				last = now;
				if (universe.GetCurrentWorldSystem() == ws2) return true;
				local = lander.position;
				return false;
			}, 900);
			Assert.InRange(local.x - lander.position.x, 119f, 121f);
			Assert.True(((Vector2)(gm.mainCamera.transform.position - lander.position)).magnitude < 30f, "the camera moved with it");
			Until(() => !gm.IsLoadingInProgress(), 60);
			Assert.Equal(new[] { "WorldSystem2" }, Scenes.Loaded().ToArray());
			Assert.True(gm.isLoadedLevelAdditive);

			// The map: paused, the detected constellation shown, the camera far out; a drag pans it.
			Start.Run("release jump", "button MapButton", "wait 2s");
			Assert.True(gm.isUniverseMapOpen && Time.timeScale == 0f, HostGame.Status());
			Assert.True(universe.constellations[0].gameObject.activeSelf && !universe.constellations[1].gameObject.activeSelf);
			Assert.True(gm.mainCamera.transform.position.z < -5000f);
			float x = gm.mainCamera.transform.position.x;
			Start.Run("drag 640 360 600 360");
			Assert.True(gm.mainCamera.transform.position.x > x + 50f, "dragging left moves the camera right");
			Start.Run("wait 2s");
			Assert.True(gm.mainCamera.transform.position.x > x + 50f, "the pan holds");
			Start.Run(Click(ws2));
			Assert.Equal(0, universe.TargetConstellationId);
			Assert.Equal(1, universe.TargetWorldSystemId);
			Assert.Equal(new Vector2(12f, 0f), UIManager.Instance.radarPOI.universePosition);
			Start.Run("button MapButton", "wait 1.2s");
			Assert.False(gm.isUniverseMapOpen);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(universe.constellations[0].gameObject.activeSelf);

			// teleport loads the target's scene (not additively) with the player at its spawn.
			Start.Run("key Escape", "type teleport", "wait 2s");
			Assert.Equal(new[] { "WorldSystem2" }, Scenes.Loaded().ToArray());
			Assert.False(gm.isLoadedLevelAdditive);
			Assert.Same(ws2, universe.GetCurrentWorldSystem());
			Assert.True(((Vector2)gm.player.transform.position - new Vector2(0f, 20f)).magnitude < 1f, "at the spawn: " + gm.player.transform.position);
		}

		// map_unlock detects the next constellation once; its world system (which reuses the home scene) can then be the target.
		[Fact]
		public void MapUnlockShowsTheNextConstellationAndItsSystemLoads()
		{
			Start.Boot();
			UniverseManager universe = UniverseManager.Instance;
			Start.Run("key Escape", "type map_unlock", "key Escape");
			Assert.True(universe.constellations[1].detected);
			Assert.True(UIManager.Instance.newMap.activeSelf);
			Start.Run("button MapButton", "wait 2s");
			Assert.True(universe.constellations[1].gameObject.activeSelf);
			Assert.False(UIManager.Instance.newMap.activeSelf);
			SceneController home = Object.FindObjectsOfType<SceneController>().Single(c => !c.dontDestroyOnLoad);
			Start.Run(Click(universe.constellations[1].worldSystems[0]), "button MapButton", "wait 1", "key Escape", "type teleport", "wait 2s");
			SceneController loaded = Object.FindObjectsOfType<SceneController>().Single(c => !c.dontDestroyOnLoad);
			Assert.NotSame(home, loaded);
			Assert.Equal("WorldSystem1", loaded.scene);
			Assert.Same(universe.constellations[1].worldSystems[0], universe.GetCurrentWorldSystem());
			Assert.Equal(new Vector2(1000f, 0f), universe.GetCurrentWorldSystemPosition());
		}
	}
}
