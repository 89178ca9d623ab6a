using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void BootLoadsTheSpawnSystemWithThePlayerStandingAndAgainFromTheSavesItLeft()
		{
			// Boot returns the save folder path, which the second boot below reuses.
			string saves = Start.Boot();
			AssertStandingAtHome();
			// A level load writes the saves.
			Start.Run("key Escape", "type load 1", "key Escape", "wait 3s");
			Assert.True(File.Exists(Path.Combine(saves, "save_games", "Preload.sav")));
			Assert.True(File.Exists(Path.Combine(saves, "save_games", "WorldSystem1.sav")));
			// Booting again with the folder from the first run must restore the same standing
			// state from the saves written above.
			Start.Boot(saves);
			AssertStandingAtHome();
		}

		[Fact]
		public void APlayerDroppedAboveThePlanetFallsUnderItsGravityAndRestsOnIt()
		{
			Start.Boot();
			PlayerControl player = GameManager.Instance.player;
			// Detaching from the parent puts the position below in world space; the helper later
			// requires the parent to be "Planet" again after landing.
			player.transform.parent = null;
			// The drop starts 8 units above the resting distance of about 20 checked in
			// AssertStandingAtHome.
			player.transform.position = new Vector3(0f, 28f, 0f);
			Start.Run("wait 10");
			// The player must have moved down from 28 but not yet reached the surface near 20.
			Assert.InRange(player.transform.position.y, 21f, 27.9f);
			Start.Run("wait 3s");
			AssertStandingAtHome();
			Assert.True(player.GetComponent<Rigidbody2D>().velocity.magnitude < 0.5f);
		}

		static void AssertStandingAtHome()
		{
			Assert.Equal(new[] { "WorldSystem1" }, Scenes.Loaded().ToArray());
			PlayerControl player = GameManager.Instance.player;
			Vector2 at = player.transform.position;
			// Distance from the world origin, where the planet's centre is assumed to be, must be
			// about one resting radius.
			Assert.InRange(at.magnitude, 19.9f, 20.6f);
			// The player must be within 5 degrees of straight up, at the top of the planet.
			Assert.InRange(Vector2.Angle(at, Vector2.up), 0f, 5f);
			Assert.Equal(PlayerControl.State.Idle, player.state);
			Assert.Equal("Planet", player.transform.parent.name);
			Assert.Equal(GameManager.Instance.life.ToString(), UIManager.Instance.lives.text);
			Assert.Equal(player.GetComponent<PlayerHealth>().health.ToString(), UIManager.Instance.bubbles.text);
			Assert.Equal("100", UIManager.Instance.bubbles.text);
		}
	}
}
