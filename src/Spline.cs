using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws a chain of nodes as a Bezier or Catmull-Rom curve in the editor, and samples positions
/// along the Bezier form.
/// </summary>
public class Spline : MonoBehaviour
{
    public enum eSplineType
    {
        Bezier = 0,
        CatmullRom
    }

    public eSplineType splineType;

    public List<Transform> nodes;

    [SerializeField]
    int sampleResolution = 10;

    public int SampleResolution
    {
        get { return sampleResolution; }
        // Values set through this property are kept between 1 and 32 samples.
        set { sampleResolution = Mathf.Clamp( value, 1, 32 ); }
    }

    //how round is the curve at the control points. high values will 'overshoot' and look 'unattached' to the control point
    public float bezierCPOffset = 0.5f;

    void OnDrawGizmos()
    {
        // A curve needs at least two nodes.
        if ( nodes == null || nodes.Count < 2 ) return;

        for ( int i = nodes.Count - 1; i >= 0; i-- )
        {
            if ( nodes[ i ] == null )
            {
                nodes.RemoveAt( i );
            }
        }

        switch ( splineType )
        {
            case eSplineType.Bezier:
                {
                    List<Vector3> points = new List<Vector3>();
                    for ( int i = 0; i < nodes.Count - 1; i++ )
                    {
                        // Control arm length follows the gap to the next node, clamped to 0.1..15;
                        // nodes 20 apart with an offset of 0.5 put each control point 7.5 units
                        // out.
                        float cpDist = Mathf.Clamp( Vector3.Distance( nodes[ i ].position, nodes[ i + 1 ].position ), 0.1f, 15.0f );
                        points.Add( nodes[ i ].position );
                        //use the node's up vector as the control point direction. given a road made of bezier nodes, this control point
                        //direction will line the road up with the curve of the road.
                        points.Add( nodes[ i ].position + nodes[ i ].up * bezierCPOffset * cpDist );
                        // The incoming control point sits behind the next node along its up
                        // vector, so the curve leaves and enters every node along that node's up
                        // direction.
                        points.Add( nodes[ i + 1 ].position - nodes[ i + 1 ].up * bezierCPOffset * cpDist );
                    }
                    // Each segment adds three points and the last node closes the list: 3 nodes
                    // give 7 points.
                    points.Add( nodes[ nodes.Count - 1 ].position );

                    Gizmos.color = Color.red;

                    List<Vector3> debugPoints;
                    if ( MathHelper.Bezier( points, out debugPoints, sampleResolution ) )
                    {
                        for ( int i = 0; i < debugPoints.Count - 1; i++ )
                        {
                            Gizmos.DrawLine( debugPoints[ i ], debugPoints[ i + 1 ] );
                        }
                    }
                    break;
                }

            case eSplineType.CatmullRom:
                {
                    List<Vector3> points = new List<Vector3>();
                    foreach ( var node in nodes ) points.Add( node.position );

                    Gizmos.color = Color.red;

                    List<Vector3> debugPoints;
                    if ( MathHelper.CatmullRom( points, out debugPoints, sampleResolution, true ) )
                    {
                        for ( int i = 0; i < debugPoints.Count - 1; i++ )
                        {
                            Gizmos.DrawLine( debugPoints[ i ], debugPoints[ i + 1 ] );
                        }
                    }
                    break;
                }
        }
    }

    //gets a position on a spline - NOT A PLANE - based on the global transform
    //t is the normalized distance along the path, where 0 <= t <= 1 (0 is the first node, 1 is the last node)
    public Vector3 GetSplinePosition( float t )
    {
        int segment = 0;
        // With two nodes the only segment is 0 and t is used as it is.
        if ( nodes.Count > 2 )
        {
            // Example: 5 nodes give chunks of 0.25; t = 0.6 lands on segment 2 with a local t of
            // 0.4.
            float dist = 1f / ( nodes.Count - 1 );    //how long is any given 'chunk' of the line, in normalized distance?
            segment = Mathf.Min( Mathf.FloorToInt( t / dist ), nodes.Count - 2 );   //what segment is 't' on? t = 1 ends the last one
            t -= segment * dist;                      //find out how far along on that particular segment we are by subtracting off the previous lengths
            t /= dist;                                //convert that normalized distance back into a full 0 - 1 range.
        }

        // Same control points as the Bezier gizmo, so samples follow the drawn curve.
        float cpDist = Mathf.Clamp( Vector3.Distance( nodes[ segment ].position, nodes[ segment + 1 ].position ), 0.1f, 15.0f );

        Vector3 p0 = nodes[ segment ].position;
        Vector3 p1 = nodes[ segment ].position + nodes[ segment ].up * bezierCPOffset * cpDist;
        Vector3 p2 = nodes[ segment + 1 ].position - nodes[ segment + 1 ].up * bezierCPOffset * cpDist;
        Vector3 p3 = nodes[ segment + 1 ].position;

        return MathHelper.PointOnBezierCurve( p0, p1, p2, p3, t );
    }

    //gets a position and tangent on a spline - NOT A PLANE - based on the global transform
    //t is the normalized distance along the path, where 0 <= t <= 1 (0 is the first node, 1 is the last node)
    public void GetSplinePositionAndTangent( float t, out Vector3 position, out Vector3 tangent )
    {
        // With more than two nodes, t = 1 would make the last node a segment start with no node
        // after it, so the end node and its up vector are returned directly.
        if ( t >= 1f )
        {
            position = nodes[ nodes.Count - 1 ].position;
            tangent = nodes[ nodes.Count - 1 ].up;
            return;
        }

        int segment = 0;
        if ( nodes.Count > 2 )
        {
            float dist = 1f / ( nodes.Count - 1 );    //how long is any given 'chunk' of the line, in normalized distance?
            segment = Mathf.FloorToInt( t / dist );   //what segment is 't' on?
            t -= segment * dist;                      //find out how far along on that particular segment we are by subtracting off the previous lengths
            t /= dist;                                //convert that normalized distance back into a full 0 - 1 range.
        }

        float cpDist = Mathf.Clamp( Vector3.Distance( nodes[ segment ].position, nodes[ segment + 1 ].position ), 0.1f, 15.0f );

        Vector3 p0 = nodes[ segment ].position;
        Vector3 p1 = nodes[ segment ].position + nodes[ segment ].up * bezierCPOffset * cpDist;
        Vector3 p2 = nodes[ segment + 1 ].position - nodes[ segment + 1 ].up * bezierCPOffset * cpDist;
        Vector3 p3 = nodes[ segment + 1 ].position;

        position = MathHelper.PointOnBezierCurve( p0, p1, p2, p3, t );
        tangent = MathHelper.TangentOnBezierCurve( p0, p1, p2, p3, t );
    }
}
