using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Host.Build;

namespace Host
{
	// Enemies: in the enemy system one enemy of each archetype and the buddy, placed around the planet
	// (counter-clockwise from the spawn at 90°): fixed caterpillar 184°, caterpillar 196°-214°, hanging spider 222°,
	// fixed chameleon 235°, spider 248°-268°, piranha plant 282°, a pool of water 296°-326° with a fish and a
	// jellyfish, chameleon 340°-358°, buddy 0°-12°, slug 20°-38°. An enemy's right is clockwise, so the fixed
	// shooters, which face right, aim at the player coming from the spawn.
	public static partial class Scenes
	{
		static partial void FurnishEnemies(WorldScene ws)
		{
			if (ws.index != 2) return;
			Walker(ws, "Slug", EnemyControl.Archetype.Slug, 20f, 38f, e => { e.health = 25f; e.repeatDamageFrequency = 0.5f; });
			Walker(ws, "Caterpillar", EnemyControl.Archetype.Caterpillar, 214f, 196f, e => e.runSpeed = 2.5f);
			Walker(ws, "Spider", EnemyControl.Archetype.Spider, 268f, 248f, e => e.runSpeed = 3f);
			Walker(ws, "Chameleon", EnemyControl.Archetype.Chameleon, 358f, 340f, e => { });
			Shooter(ws, "FixedCaterpillar", EnemyControl.Archetype.FixedCaterpillar, 184f);
			EnemyControl chameleon = Shooter(ws, "FixedChameleon", EnemyControl.Archetype.FixedChameleon, 235f);
			Tongue(chameleon);
			HangingSpider(ws, 222f);
			PiranhaPlant(ws, 282f);
			EnemyPool(ws, 296f, 326f, 3.5f);
			Swimmer(ws, "Fish", EnemyControl.Archetype.Fish, PathDefinition.ePathType.Polygon, new[] { 303f, 319f, 319f, 303f }, new[] { 1.2f, 1.2f, 2.4f, 2.4f });
			Swimmer(ws, "JellyFish", EnemyControl.Archetype.JellyFish, PathDefinition.ePathType.Bezier, new[] { 307f, 315f }, new[] { 1.6f, 2.6f });
			Buddy("Buddy", ws.root, 0f, 12f, 1.5f, 60f);
		}

		// An enemy as its prefab holds it: tag, layer, body collider and Rigidbody2D on the root, a sight trigger,
		// "frontCheck", the art with its Animator, materials (alive, dead) and empty spine lists.
		static EnemyControl Enemy(WorldScene ws, string name, EnemyControl.Archetype archetype, Vector2 at, float degrees, bool shooter, float sight)
		{
			GameObject go = Stand(name, ws.root, at, degrees, "Enemy", Enemies);
			Add<Rigidbody2D>(go, r => { r.gravityScale = 0f; r.freezeRotation = true; });
			// The pivot sits 1 above the ground (see Walker).
			Add<CircleCollider2D>(go, c => { c.radius = 0.6f; c.offset = new Vector2(0f, -0.4f); });
			// The sight trigger is on a child off the "Enemies" layer: its trigger messages reach EnemyControl through the
			// body, and a player falling inside it is no stomp (PlayerControl's stomp overlaps that layer, triggers too).
			Add<CircleCollider2D>(Obj("Sight", go.transform), c => { c.radius = sight; c.isTrigger = true; });
			Obj("frontCheck", go.transform, 0.8f, 0f);
			Material[] materials = { Material(name), Material(name + "Dead") };
			GameObject art = Obj("Art", go.transform);
			Add<SpriteRenderer>(art, r => { r.sharedMaterial = materials[0]; r.sprite = Sprite(); });
			Add<Animator>(art, a => a.runtimeAnimatorController = Animations.Enemy(shooter));
			art.AddComponent<AnimEventListener>();
			return Add<EnemyControl>(go, e =>
			{
				e.archetype = archetype;
				e.materials = materials;
				e.facing = EnemyControl.Facing.Right;
				e.spineIK = new Transform[0];
				e.snapSpineIK = new SnapSpineIK[0];
			});
		}

		static PathDefinition EnemyPath(string name, Transform parent, PathDefinition.ePathType type, IEnumerable<Vector2> points)
		{
			GameObject go = Obj(name, parent);
			var nodes = new List<Transform>();
			foreach (Vector2 p in points)
			{
				GameObject node = Obj("Node" + nodes.Count, go.transform);
				node.transform.position = p;
				nodes.Add(node.transform);
			}
			return Add<PathDefinition>(go, p => { p.pathType = type; p.nodes = nodes.ToArray(); });
		}

		// A walker patrols a line path between two angles, starting halfway, and bites what it sees in front. Its pivot
		// sits 1 above the ground, where its sight ray to the player's feet clears the planet's curve for some 6 units.
		static EnemyControl Walker(WorldScene ws, string name, EnemyControl.Archetype archetype, float from, float to, System.Action<EnemyControl> init)
		{
			float mid = (from + to) / 2f;
			EnemyControl e = Enemy(ws, name, archetype, Surface(mid, 1f), mid, false, 5f);
			e.path = EnemyPath(name + "Path", ws.root, PathDefinition.ePathType.Line, new[] { Surface(from, 1f), Surface(to, 1f) });
			e.idleTime = 1f;
			e.moveForce = 60f;
			init(e);
			return e;
		}

