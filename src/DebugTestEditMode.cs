/*
 * Draws in the scene view a test of a polygon boolean operation followed by triangulation.
 * OnDrawGizmos outlines the two input polygons, combines them with the PolyBool operation picked
 * in booleanOperation, marks which result regions are holes, outlines the regions, and
 * triangulates each outer region with its holes through Poly2Tri. Gizmos are redrawn whenever the
 * scene view repaints, so edits to the points show up right away.
 */
using UnityEngine;
using Poly2Tri;
using System.Collections.Generic;

[ExecuteInEditMode]
public class DebugTestEditMode : MonoBehaviour {
    /// <summary>
    /// Vertices of the first input polygon in order; the last one connects back to the first.
    /// </summary>
    public Vector2[] points;
    public Vector2[] points2;

    public enum BooleanOperation
    {
        Union,
        Intersect,
        Difference,
        DifferenceRev,
        Xor
    }

    public BooleanOperation booleanOperation;


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        for(int i = 0; i < points.Length; ++i)
        {
            Gizmos.DrawWireSphere(points[i], 0.05f);
            // The modulo closes the outline: with 4 points, i = 3 links back to index 0.
            Gizmos.DrawLine(points[i], points[(i+ 1)%points.Length]);
        }

        Gizmos.color = Color.blue;
        for (int i = 0; i < points2.Length; ++i)
        {
            Gizmos.DrawWireSphere(points2[i], 0.05f);
            Gizmos.DrawLine(points2[i], points2[(i + 1) % points2.Length]);
        }

        // test
        PolyBool.Polygon poly1 = new PolyBool.Polygon();
        // Each input becomes a polygon with a single region.
        poly1.regions = new List<List<Vector2>>();
        poly1.regions.Add(new List<Vector2>(points));

        PolyBool.Polygon poly2 = new PolyBool.Polygon();
        poly2.regions = new List<List<Vector2>>();
        poly2.regions.Add(new List<Vector2>(points2));

        PolyBool.BoolOperation boolOp = new PolyBool.BoolOperation();

        PolyBool.Polygon polyResult = null;

        switch (booleanOperation)
        {
            case BooleanOperation.Union:
                polyResult = boolOp.Union(poly1, poly2);
                break;
            case BooleanOperation.Intersect:
                polyResult = boolOp.Intersect(poly1, poly2);
                break;
            case BooleanOperation.Difference:
                polyResult = boolOp.Difference(poly1, poly2);
                break;
            case BooleanOperation.DifferenceRev:
                polyResult = boolOp.DifferenceRev(poly1, poly2);
                break;
            case BooleanOperation.Xor:
                polyResult = boolOp.Xor(poly1, poly2);
                break;
        }

        if (polyResult.regions.Count > 0)
        {
            // holes[i] holds the index of the region that region i is a hole of, or -1 when it is
            // an outer region.
            int[] holes = new int[polyResult.regions.Count];

            for (int i = 0; i < polyResult.regions.Count; ++i)
            {
                holes[i] = -1;

                for (int j = 0; j < polyResult.regions.Count; ++j)
                {
                    if (j == i) continue;

                    // Region i counts as a hole of the first region j for which
                    // IsHoleRegion(regions[i], regions[j]) is true.
                    if (boolOp.IsHoleRegion(polyResult.regions[i], polyResult.regions[j]) == true)
                    {
                        holes[i] = j;
                        // Setting j past the end leaves the inner loop, so only that first match
                        // is kept.
                        j = polyResult.regions.Count;
                    }
                }
            }

            Gizmos.color = Color.yellow;
            for (int i = 0; i < polyResult.regions.Count; ++i)
            {
                List<Vector2> points = polyResult.regions[i];

                // Holes are outlined in white and outer regions in yellow.
                if (holes[i] != -1)
                {
                    Gizmos.color = Color.white;
                }
                else
                {
                    Gizmos.color = Color.yellow;
                }

                for (int p = 0; p < points.Count; ++p)
                {
                    Gizmos.DrawWireSphere(points[p], 0.1f);
                    Gizmos.DrawLine(points[p], points[(p + 1) % points.Count]);
                }
            }

            try
            {
                Gizmos.color = Color.green;
                for (int i = 0; i < polyResult.regions.Count; ++i)
                {
                    // Holes are skipped here and are triangulated only as part of the outer region
                    // they belong to.
                    if (holes[i] != -1) continue;

                    List<Vector2> points = polyResult.regions[i];

                    Poly2Tri.Polygon poly;

                    List<PolygonPoint> polyPoints = new List<PolygonPoint>();
                    foreach (Vector2 point in points)
                    {
                        polyPoints.Add(new PolygonPoint(point.x, point.y));
                    }

                    poly = new Poly2Tri.Polygon(polyPoints);

                    List<Polygon> holesPoly = new List<Polygon>();
                    
                    for (int j = 0; j < polyResult.regions.Count; ++j)
                    {
                        // Collects every region whose recorded parent is region i.
                        if (holes[j] != i) continue;

                        List<Vector2> pointsHoles = polyResult.regions[j];

                        polyPoints.Clear();

                        foreach (Vector2 point in pointsHoles)
                        {
                            polyPoints.Add(new PolygonPoint(point.x, point.y));
                        }

                        var hole = new Poly2Tri.Polygon(polyPoints);
                        holesPoly.Add(hole);
                    }

                    for (int j = 0; j < holesPoly.Count; ++j)
                    {
                        poly.AddHole(holesPoly[j]);
                    }

                    // Triangulates the outer polygon with its holes cut out, and the result is
                    // read from poly.Triangles.
                    P2T.Triangulate(poly);

                    foreach (DelaunayTriangle t in poly.Triangles)
                    {
                        TriangulationPoint p0 = t.Points[0];
                        // Walks the triangle's vertices in clockwise order, starting from its
                        // first point.
                        TriangulationPoint p1 = t.PointCWFrom(p0);
                        TriangulationPoint p2 = t.PointCWFrom(p1);

                        // Vector2 converts to Vector3 with z = 0, so the triangles are drawn in
                        // the XY plane.
                        Vector3 point0 = new Vector2(p0.Xf, p0.Yf);
                        Vector3 point1 = new Vector2(p1.Xf, p1.Yf);
                        Vector3 point2 = new Vector2(p2.Xf, p2.Yf);

                        Gizmos.DrawLine(point0, point1);
                        Gizmos.DrawLine(point1, point2);
                        Gizmos.DrawLine(point2, point0);
                    }
                }
            }
            catch (PointOnEdgeException)
            {
                // If Poly2Tri throws PointOnEdgeException, the remaining triangles are not drawn
                // and a red circle at the origin marks the failure.
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(Vector2.zero, 1.0f);
            }
        }
    }
}
