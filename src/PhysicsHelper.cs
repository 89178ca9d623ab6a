using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every query wrapper restores Physics2D.queriesStartInColliders before returning, so the global
/// setting is unchanged for other callers.
/// </summary>
public class PhysicsHelper
{
    // NOTE: Use the following methods in replacement of the default implementations. Using one Physics2D.queriesStartInColliders and
    // dodesn't allow to change the physics 2D queries settings in the middle of a fixed update cycle. Use the following methods to make sure
    // to detect is start collider state. The reason is to avoid specifing manually the setting (true or false) for each call
    // since it may be confusing.
    public static RaycastHit2D Raycast2D(Vector2 origin, Vector2 direction, float distance, int layerMask, bool startInColliders = false)
    {
        // The setting is global, so it is saved and put back around this one query and other
        // queries in the same step keep the setting they rely on.
        bool tmp = Physics2D.queriesStartInColliders;
        Physics2D.queriesStartInColliders = startInColliders;
        RaycastHit2D hitInfo = Physics2D.Raycast(origin, direction, distance, layerMask);
        Physics2D.queriesStartInColliders = tmp;

        return hitInfo;
    }

    public static RaycastHit2D Raycast2D(Vector2 origin, Vector2 direction, float distance, int layerMask, bool startInColliders, Collider2D[] excludeColliders)
    {
        bool tmp = Physics2D.queriesStartInColliders;
        Physics2D.queriesStartInColliders = startInColliders;
        // RaycastAll returns hits ordered by distance, so the first hit whose collider is not
        // excluded is the nearest allowed one. The setting is restored before filtering because
        // only the query needs it.
        RaycastHit2D[] hits = Physics2D.RaycastAll(origin, direction, distance, layerMask);
        Physics2D.queriesStartInColliders = tmp;

        for (int i = 0; i < hits.Length; ++i)
        {
            if (excludeColliders == null || Array.IndexOf(excludeColliders, hits[i].collider) < 0)
            {
                return hits[i];
            }
        }

        // When every hit was excluded, or nothing was hit, this default hit has a null collider
        // and tests false like a missed Physics2D.Raycast.
        return new RaycastHit2D();
    }

    public static RaycastHit2D Linecast2D(Vector2 start, Vector2 end, int layerMask, bool startInColliders = false)
    {
        bool tmp = Physics2D.queriesStartInColliders;
        Physics2D.queriesStartInColliders = startInColliders;
        RaycastHit2D hitInfo = Physics2D.Linecast(start, end, layerMask);
        Physics2D.queriesStartInColliders = tmp;

        return hitInfo;
    }

    /// <summary>
    /// This follows the same exclusion rule as the Raycast2D overload: it returns the nearest hit
    /// on the line whose collider is not listed, else a default hit.
    /// </summary>
    public static RaycastHit2D Linecast2D(Vector2 start, Vector2 end, int layerMask, bool startInColliders, Collider2D[] excludeColliders)
    {
        bool tmp = Physics2D.queriesStartInColliders;
        Physics2D.queriesStartInColliders = startInColliders;
        RaycastHit2D[] hits = Physics2D.LinecastAll(start, end, layerMask);
        Physics2D.queriesStartInColliders = tmp;

        for (int i = 0; i < hits.Length; ++i)
        {
            if (excludeColliders == null || Array.IndexOf(excludeColliders, hits[i].collider) < 0)
            {
                return hits[i];
            }
        }

        return new RaycastHit2D();
    }

    public static List<RaycastHit2D> Linecast2DAll(Vector2 start, Vector2 end, int layerMask, bool startInColliders, Collider2D[] excludeColliders)
    {
        bool tmp = Physics2D.queriesStartInColliders;
        Physics2D.queriesStartInColliders = startInColliders;
        // The array is copied into a list so excluded colliders can be removed in place, and the
        // remaining hits keep their distance order.
        List<RaycastHit2D> hits = new List<RaycastHit2D>(Physics2D.LinecastAll(start, end, layerMask));
        Physics2D.queriesStartInColliders = tmp;

        // A null or empty exclusion array returns every hit.
        if (excludeColliders != null && excludeColliders.Length > 0)
        {
            hits.RemoveAll(x => Array.IndexOf(excludeColliders, x.collider) >= 0);
        }

        return hits;
    }

