using System.Collections;
using System.Linq;
using UnityEngine;
using static Host.Build;

namespace Host
{
	// Throwing: in the home system, between 300° and 340°, a caterpillar to throw bubbles at (322°-338°) and
	// a vent (ProjectileSpawner, 302°) puffing bubbles that hop, settle (the player may pick them up) and pop.
	public static partial class Scenes
	{
		const int BubbleColliders = 16;

		static partial void FurnishThrowing(WorldScene ws)
		{
			if (ws.index != 1) return;
			Walker(ws, "Caterpillar", EnemyControl.Archetype.Caterpillar, 338f, 322f, e => e.runSpeed = 2.5f);

			GameObject vent = ws.Upright("BubbleVent", 302f, 0.5f);
			Add<SpriteRenderer>(vent, r => r.sprite = Sprite());
			Add<ProjectileSpawner>(vent, s =>
			{
				s.projectiles = new[] { MakeProjectile("VentBubble") };
				s.spawnDelay = 2f;
				s.spawnTime = 3f;
				s.spawnLimit = 2;
				s.speed = 3f;
				s.localGravity = ws.planet.localGravityArea;
			});
		}

		// For the status line: each live projectile (with the enemy it holds) and the objects each pool keeps.
		public static string ThrowingStatus()
		{
			var shots = Object.FindObjectsOfType<Projectile>().Select(p =>
			{
				EnemyControl held = p.GetComponentInChildren<EnemyControl>();
				return HostGame.V(p.transform.position) + (held != null ? "+" + held.name : "");
			}).ToList();
			string s = shots.Count > 0 ? " shots=[" + string.Join(",", shots) + "]" : "";
			ObjectPoolManager pools = Object.FindObjectOfType<ObjectPoolManager>();
			if (pools != null && pools.bubblePickupPool.objectPool != null)
				s += " pooled=" + Stored(pools.bubblePickupPool.objectPool) + "/" + Stored(pools.healthBubblePool.objectPool);
			return s;
		}

		static int Stored(object pool)
		{
			return ((ICollection)Get(pool, "objectStack")).Count;
		}
	}
}
