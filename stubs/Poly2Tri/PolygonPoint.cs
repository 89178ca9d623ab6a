// Stand-in for the Poly2Tri library: a vertex of a polygon outline or hole.
using UnityEngine;

namespace Poly2Tri
{
    public class PolygonPoint : TriangulationPoint
    {
        public PolygonPoint(double x, double y)
            : base(x, y)
        {
        }

        public PolygonPoint(double x, double y, Color color)
            : base(x, y, color)
        {
        }
    }
}
