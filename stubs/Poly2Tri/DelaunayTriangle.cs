// Stand-in for the Poly2Tri library: one output triangle, its points counter-clockwise (y up).
using System;

namespace Poly2Tri
{
    public class DelaunayTriangle
    {
        private readonly TriangulationPoint[] points;

        public DelaunayTriangle(TriangulationPoint p1, TriangulationPoint p2, TriangulationPoint p3)
        {
            points = new TriangulationPoint[] { p1, p2, p3 };
        }

        public TriangulationPoint[] Points
        {
            get { return points; }
        }

        // The point before p in counter-clockwise order, i.e. the next one clockwise.
        public TriangulationPoint PointCWFrom(TriangulationPoint p)
        {
            for (int i = 0; i < 3; i++)
            {
                if (points[i] == p)
                    return points[(i + 2) % 3];
            }
            throw new ArgumentException("Point is not a vertex of this triangle", "p");
        }
    }
}
