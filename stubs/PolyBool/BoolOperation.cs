// Stand-in for the PolyBool library: boolean operations on region polygons, handed on to Clipper2.
using System;
using System.Collections.Generic;
using Clipper2Lib;
using UnityEngine;

namespace PolyBool
{
	public class BoolOperation
	{
		private const int decimalPlaces = 5;

		public Polygon Union(Polygon a, Polygon b)
		{
			return ToPolygon(Clipper.Union(ToPaths(a), ToPaths(b), FillRule.EvenOdd, decimalPlaces));
		}

		public Polygon Intersect(Polygon a, Polygon b)
		{
			return ToPolygon(Clipper.Intersect(ToPaths(a), ToPaths(b), FillRule.EvenOdd, decimalPlaces));
		}

		// a - b
		public Polygon Difference(Polygon a, Polygon b)
		{
			return ToPolygon(Clipper.Difference(ToPaths(a), ToPaths(b), FillRule.EvenOdd, decimalPlaces));
		}

		// b - a
		public Polygon DifferenceRev(Polygon a, Polygon b)
		{
			return ToPolygon(Clipper.Difference(ToPaths(b), ToPaths(a), FillRule.EvenOdd, decimalPlaces));
		}

		public Polygon Xor(Polygon a, Polygon b)
		{
			return ToPolygon(Clipper.Xor(ToPaths(a), ToPaths(b), FillRule.EvenOdd, decimalPlaces));
		}

		// The polygon's edges as point pairs.
		public List<Vector2[]> Segments(Polygon poly)
		{
			List<Vector2[]> segments = new List<Vector2[]>();
			foreach (List<Vector2> region in poly.regions)
			{
				for (int i = 0; i < region.Count; i++)
					segments.Add(new Vector2[] { region[i], region[(i + 1) % region.Count] });
			}
			return segments;
		}

		// The polygon's regions cleaned up (overlaps resolved, even-odd), as a new polygon.
		public Polygon Regions(Polygon poly)
		{
			return ToPolygon(Clipper.Union(ToPaths(poly), new PathsD(), FillRule.EvenOdd, decimalPlaces));
		}

		// Minus twice the signed area: negative for a counter-clockwise region (y up), positive for
		// a clockwise one.
		public float Winding(List<Vector2> region)
		{
			double sum = 0;
			for (int i = 0, j = region.Count - 1; i < region.Count; j = i++)
				sum += (double)region[j].x * region[i].y - (double)region[i].x * region[j].y;
			return (float)-sum;
		}

		// True when region lies inside other.
		public bool IsHoleRegion(List<Vector2> region, List<Vector2> other)
		{
			if (region.Count < 3 || other.Count < 3 || ReferenceEquals(region, other))
				return false;

			// Regions from one operation don't cross: the first vertex off other's outline decides.
			foreach (Vector2 v in region)
			{
				int location = Locate(other, v.x, v.y);
				if (location != 0)
					return location > 0;
			}

			// Every vertex on other's outline: decide with the midpoints of region's edges.
			for (int i = 0; i < region.Count; i++)
			{
				Vector2 m = (region[i] + region[(i + 1) % region.Count]) * 0.5f;
				int location = Locate(other, m.x, m.y);
				if (location != 0)
					return location > 0;
			}
			return false;
		}

		// 1 inside, 0 on the outline, -1 outside.
		private static int Locate(List<Vector2> ring, double x, double y)
		{
			const double epsilon = 1e-6;
			bool inside = false;
			for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
			{
				double ax = ring[i].x, ay = ring[i].y;
				double bx = ring[j].x, by = ring[j].y;

				double dx = bx - ax, dy = by - ay;
				double len2 = dx * dx + dy * dy;
				double t = len2 > 0 ? Math.Max(0, Math.Min(1, ((x - ax) * dx + (y - ay) * dy) / len2)) : 0;
				double cx = ax + t * dx - x, cy = ay + t * dy - y;
				if (cx * cx + cy * cy <= epsilon * epsilon)
					return 0;

				if ((ay > y) != (by > y) && x < ax + (y - ay) * (bx - ax) / (by - ay))
					inside = !inside;
			}
			return inside ? 1 : -1;
		}

		private static PathsD ToPaths(Polygon poly)
		{
			PathsD paths = new PathsD();
			if (poly == null || poly.regions == null)
				return paths;
			foreach (List<Vector2> region in poly.regions)
			{
				if (region == null || region.Count < 3)
					continue;
				PathD path = new PathD(region.Count);
				foreach (Vector2 v in region)
					path.Add(new PointD(v.x, v.y));
				paths.Add(path);
			}
			return paths;
		}

		private static Polygon ToPolygon(PathsD paths)
		{
			Polygon poly = new Polygon();
			foreach (PathD path in paths)
			{
				if (path.Count < 3)
					continue;
				List<Vector2> region = new List<Vector2>(path.Count);
				foreach (PointD p in path)
					region.Add(new Vector2((float)p.x, (float)p.y));
				poly.regions.Add(region);
			}
			return poly;
		}
	}
}
