/*
 * Contract for a shape that a triangulation context prepares, exposing its points and collecting
 * the resulting Delaunay triangles under a declared mode.
 */
using System.Collections.Generic;

namespace Poly2Tri
{
    public interface Triangulatable
    {
        void Prepare(TriangulationContext tcx);

        IList<TriangulationPoint> Points { get; }
        IList<DelaunayTriangle> Triangles { get; }
        void AddTriangle(DelaunayTriangle t);
        void AddTriangles(IEnumerable<DelaunayTriangle> list);
        void ClearTriangles();
        TriangulationMode TriangulationMode { get; }
    }
}
