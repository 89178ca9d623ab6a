using System.Collections.Generic;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		// Water: in the home system a pool of water on the planet between 15° and 42°, shallow at its edges
		// (the player walks in and out) and 4 deep in the middle (the player swims). Wave clips bodies against its
		// collider one edge at a time, which holds only for a convex outline, so the surface is a dome: a circular
		// arc through the edges 0.3 above the ground and the top. The spline is the water's bottom line, an arc
		// `bottom` below the surface round the same centre; its nodes run clockwise so that the wave's up (left of
		// the tangent) points out of the planet.
		static partial void FurnishWater(WorldScene ws)
		{
			if (ws.index != 1) return;
			const float left = 42f, right = 15f, edge = 0.3f, top = 4f, bottom = 3f;
			Vector2 a = Surface(left, edge), b = Surface(right, edge);
			Vector2 up = Surface((left + right) * 0.5f).normalized;
			// The dome's centre on the middle radius: as far from the edges as from the top.
			float r = a.magnitude, cos = Vector2.Dot(a.normalized, up), peak = 20f + top;
			float c = (peak * peak - r * r) / (2f * (peak - r * cos));
			Vector2 centre = up * c;
			float radius = peak - c;

			float from = Mathf.Atan2((a - centre).y, (a - centre).x), to = Mathf.Atan2((b - centre).y, (b - centre).x);
			const int count = 12;
			var line = new Vector2[count + 1];
			var ups = new Vector2[count + 1];
			for (int i = 0; i <= count; i++)
			{
				float angle = Mathf.Lerp(from, to, i / (float)count);
				var dir = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
				line[i] = centre + dir * (radius - bottom);
				ups[i] = new Vector2(dir.y, -dir.x);
			}
			// A third of the node gap as control arm follows a circular arc closely.
			Water(ws, (left + right) * 0.5f, line, ups, 1f / 3f, bottom);
		}

		// A body of water standing on the ground at an angle, up along the planet's radius: its bottom line is a spline
		// through the points (node ups as given), its surface `depth` above that line.
		static void Water(WorldScene ws, float degrees, Vector2[] line, Vector2[] ups, float bezierCPOffset, float depth)
		{
			GameObject water = Stand("Water", ws.root, Surface(degrees), degrees, "Water");
			var nodes = new List<Transform>();
			for (int i = 0; i < line.Length; i++)
			{
				GameObject node = Obj("Node" + i, water.transform);
				node.transform.position = line[i];
				node.transform.rotation = Quaternion.FromToRotation(Vector3.up, ups[i]);
				nodes.Add(node.transform);
			}
			Add<Spline>(water, s => { s.nodes = nodes; s.bezierCPOffset = bezierCPOffset; });
			Add<MeshFilter>(water, f => f.sharedMesh = new Mesh());
			Add<MeshRenderer>(water, m => m.sharedMaterial = Material("Water"));
			Add<PolygonCollider2D>(water, p => p.isTrigger = true);
			Add<Wave>(water, w =>
			{
				w.numPoints = 61;
				w.yOffset = depth;
				w.xOffset = 0.2f;
				w.numBackgroundWaves = 3;
				w.backgroundWaveMaxHeight = 0.1f;
				w.color = new Color(0.2f, 0.4f, 1f, 0.7f);
			});
		}
	}
}