    // Does a raycast on left side and right side of the Transform and outputs the results 
    public static void DoubleRaycastDown(Vector3 rayOrigin, Vector3 rayDirection, float rayLength, Vector2 rayOffset, int defaultTerrainLayerMask, out RaycastHit2D leftHitInfo, out RaycastHit2D rightHitInfo, Collider2D[] excludeColliders = null)
    {
        // NOTE: II inverse two time because our ray direction is facing down and else we would use Vector3.Cross(Vector3.back, direction) which is practical at some point for perp() alteration
        Vector3 orientationUp = -rayDirection;
        // This is up turned a quarter turn clockwise, with z used as a swap slot. For example, a
        // direction of (0,-1) gives up (0,1) and right (1,0).
        Vector3 orientationRight = orientationUp;
        // perp
        orientationRight.z = -orientationRight.x; orientationRight.x = orientationRight.y; orientationRight.y = orientationRight.z;
        // The scratch z is cleared so the side offset stays in the 2D plane.
        orientationRight.z = 0f;

        // Both origins are raised by rayOffset.y against the ray direction and spread by
        // rayOffset.x to each side. The offsets follow the ray direction, not the world axes.
        Ray2D rayDownLeft = new Ray2D(rayOrigin + (rayOffset.y * orientationUp) - (rayOffset.x * orientationRight), rayDirection);
        Ray2D rayDownRight = new Ray2D(rayOrigin + (rayOffset.y * orientationUp) + (rayOffset.x * orientationRight), rayDirection);
        Debug.DrawRay(rayDownLeft.origin, rayDownLeft.direction * rayLength, Color.yellow);
        Debug.DrawRay(rayDownRight.origin, rayDownRight.direction * rayLength, Color.red);

        // With startInColliders false, a ray whose origin sits inside terrain does not report that
        // collider.
        leftHitInfo = Raycast2D(rayDownLeft.origin, rayDownLeft.direction, rayLength, defaultTerrainLayerMask, false, excludeColliders);
        rightHitInfo = Raycast2D(rayDownRight.origin, rayDownRight.direction, rayLength, defaultTerrainLayerMask, false, excludeColliders);
    }

    /// <summary>
    /// This tilts towards the slope between two ground hits, such as those from DoubleRaycastDown.
    /// Both hits should be at distinct points, because equal points normalize to a zero vector.
    /// </summary>
    public static void PositionOnTerrain(Transform transform, RaycastHit2D leftHitInfo, RaycastHit2D rightHitInfo, float rotationFactor, float positionOffsetY, out Vector3 position, out float rotation)
    {
        // This takes the direction from the right hit to the left hit and turns it clockwise. For
        // example, hits at (-1,0) and (1,0) give (-1,0) and then the normal (0,1). Swapping the
        // hits flips the normal downwards.
        Vector3 normalToUse = (Vector3)(leftHitInfo.point - rightHitInfo.point).normalized;
        normalToUse.z = -normalToUse.x; normalToUse.x = normalToUse.y; normalToUse.y = normalToUse.z; normalToUse.z = 0f; // perp
        Vector3 pointToUse = (Vector3)(0.5f * (leftHitInfo.point + rightHitInfo.point));

        Quaternion totalRot = Quaternion.FromToRotation(Vector3.up, normalToUse);
        // rotationFactor is the Slerp blend, clamped to 0..1: 0 keeps the current rotation and 1
        // snaps to the slope.
        Quaternion newRot = Quaternion.Slerp(transform.rotation, totalRot, rotationFactor);

        // eulerAngles.z lies in 0..360, so a small clockwise tilt reads near 360 rather than as a
        // negative value.
        rotation = newRot.eulerAngles.z;

        // lastly lets get a point on our terrain from raycast
        position = pointToUse + newRot * Vector3.up * positionOffsetY;
    }

