// Stand-in for the Poly2Tri library: the triangulation state Triangulatable.Prepare takes (the stand-in keeps none).
namespace Poly2Tri
{
    public class TriangulationContext
    {
    }
}
