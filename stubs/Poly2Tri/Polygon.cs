// Stand-in for the Poly2Tri library: a polygon outline with holes and Steiner points, plus the queries PolygonWorld makes of it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Poly2Tri
{
    public class Polygon
    {
        private const double edgeEpsilon = 1e-6;

        private readonly List<TriangulationPoint> points;
        private readonly List<Polygon> holes = new List<Polygon>();
        private readonly List<TriangulationPoint> steinerPoints = new List<TriangulationPoint>();
        private readonly List<DelaunayTriangle> triangles = new List<DelaunayTriangle>();
        private readonly Bounds bounds;

        // Copies the list: callers clear and refill theirs for the next polygon.
        public Polygon(IList<PolygonPoint> points)
        {
            // Unity's Poly2Tri constructor throws ArgumentException for fewer than three points
            // and drops a last point equal to the first. This one keeps any count as given, and an
            // empty list leaves Bounds at its default zero-sized box.
            this.points = new List<TriangulationPoint>(points.Count);
            foreach (PolygonPoint p in points)
                this.points.Add(p);

            if (this.points.Count > 0)
            {
                double minX = double.MaxValue, minY = double.MaxValue;
                double maxX = double.MinValue, maxY = double.MinValue;
                foreach (TriangulationPoint p in this.points)
                {
                    minX = Math.Min(minX, p.X);
                    minY = Math.Min(minY, p.Y);
                    maxX = Math.Max(maxX, p.X);
                    maxY = Math.Max(maxY, p.Y);
                }
                Vector3 min = new Vector3((float)minX, (float)minY, 0f);
                Vector3 max = new Vector3((float)maxX, (float)maxY, 0f);
                bounds = new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public IList<TriangulationPoint> Points
        {
            get { return points; }
        }

        internal IList<Polygon> Holes
        {
            get { return holes; }
        }

        internal IList<TriangulationPoint> SteinerPoints
        {
            get { return steinerPoints; }
        }

        public IList<DelaunayTriangle> Triangles
        {
            get { return triangles; }
        }

        // Box of the outline.
        public Bounds Bounds
        {
            get { return bounds; }
        }

        public void AddHole(Polygon poly)
        {
            holes.Add(poly);
        }

        public void AddSteinerPoint(TriangulationPoint point)
        {
            steinerPoints.Add(point);
        }

        public void AddTriangles(IEnumerable<DelaunayTriangle> list)
        {
            triangles.AddRange(list);
        }

        public void ClearTriangles()
        {
            triangles.Clear();
        }

        // Strictly inside the outline and outside every hole; points on (or within a hair of) an
        // outline or hole edge are not inside.
        public bool IsPointInside(TriangulationPoint p)
        {
            if (Locate(points, p.X, p.Y) <= 0)
                return false;

            foreach (Polygon hole in holes)
            {
                if (Locate(hole.points, p.X, p.Y) >= 0)
                    return false;
            }
            return true;
        }

        // Nearest point on the polygon's boundary: the outline and the outlines of its holes.
        public Vector2 GetNearestPoint(Vector2 v)
        {
            double bestX = v.x, bestY = v.y;
            double bestDist = double.MaxValue;
            NearestOnRing(points, v.x, v.y, ref bestX, ref bestY, ref bestDist);
            foreach (Polygon hole in holes)
                NearestOnRing(hole.points, v.x, v.y, ref bestX, ref bestY, ref bestDist);
            return new Vector2((float)bestX, (float)bestY);
        }

        private static void NearestOnRing(List<TriangulationPoint> ring, double x, double y, ref double bestX, ref double bestY, ref double bestDist)
        {
            int count = ring.Count;
            for (int i = 0; i < count; i++)
            {
                TriangulationPoint a = ring[i];
                TriangulationPoint b = ring[(i + 1) % count];
                double cx, cy;
                ClosestOnSegment(a.X, a.Y, b.X, b.Y, x, y, out cx, out cy);
                double d = (cx - x) * (cx - x) + (cy - y) * (cy - y);
                if (d < bestDist)
                {
                    bestDist = d;
                    bestX = cx;
                    bestY = cy;
                }
            }
        }

        private static void ClosestOnSegment(double ax, double ay, double bx, double by, double x, double y, out double cx, out double cy)
        {
            double dx = bx - ax;
            double dy = by - ay;
            double len2 = dx * dx + dy * dy;
            double t = 0;
            if (len2 > 0)
                t = Math.Max(0, Math.Min(1, ((x - ax) * dx + (y - ay) * dy) / len2));
            cx = ax + t * dx;
            cy = ay + t * dy;
        }

        // 1 inside, 0 on the boundary, -1 outside (even-odd crossing test).
        private static int Locate(List<TriangulationPoint> ring, double x, double y)
        {
            int count = ring.Count;
            if (count < 3)
                return -1;

            bool inside = false;
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                TriangulationPoint a = ring[i];
                TriangulationPoint b = ring[j];
                double cx, cy;
                ClosestOnSegment(a.X, a.Y, b.X, b.Y, x, y, out cx, out cy);
                if ((cx - x) * (cx - x) + (cy - y) * (cy - y) <= edgeEpsilon * edgeEpsilon)
                    return 0;

                if ((a.Y > y) != (b.Y > y))
                {
                    double crossX = a.X + (y - a.Y) * (b.X - a.X) / (b.Y - a.Y);
                    if (x < crossX)
                        inside = !inside;
                }
            }
            return inside ? 1 : -1;
        }
    }
}
