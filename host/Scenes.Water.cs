using System.Collections.Generic;
using UnityEngine;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		// water (issue #8): in the home system a body of water on the planet between 15° and 42°: shallow at its
		// edges (the player walks in and out), 3.5 deep in the middle (the player swims). Its surface follows a
		// spline whose nodes run clockwise, so the wave's up (left of the tangent) points away from the planet.
		static partial void FurnishWater(WorldScene ws)
		{
			if (ws.index != 1) return;
			const float from = 42f, to = 15f, depth = 4f;
			GameObject water = Obj("Water", ws.root, 0f, 0f, "Water");
			water.transform.localPosition = ws.Surface(28.5f);
			water.transform.localRotation = Quaternion.Euler(0f, 0f, 28.5f - 90f);
			// The spline's nodes sit on the water's bottom line, `depth` below the surface; node.up is the tangent.
			var nodes = new List<Transform>();
			for (int i = 0; i <= 6; i++)
			{
				float a = Mathf.Lerp(from, to, i / 6f);
				Vector2 p = WaterBottom(ws, a, depth), q = WaterBottom(ws, a - 0.1f, depth);
				GameObject node = Obj("Node" + i, water.transform);
				node.transform.position = p;
				node.transform.rotation = Quaternion.FromToRotation(Vector3.up, q - p);
				nodes.Add(node.transform);
			}
			Add<Spline>(water, s => s.nodes = nodes);
			Add<MeshFilter>(water, f => f.sharedMesh = new Mesh());
			Add<MeshRenderer>(water, r => r.sharedMaterial = Material("Water"));
			Add<PolygonCollider2D>(water, c => c.isTrigger = true);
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

		// The surface height over the planet: 0.3 at the edges, rising smoothly to 3.5 over the middle third.
		static Vector2 WaterBottom(WorldScene ws, float degrees, float depth)
		{
			float edge = Mathf.Min(degrees - 15f, 42f - degrees) / 9f;
			float s = Mathf.Clamp01(edge);
			s = s * s * (3f - 2f * s);
			return ws.Surface(degrees, 0.3f + 3.2f * s - depth);
		}
	}
}
