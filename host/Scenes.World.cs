using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		// A world-system scene: its SceneController at the root, spawn points and a planet.
		static void WorldSystem(string name, int index)
		{
			GameObject root = Obj(name);
			var scene = Add<SceneController>(root, c => { c.scene = name; c.teleportPipes = new TeleportPipe[0]; });
			Spawns(scene);
			World world = Planet("Planet", root.transform, 0f, 0f, Circle(20f, 48));
			var ws = new WorldScene { index = index, root = root.transform, planet = world, scene = scene };
			ws.saved.Add(Id(world.gameObject, Guid(index, 1), ObjectUniqueID.SerializableFlags.None));
			FurnishHealth(ws);
			FurnishPlanet(ws);
			FurnishEnemies(ws);
			FurnishMechanics(ws);
			FurnishWater(ws);
			FurnishScenery(ws);
			FurnishIntro(ws);
			FurnishThrowing(ws);
			scene.savedObjects = ws.saved.ToArray();
		}

		// The player's spawn above the top of the planet and the lander's beside it.
		static void Spawns(SceneController scene)
		{
			GameObject spawn = Obj("PlayerSpawn", scene.transform, 0f, 20.6f);
			GameObject landerSpawn = Obj("LanderSpawn", scene.transform, 7f, 19.4f);
			landerSpawn.transform.rotation = Quaternion.Euler(0f, 0f, -20f);
			scene.playerSpawnPoints = new[] { spawn.transform };
			scene.landerSpawnPoints = new[] { landerSpawn.transform };
		}

		// A point on a planet's surface (radius 20 around the origin) at an angle in degrees, lifted by height.
		public static Vector2 Surface(float degrees, float height = 0f)
		{
			float a = degrees * Mathf.Deg2Rad;
			return new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * (20f + height);
		}

		// The angle in degrees (0 to 360) of a point round the origin.
		public static float Degrees(Vector2 p)
		{
			return Mathf.Repeat(Mathf.Atan2(p.y, p.x) * Mathf.Rad2Deg, 360f);
		}

		// A world-system scene as the Furnish methods fill it: index 1 is the home system, 2 the one with enemies.
		public class WorldScene
		{
			public int index;
			public Transform root;
			public World planet;
			public SceneController scene;
			public List<ObjectUniqueID> saved = new List<ObjectUniqueID>();
			public int nextId = 2;

			public ObjectUniqueID Save(GameObject go, ObjectUniqueID.SerializableFlags flags = ObjectUniqueID.SerializableFlags.Transform | ObjectUniqueID.SerializableFlags.ActiveSelf)
			{
				ObjectUniqueID id = Id(go, Guid(index, nextId++), flags);
				saved.Add(id);
				return id;
			}

			// An object standing on the planet at an angle, its up pointing away from the centre.
			public GameObject Upright(string name, float degrees, float height)
			{
				return Stand(name, root, Surface(degrees, height), degrees);
			}
		}

		static partial void FurnishHealth(WorldScene ws);
		static partial void FurnishPlanet(WorldScene ws);
		static partial void FurnishEnemies(WorldScene ws);
		static partial void FurnishMechanics(WorldScene ws);
		static partial void FurnishWater(WorldScene ws);
		static partial void FurnishScenery(WorldScene ws);
		static partial void FurnishIntro(WorldScene ws);
		static partial void FurnishThrowing(WorldScene ws);

		// A planet: PolygonWorld + World from its outline, with its gravity zone; baked once awake.
		public static World Planet(string name, Transform parent, float x, float y, Vector2[] outline)
		{
			GameObject go = Obj(name, parent, x, y, "Ground", Terrain);
			Add<MeshFilter>(go, f => f.sharedMesh = new Mesh());
			Add<MeshRenderer>(go, r => r.sharedMaterials = new[] { Material("Ground"), Material("Grass") });
			go.AddComponent<PolygonCollider2D>();
			Add<PolygonWorld>(go, p => p.polygonDatas = new List<PolygonData> { new PolygonData { points = outline.ToList() } });
			GameObject zone = Obj("LocalGravity", go.transform, 0f, 0f, null, LocalGravityLayer);
			Add<PolygonCollider2D>(zone, c => c.isTrigger = true);
			zone.AddComponent<MeshFilter>();
			var gravity = Add<LocalGravity>(zone, g => { g.priority = 0; g.gravity = Vector3.zero; });
			World world = Add<World>(go, w =>
			{
				w.grasslandMap = new GrasslandMap();
				w.bubbleAreas = new List<BubbleArea>();
				w.plants = new AnimateSpawn[0];
				w.items = new AnimateSpawn[0];
				w.onGrasslandFilled = new World.GrasslandFilledEvent();
				w.grasslandMesh = go.GetComponent<MeshFilter>();
				w.localGravityArea = gravity;
				w.bubbleAnimationCurve = Curve(0f, 1f);
			});
			AfterAwake(go, () =>
			{
				go.GetComponent<PolygonWorld>().UpdateWorld();
				world.grasslandCount = world.grasslandMap.Count;
			});
			return world;
		}
	}
}
