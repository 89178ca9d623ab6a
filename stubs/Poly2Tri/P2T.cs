// Stand-in for the Poly2Tri library: the entry point that triangulates a polygon in place.
namespace Poly2Tri
{
    public static class P2T
    {
        public static void Triangulate(Polygon p)
        {
            p.ClearTriangles();
            p.AddTriangles(PolygonTriangulator.Triangulate(p));
        }
    }
}