		// A fixed shooter: a kinematic body that fires its Gun on the attack's "Shoot" event, every few seconds.
		static EnemyControl Shooter(WorldScene ws, string name, EnemyControl.Archetype archetype, float degrees)
		{
			EnemyControl e = Enemy(ws, name, archetype, Surface(degrees, 1f), degrees, true, 4f);
			e.GetComponent<Rigidbody2D>().isKinematic = true;
			e.idleTime = 1.5f;
			e.attackTime = 1.5f;
			GameObject gun = Obj("Gun", e.transform, 0.7f, 0f);
			Add<Gun>(gun, g => { g.rocket = EnemyShot(name + "Shot"); g.speed = 8f; g.audioEvent = ""; });
			return e;
		}

		// A shot that falls a little (Projectile pulls it along the shooter's down), hurts the player once and is gone,
		// or is gone after 3 s.
		static Rigidbody2D EnemyShot(string name)
		{
			GameObject go = Prefab(name, "Bullet", Projectiles);
			Add<CircleCollider2D>(go, c => { c.radius = 0.3f; c.isTrigger = true; });
			var body = Add<Rigidbody2D>(go, r => r.gravityScale = 0.25f);
			Add<Projectile>(go, p => { p.damageAmount = 10; p.destroyDelay = 0f; });
			Add<Destroyer>(go, d => { d.destroyOnEnable = true; d.destroyDelay = 3f; });
			return body;
		}

		// The chameleon's tongue: a platform (a body of its own, so standing on it does not hurt) from the mouth to
		// the tongue's bone, and the damaging tip on the chameleon's body.
		static void Tongue(EnemyControl chameleon)
		{
			Transform t = chameleon.transform;
			GameObject bone = Obj("TongueBone", t.Find("Art"), 2.5f, 0.4f);
			GameObject platform = Obj("TonguePlatform", t, 0f, 0.4f, "Platform", Terrain);
			Add<Rigidbody2D>(platform, r => { r.isKinematic = true; r.gravityScale = 0f; });
			var box = Add<BoxCollider2D>(platform, c => c.size = new Vector2(2.5f, 0.2f));
			var tip = Add<CircleCollider2D>(Obj("TongueTip", t, 2.5f, 0.7f), c => c.radius = 0.25f);
			GameObject sprite = Obj("TongueSprite", t, 2.5f, 0.8f);
			Add<SpriteRenderer>(sprite, r => r.sprite = Sprite());
			Add<ChameleonScript>(t.gameObject, s =>
			{
				s.scriptConfig = ScriptableObject.CreateInstance<EnemyScriptConfig>();
				s.enemyControl = chameleon;
				s.tonguePlatformCollider = box;
				s.tongueDamageCollider = tip;
				s.tongueDamageSprite = sprite.transform;
				s.tongueBone = bone.transform;
			});
		}

		// A spider hanging on its thread from an anchor 8 above the ground: the thread (a DistanceJoint2D on the
		// anchor) shortens by 2 and lengthens again in turn. The engine's gravity pulls it, so it hangs world-down.
		static void HangingSpider(WorldScene ws, float degrees)
		{
			Vector2 top = Surface(degrees, 8f);
			EnemyControl e = Enemy(ws, "FixedSpider", EnemyControl.Archetype.FixedSpider, top + Vector2.down * 4f, 90f, false, 2f);
			GameObject anchor = Obj("SpiderAnchor", ws.root, top.x, top.y);
			Add<Rigidbody2D>(anchor, r => { r.isKinematic = true; r.gravityScale = 0f; });
			Add<DistanceJoint2D>(anchor, j => j.connectedBody = e.GetComponent<Rigidbody2D>());
			Add<LineRenderer>(anchor, l => { l.useWorldSpace = false; l.positionCount = 2; });
			Add<SpiderScript>(e.gameObject, s =>
			{
				s.scriptConfig = ScriptableObject.CreateInstance<SpiderScriptConfig>();
				s.enemyControl = e;
				s.anchor = anchor.transform;
				s.anchorMoveDistance = 2f;
				s.anchorSynchros = new[]
				{
					new SpiderScript.AnchorSynchro { synchroTime = 1f, anchorMoveState = SpiderScript.AnchorMoveState.IdleDown },
					new SpiderScript.AnchorSynchro { synchroTime = 1.5f, anchorMoveState = SpiderScript.AnchorMoveState.MoveUp },
					new SpiderScript.AnchorSynchro { synchroTime = 1f, anchorMoveState = SpiderScript.AnchorMoveState.IdleUp },
					new SpiderScript.AnchorSynchro { synchroTime = 1.5f, anchorMoveState = SpiderScript.AnchorMoveState.MoveDown },
				};
			});
		}

