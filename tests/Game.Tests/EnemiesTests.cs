using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Enemies and the buddy in WorldSystem2: patrols, sight, bites, shots, stuns and deaths.
	public class EnemiesTests
	{
		static void LoadEnemySystem()
		{
			Start.Boot();
			Start.Run("key Escape", "type load 2", "key Escape", "wait 1s");
			Assert.Equal(new[] { "WorldSystem2" }, Scenes.Loaded().ToArray());
		}

		static EnemyControl Enemy(string name)
		{
			return Object.FindObjectsOfType<EnemyControl>().FirstOrDefault(e => e.name == name);
		}

		static int Bubbles { get { return int.Parse(UIManager.Instance.bubbles.text); } }

		// Runs `seconds` in steps of 5 frames, calling `each` after every step; returns the enemy's states in order.
		static List<EnemyControl.State> Watch(EnemyControl enemy, float seconds, System.Action each = null)
		{
			var states = new List<EnemyControl.State> { enemy.state };
			for (int i = 0; i < seconds * 12; i++)
			{
				Start.Run("wait 5");
				if (enemy != null && enemy.state != states.Last()) states.Add(enemy.state);
				if (each != null) each();
			}
			return states;
		}

		static void Hit(EnemyControl enemy, int amount, DamageEvent.DamageType type = DamageEvent.DamageType.Undefined)
		{
			Messenger.Send<DamageEvent>(enemy.gameObject, "Damage", new DamageEvent { damageAmount = amount, damageType = type, damageSender = GameManager.Instance.player.gameObject });
		}

		// The player stands beyond the slug's patrol: it sees the player, runs up and bites, then searches and walks
		// again once the player has gone. Meanwhile the spider's thread cycles, the swimmers and the buddy move.
		[Fact]
		public void TheSlugHuntsBitesAndGivesUpWhileTheOthersGoOnMoving()
		{
			LoadEnemySystem();
			EnemyControl slug = Enemy("Slug"), fish = Enemy("Fish"), jelly = Enemy("JellyFish");
			BuddyControl buddy = Object.FindObjectOfType<BuddyControl>();
			DistanceJoint2D thread = Enemy("FixedSpider").GetComponent<SpiderScript>().anchor.GetComponent<DistanceJoint2D>();
			float threadMin = 9f, threadMax = 0f;
			var angles = new Dictionary<Component, List<float>> { { fish, new List<float>() }, { jelly, new List<float>() }, { buddy, new List<float>() } };
			System.Action sample = () =>
			{
				threadMin = Mathf.Min(threadMin, thread.distance);
				threadMax = Mathf.Max(threadMax, thread.distance);
				foreach (var a in angles) a.Value.Add(Scenes.Degrees(a.Key.transform.position));
			};

			Start.Place(46f);
			List<EnemyControl.State> hunt = Watch(slug, 8f, sample);
			Assert.Equal(new[] { EnemyControl.State.Walk, EnemyControl.State.Detect, EnemyControl.State.Run, EnemyControl.State.Attack }, hunt.Take(4));
			Assert.Equal(80, Bubbles);
			Assert.Contains("Slug:Attack@", HostGame.Status());

			Start.Place(120f);
			List<EnemyControl.State> search = Watch(slug, 9f, sample);
			Assert.Equal(new[] { EnemyControl.State.Search, EnemyControl.State.Walk }, search.SkipWhile(s => s != EnemyControl.State.Search));

			Assert.InRange(threadMin, 1.9f, 2.1f);
			Assert.InRange(threadMax, 3.9f, 4.1f);
			Assert.InRange(angles[fish].Max() - angles[fish].Min(), 12f, 18f);
			Assert.InRange(angles[jelly].Max() - angles[jelly].Min(), 9.5f, 12f);
			Assert.True(angles[fish].Concat(angles[jelly]).All(a => a > 296f && a < 326f), "the swimmers stay in the pool");
			List<float> walk = angles[buddy].Select(a => Mathf.DeltaAngle(0f, a)).ToList();
			Assert.InRange(walk.Max() - walk.Min(), 8f, 13f);
		}

		// The slug: a hit it survives stuns it (further hits are ignored while stunned, bubbles never hurt it), the stun
		// ends in Detect; a hit beyond its health kills it: Dead, then gone 2 s later. Other enemies die of one stomp.
		[Fact]
		public void HitsStunTheSlugAndKillWhenEnough()
		{
			LoadEnemySystem();
			EnemyControl slug = Enemy("Slug"), chameleon = Enemy("FixedChameleon");
			Hit(slug, 5, DamageEvent.DamageType.Bubble);
			Assert.Equal(25f, slug.health);
			Hit(slug, 10);
			Start.Run("wait 0.6s");
			Hit(slug, 10);
			Assert.Equal(EnemyControl.State.Stun, slug.state);
			Assert.Equal(15f, slug.health);
			Assert.Contains(EnemyControl.State.Detect, Watch(slug, 1.5f));

			Hit(chameleon, 10);
			Transform tongue = chameleon.GetComponent<ChameleonScript>().tonguePlatformCollider.transform;
			Start.Run("wait 0.5s");
			Assert.Equal(EnemyControl.State.Dead, chameleon.state);
			Assert.True(tongue == null, "the tongue platform goes with the chameleon");
			Start.Run("wait 0.5s");
			Hit(slug, 20);
			Start.Run("wait 1s");
			Assert.Equal(EnemyControl.State.Dead, slug.state);
			Start.Run("wait 1.1s");
			Assert.True(chameleon == null && slug == null, "dead enemies are destroyed after 2 s");
			Assert.DoesNotContain("Slug", HostGame.Status());
		}

		// A fixed shooter idles, then fires on its attack's "Shoot" events; its shots fly past other enemies and hurt the
		// player (10 each, at most one a second).
		[Fact]
		public void TheFixedChameleonsShotsHitThePlayer()
		{
			LoadEnemySystem();
			Start.Place(226f);
			List<EnemyControl.State> states = Watch(Enemy("FixedChameleon"), 6f);
			Assert.Equal(new[] { EnemyControl.State.Idle, EnemyControl.State.Attack, EnemyControl.State.Idle, EnemyControl.State.Attack }, states.Take(4));
			Assert.InRange(Bubbles, 50, 90);
			Assert.Equal(0, Bubbles % 10);
		}

		// The piranha plant sees all around from its head: it attacks while the player is within reach and goes back
		// to Idle once the player is out of it.
		[Fact]
		public void ThePiranhaPlantBitesWithinReachOnly()
		{
			LoadEnemySystem();
			EnemyControl plant = Enemy("PiranhaPlant");
			Start.Place(276f);
			Start.Run("wait 1s");
			Assert.Equal(EnemyControl.State.Attack, plant.state);
			Assert.NotEqual(0f, plant.GetComponentInChildren<Animator>().GetFloat("attackDirX"));
			Start.Place(298f);
			Assert.Contains(EnemyControl.State.Idle, Watch(plant, 2f));
		}
	}
}
