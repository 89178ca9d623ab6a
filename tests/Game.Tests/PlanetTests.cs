using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Planets: the home planet's flowering and achievement, its star, plants, spawner and bomb crate,
	// and the outline booleans and triangulation PolygonWorld bakes a planet from.
	public class PlanetTests
	{
		static Vector2[] Square(float x0, float y0, float x1, float y1)
		{
			return new[] { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x1, y1), new Vector2(x0, y1) };
		}

		// A planet built as a scene holds it (fields set before Awake), away from the home planet, with more outlines.
		static World Bake(Vector2[] outline, params PolygonData[] more)
		{
			var holder = new GameObject("Holder");
			holder.SetActive(false);
			World world = Scenes.Planet("Test", holder.transform, 100f, 0f, outline);
			world.GetComponent<PolygonWorld>().polygonDatas.AddRange(more);
			holder.SetActive(true);
			return world;
		}

		// The fill's area (submesh 0); its triangles run clockwise, as Unity draws them facing the camera.
		static float FillArea(World world)
		{
			Mesh mesh = world.GetComponent<MeshFilter>().mesh;
			Vector3[] v = mesh.vertices;
			int[] t = mesh.GetTriangles(0);
			float area = 0f;
			for (int i = 0; i < t.Length; i += 3)
				area -= ((v[t[i + 1]].x - v[t[i]].x) * (v[t[i + 2]].y - v[t[i]].y) - (v[t[i + 2]].x - v[t[i]].x) * (v[t[i + 1]].y - v[t[i]].y)) / 2f;
			return area;
		}

		static bool Solid(World world, float x, float y)
		{
			return Physics2D.OverlapPointAll(new Vector2(100f + x, y)).Contains(world.GetComponent<PolygonCollider2D>());
		}

		[Fact]
		public void RunningRoundTheHomePlanetFlowersItUntilItsAchievementWhileStarPlantsSpawnerAndCrateAnswer()
		{
			Start.Boot();
			World world = GameObject.Find("Planet").GetComponent<World>();
			Vector2[] path = world.GetComponent<PolygonCollider2D>().GetPath(0);
			Assert.Equal(48, path.Length);
			Assert.All(path, p => Assert.Equal(20f, p.magnitude, 3));
			Assert.Equal(0.5f * 48 * 400f * Mathf.Sin(7.5f * Mathf.Deg2Rad), FillArea(world), 1);
			Assert.InRange(world.grasslandCount, 50, world.grasslandMap.Count - 1);

			// The caterpillar's bites would keep its cells bare: a bubble thrown from beyond the block at 341° takes it away.
			Start.Run("press right", "wait 3.9s", "release right", "wait 1.8s", "press right", "press jump", "wait 0.3s", "release jump", "release right", "wait 1.3s", "tap throw", "wait 6s");
			Assert.Contains(" enemies=[] ", HostGame.Status());
			int flowered = world.areaCount;
			var bent = new HashSet<string>();
			Start.Run("press left");
			for (int i = 0; i < 100; i++)
			{
				Start.Run("wait 5");
				foreach (Match m in Regex.Matches(HostGame.Status(), "(\\w+) bent"))
					bent.Add(m.Groups[1].Value);
			}
			Assert.Equal(new[] { "FlowerPlant", "Folliage", "TreePlant" }, bent.OrderBy(n => n, System.StringComparer.Ordinal));
			Assert.Matches(" systemStars=1 plants=\\[Folliage( bent)?,FlowerPlant( bent)? 1,TreePlant( bent)? 10\\] ", HostGame.Status());
			Assert.True(world.areaCount > flowered + 10);

			// Round and round until the achievement: the vent, water and thorns on the way cost cells each lap.
			for (int i = 0; i < 90 && !world.worldAchievement; i++)
				Start.Run("wait 1s");
			Assert.True(world.areaCount >= world.grasslandCount, HostGame.Status());
			Start.Run("wait 3s");
			Assert.Matches(" stars=1 .* flowers=\\d+/\\d+ cellBubbles=[1-9]\\d* achieved spawned=5 systemStars=1 .* BubbleSpawner=[123] .*bombs=1 ", HostGame.Status());
			Assert.Null(GameObject.Find("BombCrate"));
		}

		[Theory]
		[InlineData(PolygonData.BooleanOperation.Union, 10f, 700f, 25f, 35f, 1)]
		[InlineData(PolygonData.BooleanOperation.Intersect, 10f, 100f, 15f, 5f, 1)]
		[InlineData(PolygonData.BooleanOperation.Difference, 10f, 300f, 5f, 15f, 1)]
		[InlineData(PolygonData.BooleanOperation.DifferenceRev, 10f, 300f, 25f, 5f, 1)]
		[InlineData(PolygonData.BooleanOperation.Xor, 10f, 600f, 5f, 15f, 2)]
		[InlineData(PolygonData.BooleanOperation.Difference, 5f, 300f, 2f, 10f, 2)]
		public void OutlinesCombineIntoMeshAndCollider(PolygonData.BooleanOperation op, float from, float area, float solid, float empty, int paths)
		{
			Start.Boot();
			// 20x20 at the origin with a square of side 20 (side 10 when from is 5: a hole) from (from, from).
			float to = from == 5f ? 15f : 30f;
			World world = Bake(Square(0f, 0f, 20f, 20f), new PolygonData { points = Square(from, from, to, to).ToList(), booleanOperation = op });
			Assert.Equal(paths, world.GetComponent<PolygonCollider2D>().pathCount);
			Assert.Equal(area, FillArea(world), 1);
			Assert.True(Solid(world, solid, solid));
			Assert.False(Solid(world, empty, empty));
			Assert.NotEmpty(world.GetComponent<MeshFilter>().mesh.GetTriangles(1));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void RimAndBubbleSpotsFaceOutwardWhicheverWayTheOutlineRuns(bool clockwise)
		{
			Start.Boot();
			Vector2[] outline = Build.Circle(10f, 24);
			if (clockwise) System.Array.Reverse(outline);
			World world = Bake(outline);
			Assert.Equal(0.5f * 24 * 100f * Mathf.Sin(15f * Mathf.Deg2Rad), FillArea(world), 1);
			Assert.NotEmpty(world.bubbleAreas);
			Assert.All(world.bubbleAreas, a => Assert.True(a.bubblePosition.magnitude > a.spawnPosition.magnitude + 0.5f));
			Assert.All(world.grasslandMap.Values.SelectMany(c => c.grasslandAreas), e => Assert.True(Vector2.Dot(e.normal, e.position) > 0f));
		}

		[Fact]
		public void EachCellCountsOnceAndTheLastOneFillsTheGrasslandOnce()
		{
			Start.Boot();
			World world = Bake(Build.Circle(6f, 16));
			int filled = 0;
			world.onGrasslandFilled.AddListener(() => filled++);
			for (int pass = 0; pass < 2; pass++)
				foreach (var edge in world.grasslandMap.Values.SelectMany(c => c.grasslandAreas).ToList())
					world.AddFlowers(world.transform.TransformPoint(edge.position), Quaternion.identity);
			Assert.Equal(world.grasslandMap.Count, world.areaCount);
			Assert.Equal(1, filled);
		}
	}
}