    #region Collider2D methods
    // Get shortest distance to collider   http://answers.unity3d.com/questions/396509/get-shortest-distance-to-collider.html
    // How to find Nearest point on edge collider 2d   http://answers.unity3d.com/questions/1014060/how-to-find-nearest-point-on-edge-collider-2d.html
    public static Vector3 GetNearestColliderPoint(Collider2D collider, Vector3 point)
    {
        // The ids are discarded, and this overload only returns the point.
        int pathId, pointId;
        return GetNearestColliderPoint(collider, point, out pathId, out pointId);
    }
    /// <summary>
    /// Get the nearest point that is on the edge of a Collider2D.
    /// </summary>
    /// <param name="collider">The collider2D to check for.</param>
    /// <param name="point">The point in space that we search the collider around for.</param>
    /// <param name="pathId">The index of the path in the Collider2D object.</param>
    /// <param name="pointId">The index of the point in the path.</param>
    /// <returns>The point that is the nearest to collider from point.</returns>
    public static Vector3 GetNearestColliderPoint(Collider2D collider, Vector3 point, out int pathId, out int pointId)
    {
        // Only PolygonCollider2D is searched. For other types, or a polygon without paths, result
        // stays zero and the collider transform's position is returned with both ids at -1.
        Vector3 result = Vector3.zero;
        float nearestSqrDistance = float.PositiveInfinity;

        pathId = -1;
        pointId = -1;

        if (collider is PolygonCollider2D)
        {
            PolygonCollider2D postPoly = collider as PolygonCollider2D;
            // All distances are ranked in the collider's local space.
            Vector2 pointInLocalSpace = collider.transform.InverseTransformPoint(point); // Local space not world!

            for (int p = 0; p < postPoly.pathCount; p++) // for each path
            {
                Vector2[] path = postPoly.GetPath(p);

                // Find point closest to given point
                int closestIndex = 0; float closestSqrMagnitude = float.PositiveInfinity;
                for (int i = 0; i < path.Length; i++) // for each point in given path
                {
                    Vector2 toPoint = path[i]; // InverseTransformPoint not needed
                    Vector2 fromPointToTarget = toPoint - pointInLocalSpace; // Create a line from the point of the current iteration to our target point
                    float crtSqrMagnitude = fromPointToTarget.sqrMagnitude; // We just want the lowest distance regardless of direction and thus we ignore the normalization of the vector by not taking the magnitude
                    if (crtSqrMagnitude < closestSqrMagnitude)
                    {
                        closestSqrMagnitude = crtSqrMagnitude;
                        closestIndex = i;
                    }
                }

                // Determine edge segment that crosses closestIndex
                int prevId = (closestIndex + path.Length - 1) % path.Length;
                // Neighbours wrap around the closed path, so with 5 points vertex 0 has neighbours
                // 4 and 1.
                int nextId = (closestIndex + 1) % path.Length;

                // Finally project given position on both segments and find again which of the two projections is the closest to the point
                Vector2 projectedPoint = MathHelper.Vector3ProjectOnSegment(pointInLocalSpace, path[closestIndex], path[prevId]);
                Vector2 nextProjectedPoint = MathHelper.Vector3ProjectOnSegment(pointInLocalSpace, path[closestIndex], path[nextId]);
                Debug.DrawLine(collider.transform.TransformPoint(path[closestIndex]), collider.transform.TransformPoint(path[prevId]), Color.white);
                Debug.DrawLine(collider.transform.TransformPoint(path[closestIndex]), collider.transform.TransformPoint(path[nextId]), Color.gray);

                float projectedPointSqrMagnitude = (projectedPoint - pointInLocalSpace).sqrMagnitude;
                float nextProjectedPointSqrMagnitude = (nextProjectedPoint - pointInLocalSpace).sqrMagnitude;
                // The nearer of the two edge projections is kept only if it also beats every
                // earlier path. pointId records the nearest vertex, not the edge.
                if (projectedPointSqrMagnitude < nextProjectedPointSqrMagnitude && projectedPointSqrMagnitude < nearestSqrDistance)
                {
                    result = projectedPoint;
                    nearestSqrDistance = projectedPointSqrMagnitude;

                    pathId = p; pointId = closestIndex;
                }
                else if (nextProjectedPointSqrMagnitude < nearestSqrDistance)
                {
                    result = nextProjectedPoint;
                    nearestSqrDistance = nextProjectedPointSqrMagnitude;

                    pathId = p; pointId = closestIndex;
                }
            }
        }

        return collider.transform.TransformPoint(result);
    }
    /// <summary>
    /// This refines around a previous result. pathId and pointId must already be valid indices, for
    /// example from GetNearestColliderPoint. pointId moves to the endpoint nearest the new
    /// projection, and pathId is never changed.
    /// </summary>
    public static Vector2 GetNearestColliderPointFromPath(Collider2D collider, Vector2 point, ref int pathId, ref int pointId)
    {
        Vector3 result = Vector3.zero;

        if (collider is PolygonCollider2D)
        {
            PolygonCollider2D postPoly = collider as PolygonCollider2D;
            Vector2 pointInLocalSpace = collider.transform.InverseTransformPoint(point); // Local space not world!

            Vector2[] path = postPoly.GetPath(pathId);

            int closestIndex = pointId;
            float closestSqrMagnitude = float.PositiveInfinity;

            // Make only 1 cycles but loop twice to check on both sides (left and right) if projection is found to update path id and point id
            // or update them if it is on the other side.
            int sign = 1;
            // Segments start at offsets 0, -1, +1, -2, +2 from pointId, from sign*(i+1)/2 with
            // integer division. Four segments are tried, each accepted improvement grants one
            // more, and there are never more than path.Length in total.
            for (int j = 4, i=0; i < path.Length && j > 0; j--, i++) // for each path segments
            {
                int currInd = MathHelper.Modulo(pointId + sign * (i+1) / 2, path.Length);
                Vector2 segmentStart = path[currInd];
                Vector2 segmentEnd = path[(currInd + 1) % path.Length];

                float t;
                Vector2 projection = MathHelper.Vector2ProjectOnSegmentAndGetRatio(pointInLocalSpace, segmentStart, segmentEnd, out t);
                Vector3 projToPoint = (projection - pointInLocalSpace);
                float crtProjSqrMagnitude = projToPoint.sqrMagnitude;
                if (crtProjSqrMagnitude < closestSqrMagnitude)
                {
                    // A projection counts only when the way from the point to it runs along the
                    // segment's right perpendicular: the point lies outside a clockwise outline.
                    Vector2 normal = MathHelper.Vector2GetRightPerp(segmentEnd - segmentStart);
                    // Detect if normal and projection on segment are in the same direction
                    if(Vector2.Dot(normal, projToPoint) > 0f)
                    {
                        closestSqrMagnitude = crtProjSqrMagnitude;
                        closestIndex = currInd;
                        result = (Vector3)projection;
                        // A t below 0.5 means the projection is nearer the segment start, which
                        // becomes the new pointId; otherwise the segment end does.
                        if (t < 0.5f)
                        {
                            pointId = currInd;
                        }
                        else
                        {
                            pointId = (currInd + 1) % path.Length;
                        }

                        j++;
                    }
                }

                sign *= -1;
            }
        }

        // If no segment was accepted, result is still zero and the transform's position is
        // returned.
        return collider.transform.TransformPoint(result);
    }
    // Find the nearest point on collider from point
    public static bool GetRayIntersectionColliderPoint(Collider2D collider, Vector3 origin, Vector3 direction, out float t, out Vector2 point, out Vector2 normal)
    {
        // These are the values for the false case. normal is never changed after this.
        t = float.PositiveInfinity;
        point = origin;
        normal = direction;

        if(collider is PolygonCollider2D)
        {
            int insideResult = 0;
            PolygonCollider2D postPoly = collider as PolygonCollider2D;
            Vector2 pointInLocalSpace = collider.transform.InverseTransformPoint(origin); // Local space not world!
            // t is measured along this local-space ray, not in world units.
            Vector2 directionInLocalSpace = collider.transform.InverseTransformDirection(direction);
            Ray2D ray = new Ray2D(pointInLocalSpace, directionInLocalSpace);

            for (int p = 0; p < postPoly.pathCount; p++) // for each path
            {
                Vector2[] path = postPoly.GetPath(p);
                // closestIndex only feeds the debug line drawn below.
                int closestIndex = 0;

                for (int i = 0; i < path.Length; i++) // for each path segment
                {
                    Vector2 crtPoint = path[i];
                    Vector2 nextPoint = path[(i+1) % path.Length];

                    // Intersect ray with segment
                    // http://stackoverflow.com/a/14320976/3493998
                    float crtT;
                    if (MathHelper.Ray2DIntersectsSegment(ray, crtPoint, nextPoint, float.PositiveInfinity, out crtT))
                    {
                        // Every crossed edge of every path is counted, not only the nearest one.
                        insideResult++;
                        if (crtT < t)
                        {
                            t = crtT;
                            point = ray.GetPoint(t);
                            closestIndex = i;
                        }
                    }
                }

                int next = (closestIndex + 1) % path.Length;
                Debug.DrawLine(collider.transform.TransformPoint(path[closestIndex]), collider.transform.TransformPoint(path[next]), Color.gray);
                Debug.DrawLine(origin, collider.transform.TransformPoint(point), Color.white);
            }

            // If we only want closest point then we have to test if point is inside or outside to detect the direction
            if (insideResult > 0 && insideResult % 2 == 0) // Outside only if even
            {
                // An even, non-zero crossing count means the origin is outside. A ray from outside
                // through a convex shape crosses 2 edges, but one from inside crosses only 1. Only
                // in this case is point moved to world space and true returned.
                point = (Vector2)collider.transform.TransformPoint(point);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The dispatch orders each pair as circle, then box, then polygon, so only six pair methods
    /// are needed. Any other collider type gives false.
    /// </summary>
    public static bool GetCollider2DIntersects(Collider2D col1, Collider2D col2)
    {
        if (col1 is CircleCollider2D)
        {
            return GetCollider2DIntersects(col1 as CircleCollider2D, col2);
        }
        else if (col1 is BoxCollider2D)
        {
            return GetCollider2DIntersects(col1 as BoxCollider2D, col2);
        }
        else if (col1 is PolygonCollider2D)
        {
            return GetCollider2DIntersects(col1 as PolygonCollider2D, col2);
        }

        return false;
    }

    public static bool GetCollider2DIntersects(CircleCollider2D col1, Collider2D col2)
    {
        if (col2 is CircleCollider2D)
        {
            return GetCollider2DIntersects(col1, col2 as CircleCollider2D);
        }
        else if (col2 is BoxCollider2D)
        {
            return GetCollider2DIntersects(col1, col2 as BoxCollider2D);
        }
        else if (col2 is PolygonCollider2D)
        {
            return GetCollider2DIntersects(col1, col2 as PolygonCollider2D);
        }

        return false;
    }

    public static bool GetCollider2DIntersects(BoxCollider2D col1, Collider2D col2)
    {
        if (col2 is CircleCollider2D)
        {
            return GetCollider2DIntersects(col2 as CircleCollider2D, col1);
        }
        else if (col2 is BoxCollider2D)
        {
            return GetCollider2DIntersects(col1, col2 as BoxCollider2D);
        }
        else if (col2 is PolygonCollider2D)
        {
            return GetCollider2DIntersects(col1, col2 as PolygonCollider2D);
        }

        return false;
    }

    public static bool GetCollider2DIntersects(PolygonCollider2D col1, Collider2D col2)
    {
        if (col2 is CircleCollider2D)
        {
            return GetCollider2DIntersects(col2 as CircleCollider2D, col1);
        }
        else if (col2 is BoxCollider2D)
        {
            return GetCollider2DIntersects(col2 as BoxCollider2D, col1);
        }
        else if (col2 is PolygonCollider2D)
        {
            return GetCollider2DIntersects(col1, col2 as PolygonCollider2D);
        }

        return false;
    }

    public static bool GetCollider2DIntersects(CircleCollider2D col1, CircleCollider2D col2)
    {
        Vector2 center1 = col1.transform.TransformPoint(col1.offset);
        Vector2 center2 = col2.transform.TransformPoint(col2.offset);
        float radiusSum = col1.radius + col2.radius;
        // The test is strict, so circles that only touch do not intersect.
        return (center1 - center2).sqrMagnitude < radiusSum * radiusSum;
    }
    public static bool GetCollider2DIntersects(CircleCollider2D col1, BoxCollider2D col2)
    {
        Vector2 center1 = col1.transform.TransformPoint(col1.offset);
        // The circle centre is tested in the box's local space, where the box is axis-aligned
        // around its offset.
        center1 = col2.transform.InverseTransformPoint(center1);
        float rad1 = col1.radius;

        Vector2 offsetX = Vector2.right * 0.5f * col2.size.x;
        Vector2 offsetY = Vector2.up * 0.5f * col2.size.y;

        Vector2[] corners = new Vector2[4];
        // The corners go counter-clockwise from the bottom right.
        corners[0] = col2.offset + offsetX - offsetY;
        corners[1] = col2.offset + offsetX + offsetY;
        corners[2] = col2.offset - offsetX + offsetY;
        corners[3] = col2.offset - offsetX - offsetY;

        return MathHelper.IntersectPolygonCircle(corners, 4, center1, rad1);
    }
    public static bool GetCollider2DIntersects(CircleCollider2D col1, PolygonCollider2D col2)
    {
        Vector2 center1 = col1.transform.TransformPoint(col1.offset);
        center1 = col2.transform.InverseTransformPoint(center1);
        float rad1 = col1.radius;

        return MathHelper.IntersectPolygonCircle(col2.points, col2.points.Length, center1, rad1);
    }
    public static bool GetCollider2DIntersects(BoxCollider2D col1, BoxCollider2D col2)
    {
        Vector2 offsetX = Vector2.right * 0.5f * col1.size.x;
        Vector2 offsetY = Vector2.up * 0.5f * col1.size.y;

        Vector2[] corners = new Vector2[4];
        corners[0] = col1.offset + offsetX - offsetY;
        corners[1] = col1.offset + offsetX + offsetY;
        corners[2] = col1.offset - offsetX + offsetY;
        corners[3] = col1.offset - offsetX - offsetY;

        // Convert to col2's local space so that we don't need to transform col2
        for (int i = 0; i < 4; ++i)
        {
            // TransformPoint must come first, because the corners start in col1's local space.
            corners[i] = col1.transform.TransformPoint(corners[i]);
            corners[i] = col2.transform.InverseTransformPoint(corners[i]);
        }

        offsetX = Vector2.right * 0.5f * col2.size.x;
        offsetY = Vector2.up * 0.5f * col2.size.y;

        Vector2[] corners2 = new Vector2[4];
        corners2[0] = col2.offset + offsetX - offsetY;
        corners2[1] = col2.offset + offsetX + offsetY;
        corners2[2] = col2.offset - offsetX + offsetY;
        corners2[3] = col2.offset - offsetX - offsetY;

        return MathHelper.IntersectPolygonPolygon(corners, 4, corners2, 4);
    }
    public static bool GetCollider2DIntersects(BoxCollider2D col1, PolygonCollider2D col2)
    {
        Vector2 offsetX = Vector2.right * 0.5f * col1.size.x;
        Vector2 offsetY = Vector2.up * 0.5f * col1.size.y;

        Vector2[] corners = new Vector2[4];
        corners[0] = col1.offset + offsetX - offsetY;
        corners[1] = col1.offset + offsetX + offsetY;
        corners[2] = col1.offset - offsetX + offsetY;
        corners[3] = col1.offset - offsetX - offsetY;

        // Convert to col2's local space so that we don't need to transform col2
        for (int i = 0; i < 4; ++i)
        {
            corners[i] = col1.transform.TransformPoint(corners[i]);
            corners[i] = col2.transform.InverseTransformPoint(corners[i]);
        }

        return MathHelper.IntersectPolygonPolygon(corners, 4, col2.points, col2.points.Length);
    }
    public static bool GetCollider2DIntersects(PolygonCollider2D col1, PolygonCollider2D col2)
    {
        // For method 2 only the transform in col2's local space is enough
        Vector2[] corners = col1.points;
        for (int i = 0; i < corners.Length; ++i)
        {
            corners[i] = col1.transform.TransformPoint(corners[i]);
            corners[i] = col2.transform.InverseTransformPoint(corners[i]);
        }

        return MathHelper.IntersectPolygonPolygon(corners, corners.Length, col2.points, col2.points.Length);
    }
    #endregion

    #region Haxe classes
    /// <summary>
    /// The class is Serializable so mass, friction, springConstant and springOrigin are stored with
    /// their owner. The NonSerialized state is not stored with them.
    /// </summary>
    [Serializable]
    public class Spring
    {
        // Default constant for using the spring constructor
        public const float DefaultMass = 0.5f;
        public const float DefaultFriction = 0.9f;
        public const float DefaultSpringConstant = 1f;

        public float springOrigin;

        // Optional parameters and external values that are usefull at times, they are set by the constructor by default
        public float mass = DefaultMass;
        public float friction = DefaultFriction;
        public float springConstant = DefaultSpringConstant;

        // Values modified by the Simulate method
        [NonSerialized]
        public float pos;
        [NonSerialized]
        public float velocity;
        [NonSerialized]
        public float force;

        /// <summary>
        /// This keeps the field defaults, so pos, velocity and force start at 0.
        /// </summary>
        public Spring()
        {

        }

        public Spring(float setMass, float setFriction, float setSpringConstant, float setSpringOrigin, float setInitialPos)
        {
            mass = setMass;
            friction = setFriction;
            springConstant = setSpringConstant;
            springOrigin = setSpringOrigin;
            pos = setInitialPos;
            force = 0.0f;
            velocity = 0.0f;
        }

        /// <summary>
        /// As a worked step with the defaults, origin 0, pos 1 and timeChange 0.1: force is -1,
        /// velocity -2, pos becomes 0.8, then force becomes -0.91. mass must be non-zero. Once
        /// timeChange * friction reaches 1, the force is cleared completely.
        /// </summary>
        public void Simulate(float timeChange)
        {
            // A zero step returns before adding spring force, so a paused frame leaves the state
            // unchanged.
            if(timeChange == 0f)
            {
                return;
            }
            //Spring formula
            force += (springOrigin - pos) * springConstant;
            //F = M * A then A = F / M

            // Momentum separated from Force
            velocity = force / mass;
            //Euler
            pos += timeChange * velocity;
            //Reset force
            // Never let friction be 0.0f or below!
            // or at much as 1.0f or higher!
            force *= 1f - Mathf.Min(timeChange * friction, 1f);
        }

        /// <summary>
        /// This also moves springOrigin back to 0, while mass, friction and springConstant are
        /// kept.
        /// </summary>
        public void Reset()
        {
            this.force = 0.0f;
            this.velocity = 0.0f;
            this.springOrigin = 0.0f;
            this.pos = 0.0f;
        }
    }
    #endregion
}
