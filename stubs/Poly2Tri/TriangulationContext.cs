// Stand-in for the Poly2Tri library: the state of one triangulation, filled by Triangulatable.Prepare.
using System.Collections.Generic;

namespace Poly2Tri
{
    public class TriangulationContext
    {
        public readonly List<TriangulationPoint> Points = new List<TriangulationPoint>();

        public Triangulatable Triangulatable { get; private set; }

        public TriangulationAlgorithm Algorithm
        {
            get { return TriangulationAlgorithm.DTSweep; }
        }

        public void PrepareTriangulation(Triangulatable t)
        {
            Triangulatable = t;
            Points.Clear();
            t.Prepare(this);
        }
    }
}
