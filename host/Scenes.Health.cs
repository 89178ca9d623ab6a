using UnityEngine;
using static Host.Build;

namespace Host
{
	// Health: bubble pickups the player walks into, and a patch of damaging ground.
	public static partial class Scenes
	{
		public const int DamagingGround = 28;

		static partial void FurnishHealth(WorldScene ws)
		{
			if (ws.index != 1)
				return;
			// Bubble pickups as a scene holds them, no pool behind them.
			foreach (float degrees in new[] { 104f, 110f, 116f })
				BubblePickupAt(ws, degrees, 5);
			// Thorny ground from 232° to 248°: a band sunk into the surface, raised 0.15 in the middle, ramped at both ends.
			GameObject thorns = Obj("DamageZone", ws.root, 0f, 0f, "Ground", DamagingGround);
			var outline = new Vector2[20];
			for (int i = 0; i < 10; i++)
			{
				float degrees = 232f + 16f * i / 9f;
				outline[i] = Surface(degrees, i == 0 || i == 9 ? -0.05f : 0.15f);
				outline[19 - i] = Surface(degrees, -0.5f);
			}
			Add<PolygonCollider2D>(thorns, c => c.points = outline);
			Add<MeshFilter>(thorns, f => f.sharedMesh = new Mesh());
			Add<MeshRenderer>(thorns, r => r.sharedMaterial = Material("Thorns"));
			Add<DamageZone>(thorns, d => d.damage = 10);
		}

		static void BubblePickupAt(WorldScene ws, float degrees, int healthBonus)
		{
			Vector2 at = Surface(degrees, 0.8f);
			GameObject go = Obj("BubblePickup", ws.root, at.x, at.y);
			Add<SpriteRenderer>(go, r => r.sprite = Sprite());
			Bubble(go, Animations.Pop(false), healthBonus);
		}

		// A bubble pickup: trigger circle, floating body, pop animation (off until it pops), Destroyer.
		static BubblePickup Bubble(GameObject go, AnimatorController pop, int healthBonus)
		{
			Add<CircleCollider2D>(go, c => { c.radius = 0.5f; c.isTrigger = true; });
			Add<Rigidbody2D>(go, r => r.gravityScale = 0f);
			Add<Animator>(go, a => { a.runtimeAnimatorController = pop; a.enabled = false; });
			go.AddComponent<Destroyer>();
			return Add<BubblePickup>(go, b => b.healthBonus = healthBonus);
		}
	}
}
