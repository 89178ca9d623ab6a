using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Throwing bubbles: the player's Gun, the bubble projectile, capture, and the pools.
	public class ThrowingTests
	{
		static PlayerControl Player { get { return GameManager.Instance.player; } }

		static Projectile[] Thrown()
		{
			return Object.FindObjectsOfType<Projectile>().Where(p => p.name == "BubbleProjectile(Clone)").ToArray();
		}

		static void RunRightUntil(float degrees)
		{
			for (int i = 0; i < 600 && !(Scenes.Degrees(Player.transform.position) <= degrees && Scenes.Degrees(Player.transform.position) > 300f); i++)
				Start.Run("wait 1");
		}

		static bool Within(float seconds, System.Func<bool> done)
		{
			for (float end = Time.unscaledTime + seconds; Time.unscaledTime < end && !done(); )
				Start.Run("wait 1");
			return done();
		}

		[Fact]
		public void AThrowCostsABubbleCapturesTheCaterpillarFliesOffAndPopsAndNeedsTwoBubbles()
		{
			Start.Boot();
			// Round the planet clockwise, hopping the block at 341°, to stand before the caterpillar (322°-338°).
			EnemyControl caterpillar = Object.FindObjectOfType<EnemyControl>();
			Start.Run("press right");
			RunRightUntil(351f);
			// Before the block, wait for the caterpillar to walk off toward 322° so the hop does not land on it.
			Start.Run("release right");
			Within(8f, () => Scenes.Degrees(caterpillar.transform.position) < 328f);
			Start.Run("press right", "press jump", "wait 0.3s", "release jump");
			RunRightUntil(342f);
			Start.Run("release right", "wait 0.5s");
			Within(8f, () => Mathf.DeltaAngle(Scenes.Degrees(caterpillar.transform.position), Scenes.Degrees(Player.transform.position)) < 10f);
			Start.Run("tap throw");
			Assert.Equal("99", UIManager.Instance.bubbles.text);
			Projectile bubble = Assert.Single(Thrown());
			Assert.True(Within(1f, () => caterpillar.transform.parent == bubble.transform));
			Assert.Equal(EnemyControl.State.Dead, caterpillar.state);
			Assert.True(Within(5f, () => caterpillar.transform.parent == null));
			Assert.True(Within(3f, () => caterpillar == null && bubble == null));

			// A few steps on the ground: the player falls back on the planet's gravity after the column's.
			Start.Run("press right", "wait 0.5s", "release right", "wait 0.5s", "tap throw");
			Assert.Equal("98", UIManager.Instance.bubbles.text);
			bubble = Assert.Single(Thrown());
			Start.Run("wait 0.2s");
			Assert.True(Vector2.Distance(bubble.transform.position, Player.transform.position) > 2f);
			Assert.True(Within(15f, () => bubble == null));

			PlayerHealth health = Player.GetComponent<PlayerHealth>();
			health.health = 1;
			health.UpdateHealthBar();
			Start.Run("tap throw", "wait 0.2s");
			Assert.Equal("1", UIManager.Instance.bubbles.text);
			Assert.Empty(Thrown());
		}

		// A pooled bubble that pops is stored once: the pool hands out each of its objects once, all active.
		[Fact]
		public void APoppedHealthBubbleGoesBackToItsPoolOnce()
		{
			Start.Boot();
			ObjectPoolManager pools = ObjectPoolManager.Instance;
			var first = (Projectile)pools.Get(typeof(Projectile), false);
			first.transform.position = new Vector3(0f, 40f, 0f);
			Start.Run("wait 1s");
			Assert.False(first.gameObject.activeSelf);
			var handed = Enumerable.Range(0, 5).Select(i => (Projectile)pools.Get(typeof(Projectile), false)).ToList();
			Assert.Null(handed[4]);
			Assert.Contains(first, handed);
			Assert.Equal(4, handed.Take(4).Distinct().Count(p => p.gameObject.activeSelf));
		}

		// A bubble back from the pool keeps no ground from its last flight: launched in the gravity column it falls along
		// the column's pull.
		[Fact]
		public void ARelaunchedBubbleFallsAlongItsNewZone()
		{
			Start.Boot();
			ObjectPoolManager pools = ObjectPoolManager.Instance;
			LocalGravity surface = Object.FindObjectsOfType<LocalGravity>().First(g => g.gravity == Vector3.zero && g.transform.parent.name == "Planet");
			LocalGravity column = GameObject.Find("GravityColumn").GetComponent<LocalGravity>();
			var first = (Projectile)pools.Get(typeof(Projectile), false);
			first.transform.position = new Vector3(0f, 40f, 0f);
			first.Launch(surface, 0f, null);
			Assert.True(Within(10f, () => !first.gameObject.activeSelf));
			Projectile again = Enumerable.Range(0, 4).Select(i => (Projectile)pools.Get(typeof(Projectile), false)).First(p => p == first);
			again.transform.position = new Vector3(0f, 40f, 0f);
			again.Launch(column, 0f, null);
			Start.Run("wait 0.2s");
			Assert.InRange(Vector2.Angle(again.rigidBody2D.velocity, column.transform.TransformDirection(Vector3.down)), 0f, 5f);
		}

		// Anything pulled toward a planet's surface (projectiles, enemies, the buddy) follows the nearest point found
		// from the last one; round the home planet, whose outline runs clockwise, it is the true nearest point.
		[Fact]
		public void TheIncrementalNearestPointFollowsTheClockwisePlanet()
		{
			Start.Boot();
			Collider2D ground = GameObject.Find("Planet").GetComponent<PolygonCollider2D>();
			foreach (float height in new[] { 0.3f, 0.6f, 1f })
				for (float degrees = 0f; degrees < 360f; degrees += 5f)
				{
					int path, point;
					PhysicsHelper.GetNearestColliderPoint(ground, Scenes.Surface(degrees, height), out path, out point);
					Vector2 next = Scenes.Surface(degrees - 4f, height);
					Vector2 found = PhysicsHelper.GetNearestColliderPointFromPath(ground, next, ref path, ref point);
					Assert.Equal(0f, Vector2.Distance(found, PhysicsHelper.GetNearestColliderPoint(ground, next)), 2);
				}
		}

	}
}