		// A plant on a 4 high stem: it sees all around from its head, aims (attackDirX/Y) and bites again while the
		// player stays within reach. Its head collider follows the head bone (SnapSpineIK).
		static void PiranhaPlant(WorldScene ws, float degrees)
		{
			EnemyControl e = Enemy(ws, "PiranhaPlant", EnemyControl.Archetype.PiranhaPlant, Surface(degrees, 1f), degrees, false, 6f);
			e.GetComponent<Rigidbody2D>().isKinematic = true;
			e.attackDistance = 6f;
			GameObject head = Obj("Head", e.transform.Find("Art"), 0f, 3.5f);
			var headCollider = Add<CircleCollider2D>(e.gameObject, c => c.radius = 0.8f);
			e.spineIK = new[] { head.transform };
			e.snapSpineIK = new[] { new SnapSpineIK { collider = headCollider, spineIndex = 0 } };
		}

		static void Swimmer(WorldScene ws, string name, EnemyControl.Archetype archetype, PathDefinition.ePathType type, float[] degrees, float[] heights)
		{
			EnemyControl e = Enemy(ws, name, archetype, Surface(degrees[0], heights[0]), degrees[0], false, 1f);
			e.path = EnemyPath(name + "Path", ws.root, type, degrees.Select((d, i) => Surface(d, heights[i])));
			e.maxSpeed = 1.5f;
			e.moveForce = 40f;
			CircleCollider2D body = e.GetComponent<CircleCollider2D>();
			body.radius = 0.4f;
			body.offset = Vector2.zero;
		}

		// A pool of water on the surface between two angles: shallow at its edges, `depth` deep over its middle third.
		static void EnemyPool(WorldScene ws, float from, float to, float depth)
		{
			var line = new Vector2[7];
			var ups = new Vector2[7];
			for (int i = 0; i < line.Length; i++)
			{
				float a = Mathf.Lerp(to, from, i / 6f);
				line[i] = PoolBottom(a, from, to, depth);
				ups[i] = PoolBottom(a - 0.1f, from, to, depth) - line[i];
			}
			Water(ws, (from + to) / 2f, line, ups, 0.5f, depth + 0.5f);
		}

		// The line the pool's surface rests on, `depth` + 0.5 above it: 0.3 above the ground at the edges, rising
		// smoothly to depth over the middle third.
		static Vector2 PoolBottom(float degrees, float from, float to, float depth)
		{
			float s = Mathf.Clamp01(Mathf.Min(degrees - from, to - degrees) / ((to - from) / 3f));
			s = s * s * (3f - 2f * s);
			return Surface(degrees, 0.3f + (depth - 0.3f) * s - depth - 0.5f);
		}

		// A buddy walks its line path between two angles (once the player is away), on the planet's gravity.
		static BuddyControl Buddy(string name, Transform parent, float from, float to, float maxSpeed, float moveForce)
		{
			GameObject go = Stand(name, parent, Surface(from, 1f), from);
			Add<Rigidbody2D>(go, r => { r.gravityScale = 0f; r.freezeRotation = true; });
			Add<CircleCollider2D>(go, c => { c.radius = 0.4f; c.offset = new Vector2(0f, -0.6f); });
			Material material = Material(name);
			GameObject art = Obj("Art", go.transform);
			Add<SpriteRenderer>(art, r => { r.sharedMaterial = material; r.sprite = Sprite(); });
			Add<Animator>(art, a => a.runtimeAnimatorController = Animations.Buddy());
			art.AddComponent<AnimEventListener>();
			return Add<BuddyControl>(go, b =>
			{
				b.path = EnemyPath(name + "Path", parent, PathDefinition.ePathType.Line, new[] { Surface(from, 1f), Surface(to, 1f) });
				b.materials = new[] { material };
				b.facing = BuddyControl.Facing.Left;
				b.maxSpeed = maxSpeed;
				b.moveForce = moveForce;
			});
		}

		// The status block: each enemy's archetype, state and angle on the planet (the hanging spider its thread's
		// length), and the buddy's.
		public static string EnemiesStatus()
		{
			var enemies = Object.FindObjectsOfType<EnemyControl>();
			BuddyControl buddy = Object.FindObjectOfType<BuddyControl>();
			if (enemies.Length == 0 && buddy == null) return "";
			var parts = enemies.Select(e =>
			{
				SpiderScript spider = e.GetComponent<SpiderScript>();
				DistanceJoint2D thread = spider != null && spider.anchor != null ? spider.anchor.GetComponent<DistanceJoint2D>() : null;
				return e.archetype + ":" + e.state + (thread != null ? "~" + HostGame.F(thread.distance) : "@" + EnemyAngle(e.transform));
			});
			return " enemies=[" + string.Join(",", parts) + "]" + (buddy != null ? " buddy=" + buddy.state + "@" + EnemyAngle(buddy.transform) : "");
		}

		static int EnemyAngle(Transform t)
		{
			return Mathf.RoundToInt(Degrees(t.position));
		}
	}
}
