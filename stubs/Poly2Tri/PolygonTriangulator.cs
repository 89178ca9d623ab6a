// Stand-in for the Poly2Tri library: the triangulation itself. The outline and holes go to Clipper2's
// constrained Delaunay triangulation; outline points it dropped and the Steiner points are then
// inserted by splitting the triangle (or edge) they fall on, followed by Lawson edge flips.
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace Poly2Tri
{
    internal class PolygonTriangulator
    {
        private const int decimalPlaces = 5;
        private const int maxFlips = 1000000;

        private readonly List<TriangulationPoint> verts = new List<TriangulationPoint>();
        private readonly List<int[]> tris = new List<int[]>();
        private readonly Dictionary<long, int> edges = new Dictionary<long, int>();
        private readonly Stack<int[]> pending = new Stack<int[]>();
        private double epsilon;
        private int lastTri;
        private int flips;

        public static List<DelaunayTriangle> Triangulate(Polygon polygon)
        {
            return new PolygonTriangulator().Run(polygon);
        }

        private List<DelaunayTriangle> Run(Polygon polygon)
        {
            List<DelaunayTriangle> result = new List<DelaunayTriangle>();
            if (polygon.Points.Count < 3)
                return result;

            PathsD paths = new PathsD();
            paths.Add(MakePath(polygon.Points, true));
            verts.AddRange(polygon.Points);
            foreach (Polygon hole in polygon.Holes)
            {
                if (hole.Points.Count < 3)
                    continue;
                paths.Add(MakePath(hole.Points, false));
                verts.AddRange(hole.Points);
            }
            int boundaryCount = verts.Count;

            double extent = 1;
            foreach (TriangulationPoint p in verts)
                extent = Math.Max(extent, Math.Max(Math.Abs(p.X), Math.Abs(p.Y)));
            epsilon = 1e-9 * extent;

            PathsD solution = ClipperTriangulate(paths);
            if (solution == null)
                throw new PointOnEdgeException("The polygon could not be triangulated (self-intersecting outline or holes?)");

            MapTriangles(solution, boundaryCount);
            if (tris.Count == 0)
                return result;

            // Outline points Clipper2 left out (collinear ones) lie on a boundary edge: put them back.
            bool[] used = new bool[boundaryCount];
            foreach (int[] t in tris)
            {
                for (int k = 0; k < 3; k++)
                {
                    if (t[k] < boundaryCount)
                        used[t[k]] = true;
                }
            }
            for (int i = 0; i < boundaryCount; i++)
            {
                if (!used[i])
                    Insert(i);
            }

            foreach (TriangulationPoint p in polygon.SteinerPoints)
            {
                verts.Add(p);
                Insert(verts.Count - 1);
            }

            foreach (int[] t in tris)
                result.Add(new DelaunayTriangle(verts[t[0]], verts[t[1]], verts[t[2]]));
            return result;
        }

        private static PathD MakePath(IList<TriangulationPoint> ring, bool counterClockwise)
        {
            PathD path = new PathD(ring.Count);
            foreach (TriangulationPoint p in ring)
                path.Add(new PointD(p.X, p.Y));
            if ((Clipper.Area(path) > 0) != counterClockwise)
                path.Reverse();
            return path;
        }

        // Returns null when no attempt gives triangles covering the polygon's area.
        private static PathsD ClipperTriangulate(PathsD paths)
        {
            double expected = Clipper.Area(paths);
            double perimeter = 0;
            foreach (PathD path in paths)
            {
                for (int i = 0; i < path.Count; i++)
                {
                    PointD a = path[i];
                    PointD b = path[(i + 1) % path.Count];
                    perimeter += Math.Sqrt((b.x - a.x) * (b.x - a.x) + (b.y - a.y) * (b.y - a.y));
                }
            }
            double tolerance = 1e-3 * Math.Abs(expected) + 1e-4 * perimeter;

            PathsD cleaned = null;
            for (int attempt = 0; attempt < 4; attempt++)
            {
                PathsD input = paths;
                if (attempt >= 2)
                {
                    if (cleaned == null)
                        cleaned = Clipper.Union(paths, new PathsD(), FillRule.EvenOdd, decimalPlaces);
                    input = cleaned;
                }

                PathsD solution;
                TriangulateResult r;
                try
                {
                    r = Clipper.Triangulate(input, decimalPlaces, out solution, attempt % 2 == 0);
                }
                catch (Exception)
                {
                    continue;
                }

                if (r == TriangulateResult.noPolygons && Math.Abs(expected) <= tolerance)
                    return new PathsD();
                if (r != TriangulateResult.success)
                    continue;

                double area = 0;
                foreach (PathD t in solution)
                    area += Math.Abs(Clipper.Area(t));
                if (Math.Abs(area - Math.Abs(expected)) <= tolerance)
                    return solution;
            }
            return null;
        }

        // Clipper2 hands back rounded coordinates: find the caller's points again by position.
        private void MapTriangles(PathsD solution, int boundaryCount)
        {
            double scale = Math.Pow(10, decimalPlaces);
            Dictionary<(long, long), int> lookup = new Dictionary<(long, long), int>();
            for (int i = 0; i < boundaryCount; i++)
            {
                (long, long) key = (RoundToLong(verts[i].X * scale), RoundToLong(verts[i].Y * scale));
                // Points that round to one position collapse to the first of them, and Insert
                // skips a point that lands on a vertex. Poly2Tri itself does not support repeated
                // points.
                if (!lookup.ContainsKey(key))
                    lookup.Add(key, i);
            }

            int[] found = new int[3];
            foreach (PathD t in solution)
            {
                if (t.Count != 3)
                    continue;
                for (int k = 0; k < 3; k++)
                    found[k] = FindVertex(lookup, t[k].x, t[k].y, scale, boundaryCount);

                int a = found[0], b = found[1], c = found[2];
                if (a == b || b == c || c == a)
                    continue;
                double o = Orient(a, b, c);
                if (Math.Abs(o) <= epsilon * epsilon)
                    continue;
                if (o < 0)
                {
                    int swap = b;
                    b = c;
                    c = swap;
                }
                AddTri(a, b, c);
            }
        }

        private int FindVertex(Dictionary<(long, long), int> lookup, double x, double y, double scale, int boundaryCount)
        {
            long kx = RoundToLong(x * scale);
            long ky = RoundToLong(y * scale);
            int best = -1;
            double bestDist = double.MaxValue;
            for (int dx = -1; dx <= 1; dx++)
            {
                for (int dy = -1; dy <= 1; dy++)
                {
                    int index;
                    if (lookup.TryGetValue((kx + dx, ky + dy), out index))
                    {
                        double d = Dist2(verts[index], x, y);
                        if (d < bestDist)
                        {
                            bestDist = d;
                            best = index;
                        }
                    }
                }
            }
            if (best >= 0)
                return best;

            // A point Clipper2 made up (only after cleaning a self-touching input): new vertex,
            // coloured like the nearest input point.
            int nearest = 0;
            for (int i = 1; i < boundaryCount; i++)
            {
                if (Dist2(verts[i], x, y) < Dist2(verts[nearest], x, y))
                    nearest = i;
            }
            // Such points become new TriangulationPoint objects that are in none of the polygon's
            // lists. Poly2Tri's own triangles use only the points it was given.
            verts.Add(new TriangulationPoint(x, y, verts[nearest].color));
            lookup[(kx, ky)] = verts.Count - 1;
            return verts.Count - 1;
        }

        private static long RoundToLong(double v)
        {
            return (long)Math.Round(v, MidpointRounding.AwayFromZero);
        }

        private static double Dist2(TriangulationPoint p, double x, double y)
        {
            return (p.X - x) * (p.X - x) + (p.Y - y) * (p.Y - y);
        }

        private double Orient(int a, int b, int c)
        {
            TriangulationPoint pa = verts[a], pb = verts[b], pc = verts[c];
            return (pb.X - pa.X) * (pc.Y - pa.Y) - (pb.Y - pa.Y) * (pc.X - pa.X);
        }

        private static long Key(int a, int b)
        {
            return ((long)a << 32) | (uint)b;
        }

        private void AddTri(int a, int b, int c)
        {
            tris.Add(new int[] { a, b, c });
            int t = tris.Count - 1;
            edges[Key(a, b)] = t;
            edges[Key(b, c)] = t;
            edges[Key(c, a)] = t;
        }

        private void SetTri(int t, int a, int b, int c)
        {
            int[] old = tris[t];
            for (int k = 0; k < 3; k++)
            {
                long key = Key(old[k], old[(k + 1) % 3]);
                int owner;
                if (edges.TryGetValue(key, out owner) && owner == t)
                    edges.Remove(key);
            }
            tris[t] = new int[] { a, b, c };
            edges[Key(a, b)] = t;
            edges[Key(b, c)] = t;
            edges[Key(c, a)] = t;
        }

        private void Insert(int p)
        {
            int edge;
            int t = FindTriangle(p, out edge);
            if (t < 0 || edge == -2)
                return;

            int[] tri = tris[t];
            if (edge == -1)
            {
                int a = tri[0], b = tri[1], c = tri[2];
                SetTri(t, a, b, p);
                AddTri(b, c, p);
                AddTri(c, a, p);
                pending.Push(new int[] { a, b, p });
                pending.Push(new int[] { b, c, p });
                pending.Push(new int[] { c, a, p });
            }
            else
            {
                int a = tri[edge], b = tri[(edge + 1) % 3], c = tri[(edge + 2) % 3];
                int u;
                bool hasNeighbour = edges.TryGetValue(Key(b, a), out u);

                SetTri(t, a, p, c);
                AddTri(p, b, c);
                pending.Push(new int[] { c, a, p });
                pending.Push(new int[] { b, c, p });

                if (hasNeighbour)
                {
                    int[] other = tris[u];
                    int d = other[0];
                    for (int k = 0; k < 3; k++)
                    {
                        if (other[k] != a && other[k] != b)
                            d = other[k];
                    }
                    SetTri(u, b, p, d);
                    AddTri(p, a, d);
                    pending.Push(new int[] { d, b, p });
                    pending.Push(new int[] { a, d, p });
                }
            }
            lastTri = t;
            Legalize();
        }

        // Triangle holding vertex p: edge -1 inside, 0..2 on that edge (from tri[edge] to the
        // next), -2 on a vertex. Returns -1 when no triangle holds it (outside or in a hole).
        private int FindTriangle(int p, out int edge)
        {
            int t = lastTri < tris.Count ? lastTri : 0;
            for (int step = 0; step < tris.Count + 3; step++)
            {
                int[] tri = tris[t];
                int outside = -1;
                for (int k = 0; k < 3; k++)
                {
                    int e = (k + step) % 3;
                    if (SignedDistance(tri[e], tri[(e + 1) % 3], p) < -epsilon)
                    {
                        outside = e;
                        break;
                    }
                }
                if (outside < 0)
                {
                    edge = Classify(tri, p);
                    return t;
                }

                int next;
                if (!edges.TryGetValue(Key(tri[(outside + 1) % 3], tri[outside]), out next))
                    break;
                t = next;
            }

            for (int i = 0; i < tris.Count; i++)
            {
                int[] tri = tris[i];
                if (SignedDistance(tri[0], tri[1], p) >= -epsilon && SignedDistance(tri[1], tri[2], p) >= -epsilon && SignedDistance(tri[2], tri[0], p) >= -epsilon)
                {
                    edge = Classify(tri, p);
                    return i;
                }
            }
            edge = -1;
            return -1;
        }

        private int Classify(int[] tri, int p)
        {
            int onEdge = -1;
            int zeros = 0;
            for (int k = 0; k < 3; k++)
            {
                if (SignedDistance(tri[k], tri[(k + 1) % 3], p) <= epsilon)
                {
                    onEdge = k;
                    zeros++;
                }
            }
            if (zeros >= 2)
                return -2;
            return onEdge;
        }

        private double SignedDistance(int a, int b, int p)
        {
            TriangulationPoint pa = verts[a], pb = verts[b];
            double len = Math.Sqrt((pb.X - pa.X) * (pb.X - pa.X) + (pb.Y - pa.Y) * (pb.Y - pa.Y));
            if (len <= 0)
                return 0;
            return Orient(a, b, p) / len;
        }

        // Lawson flips: each pending entry is an edge x->y of the triangle (x, y, apex).
        private void Legalize()
        {
            while (pending.Count > 0)
            {
                int[] item = pending.Pop();
                int x = item[0], y = item[1], p = item[2];

                int t1;
                if (!edges.TryGetValue(Key(x, y), out t1) || ThirdVertex(tris[t1], x, y) != p)
                    continue;
                int t2;
                if (!edges.TryGetValue(Key(y, x), out t2))
                    continue;
                int q = ThirdVertex(tris[t2], y, x);

                if (!InCircle(x, y, p, q))
                    continue;
                double minArea = epsilon * epsilon;
                if (Orient(x, q, p) <= minArea || Orient(q, y, p) <= minArea)
                    continue;
                if (++flips > maxFlips)
                {
                    pending.Clear();
                    return;
                }

                SetTri(t1, x, q, p);
                SetTri(t2, q, y, p);
                pending.Push(new int[] { x, q, p });
                pending.Push(new int[] { q, y, p });
            }
        }

        private static int ThirdVertex(int[] tri, int a, int b)
        {
            for (int k = 0; k < 3; k++)
            {
                if (tri[k] == a && tri[(k + 1) % 3] == b)
                    return tri[(k + 2) % 3];
            }
            return -1;
        }

        // True when d lies inside the circumcircle of the counter-clockwise triangle (a, b, c).
        private bool InCircle(int a, int b, int c, int d)
        {
            TriangulationPoint pd = verts[d];
            double adx = verts[a].X - pd.X, ady = verts[a].Y - pd.Y;
            double bdx = verts[b].X - pd.X, bdy = verts[b].Y - pd.Y;
            double cdx = verts[c].X - pd.X, cdy = verts[c].Y - pd.Y;
            double al = adx * adx + ady * ady;
            double bl = bdx * bdx + bdy * bdy;
            double cl = cdx * cdx + cdy * cdy;
            double t1 = al * (bdx * cdy - cdx * bdy);
            double t2 = bl * (cdx * ady - adx * cdy);
            double t3 = cl * (adx * bdy - bdx * ady);
            double det = t1 + t2 + t3;
            return det > 1e-10 * (Math.Abs(t1) + Math.Abs(t2) + Math.Abs(t3));
        }
    }
}
