using System.Collections.Generic;
using System.Linq;
using TypeReferences;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		// Planets: the home planet's reward plants and items, a star, plants that bend and give bubbles,
		// a bubble spawner and a bomb crate. The planet itself is built by Planet() in Scenes.World.cs.
		static partial void FurnishPlanet(WorldScene ws)
		{
			if (ws.index != 1) return;
			World world = ws.planet;

			// What the world's achievement spawns: hidden until every grassland cell is flowered.
			var plants = new List<AnimateSpawn>();
			foreach (float a in new[] { 135f, 165f, 195f, 215f })
				plants.Add(Reward("RewardPlant", ws, a, 0f));
			world.plants = plants.ToArray();
			world.items = new[] { Reward("RewardItem", ws, 180f, 1f) };
			world.onGrasslandFilled.AddListener(() => Debug.Log("World " + world.name + ": grassland filled"));
			// The cells the achievement asks for, as the scene's author counts them once the planet is baked: those
			// with grass outside the water (15-45°) and the thorns (230-250°), which the player can't flower on foot.
			AfterAwake(world.gameObject, () =>
			{
				world.grasslandCount = 0;
				foreach (var cell in world.grasslandMap.Values)
				{
					foreach (var edge in cell.grasslandAreas)
					{
						float a = Degrees(edge.position);
						if ((a < 15f || a > 45f) && (a < 230f || a > 250f))
						{
							world.grasslandCount++;
							break;
						}
					}
				}
			});

			// A star to collect: it flies to the HUD and counts for this world system.
			GameObject star = ws.Upright("Star", 130f, 1.2f);
			Add<CircleCollider2D>(star, c => { c.radius = 0.6f; c.isTrigger = true; });
			GameObject starSprite = Obj("StarSprite", star.transform);
			Add<SpriteRenderer>(starSprite, r => r.sprite = Sprite());
			Add<OrbitControl>(starSprite, o => o.localAngularSpeed = new Vector3(0f, 90f, 0f));
			star.AddComponent<StarPickup>();
			ws.Save(star);

			// Foliage: a quad whose top vertices lean while the player passes through it.
			GameObject folliage = ws.Upright("Folliage", 148f, 0f);
			folliage.transform.localScale = new Vector3(2f, 2f, 1f);
			var quad = new Mesh();
			quad.vertices = new[] { new Vector3(-0.5f, 0f), new Vector3(0.5f, 1f), new Vector3(0.5f, 0f), new Vector3(-0.5f, 1f) };
			quad.triangles = new[] { 0, 3, 1, 0, 1, 2 };
			Add<MeshFilter>(folliage, f => f.sharedMesh = quad);
			Add<MeshRenderer>(folliage, r => r.sharedMaterial = Material("Folliage"));
			Add<BoxCollider2D>(folliage, c => { c.size = new Vector2(1f, 1f); c.offset = new Vector2(0f, 0.5f); c.isTrigger = true; });
			Add<Folliage>(folliage, f => f.spring = new PhysicsHelper.Spring());

			// A flower whose stem sways and bends, and that blows a bubble when touched.
			GameObject flower = ws.Upright("FlowerPlant", 158f, 0f);
			Add<BoxCollider2D>(flower, c => { c.size = new Vector2(1f, 2f); c.offset = new Vector2(0f, 1f); c.isTrigger = true; });
			GameObject stem = Obj("Stem", flower.transform);
			Add<SpriteRenderer>(stem, r => r.sprite = Sprite());
			var sway = Add<AnimateTransform>(stem, t =>
			{
				t.scaleAnimation = new AnimationCurve();
				t.rotateAnimation = Curve(0f, 0f);
				t.rotationAxis = Vector3.forward;
			});
			Add<FlowerPlant>(flower, f => { f.spring = new PhysicsHelper.Spring(); f.animateTransform = sway; f.spawnerPosition = new Vector3(0f, 2f, 0f); });

			// A tree of three bones that bends and showers a ring of bubbles.
			GameObject tree = ws.Upright("TreePlant", 170f, 0f);
			Add<BoxCollider2D>(tree, c => { c.size = new Vector2(1.5f, 6f); c.offset = new Vector2(0f, 3f); c.isTrigger = true; });
			var bones = new Transform[3];
			Transform parent = tree.transform;
			for (int i = 0; i < bones.Length; i++)
			{
				GameObject bone = Obj("Bone" + i, parent, 0f, i == 0 ? 0f : 2.5f);
				Add<SpriteRenderer>(bone, r => r.sprite = Sprite());
				bones[i] = bone.transform;
				parent = bone.transform;
			}
			Add<TreePlant>(tree, t => { t.spring = new PhysicsHelper.Spring(); t.bones = bones; t.bendFactor = new[] { 0.3f, 0.6f, 1f }; });

			// A spawner that keeps between one and three bubbles coming from the bubble pool.
			GameObject spawner = ws.Upright("BubbleSpawner", 200f, 3f);
			var config = ScriptableObject.CreateInstance<BubbleSpawnerScriptConfig>();
			config.name = "BubbleSpawnerScript";
			Add<Spawner>(spawner, s =>
			{
				s.spawnMaxLimit = 3;
				s.spawnMinLimit = 1;
				s.spawnTime = 2f;
				s.spawnDelay = 1f;
				s.prefabs = new GameObject[0];
				s.objectPoolType = new ClassTypeReference(typeof(BubblePickup));
				s.spawnerScriptConfig = config;
			});

			// The bomb crate (legacy sample): a parachute root with the crate under it. Picking the crate up destroys
			// its root, so the crate is a root of its own, hovering clear of the ground; it leaves with the scene.
			GameObject crateRoot = Stand("BombCrate", null, Surface(220f, 1.6f), 220f);
			crateRoot.AddComponent<Animator>();
			GameObject crate = Obj("Crate", crateRoot.transform, 0f, 0f, "BombPickup");
			Add<CircleCollider2D>(crate, c => { c.radius = 0.5f; c.isTrigger = true; });
			Add<SpriteRenderer>(crate, r => r.sprite = Sprite());
			crate.AddComponent<BombPickup>();
			Add<Bomb>(crate, b => b.explosion = Explosion());
			Add<SceneMember>(Obj("BombCrateAnchor", ws.root), m => m.member = crateRoot);
		}

		static AnimateSpawn Reward(string name, WorldScene ws, float degrees, float height)
		{
			GameObject go = ws.Upright(name, degrees, height);
			Add<SpriteRenderer>(go, r => r.sprite = Sprite());
			var spawn = Add<AnimateSpawn>(go, s => { s.spawnAnimation = Curve(0f, 1f); s.onSpawnFinished = new AnimateSpawn.SpawnFinishedEvent(); });
			go.SetActive(false);
			return spawn;
		}

		// For the status line: the planet's flowered cells of those the achievement asks for, the bubbles its flowered
		// cells hold out, once achieved how many plants and items spawned; the world system's stars; each plant
		// ("bent" while it leans, then the bubbles it gave that are still about); each spawner's objects; the bombs.
		public static string PlanetStatus()
		{
			string s = "";
			World world = Object.FindObjectsOfType<World>().FirstOrDefault(w => w.name == "Planet");
			if (world != null)
			{
				s += " flowers=" + world.areaCount + "/" + world.grasslandCount + " cellBubbles=" + world.bubbleAreas.Count(a => a.bubble != null && a.bubble.activeSelf);
				if (world.worldAchievement)
					s += " achieved spawned=" + world.plants.Concat(world.items).Count(a => a.gameObject.activeSelf);
			}
			WorldSystem system = UniverseManager.Instance != null ? UniverseManager.Instance.GetCurrentWorldSystem() : null;
			if (system != null)
				s += " systemStars=" + system.stars;
			var parts = new List<string>();
			foreach (MonoBehaviour p in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b is Folliage || b is FlowerPlant || b is TreePlant))
			{
				bool bent = p is Folliage ? Mathf.Abs(p.GetComponent<MeshFilter>().sharedMesh.vertices[1].x - 0.5f) > 0.01f
					: p is FlowerPlant ? Quaternion.Angle(((FlowerPlant)p).animateTransform.transform.localRotation, Quaternion.identity) > 0.5f
					: ((TreePlant)p).bones.Any(b => Quaternion.Angle(b.localRotation, Quaternion.identity) > 0.5f);
				int given = p.GetComponentsInChildren<BubblePickup>().Length;
				parts.Add(p.name + (bent ? " bent" : "") + (given > 0 ? " " + given : ""));
			}
			if (parts.Count > 0)
				s += " plants=[" + string.Join(",", parts) + "]";
			foreach (Spawner spawner in Object.FindObjectsOfType<Spawner>())
				s += " " + spawner.name + "=" + ((List<GameObject>)Get(spawner, "spawnedObjects")).Count(o => o != null && o.activeSelf);
			LayBombs bombs = GameManager.Instance != null && GameManager.Instance.player != null ? GameManager.Instance.player.GetComponent<LayBombs>() : null;
			if (bombs != null && bombs.bombCount > 0)
				s += " bombs=" + bombs.bombCount;
			return s;
		}

		static GameObject Explosion()
		{
			GameObject go = Prefab("Explosion");
			Add<Destroyer>(go, d => { d.destroyOnEnable = true; d.destroyDelay = 1f; });
			return go;
		}
	}

	// A root object that belongs to a scene: it goes when the scene's root does (GameManager destroys a system's
	// root when another is loaded additively).
	public class SceneMember : MonoBehaviour
	{
		public GameObject member;

		void OnDestroy()
		{
			if (member != null) Destroy(member);
		}
	}
}
