// Stand-in for the Poly2Tri library: a vertex of the triangulation, with the colour the game attaches to it.
using UnityEngine;

namespace Poly2Tri
{
    public class TriangulationPoint
    {
        public double X;
        public double Y;
        public Color color;

        public TriangulationPoint(double x, double y)
            : this(x, y, Color.white)
        {
        }

        public TriangulationPoint(double x, double y, Color color)
        {
            X = x;
            Y = y;
            this.color = color;
        }

        public float Xf
        {
            get { return (float)X; }
            set { X = value; }
        }

        public float Yf
        {
            get { return (float)Y; }
            set { Y = value; }
        }
    }
}
