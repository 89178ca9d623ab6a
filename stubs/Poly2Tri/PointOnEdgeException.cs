// Stand-in for the Poly2Tri library: thrown when an input cannot be triangulated.
using System;

namespace Poly2Tri
{
    public class PointOnEdgeException : Exception
    {
        public PointOnEdgeException(string message)
            : base(message)
        {
        }
    }
}
