/*
 * Names the kinds of input a triangulatable shape declares: unconstrained, constrained or polygon.
 */
namespace Poly2Tri
{
    public enum TriangulationMode
    {
        Unconstrained,
        Constrained,
        Polygon,
    }   
}
