using UnityEngine;

public static class Vector3Extensions
{
    /// <summary>
    /// Drops z.
    /// </summary>
    public static Vector2 XY(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
  
    /// <summary>
    /// Only x and y are scanned; min and max keep the first point's z. Needs at least one point.
    /// </summary>
    public static Bounds GetBounds(this Vector3[] points)
    {
        Bounds result = new Bounds();
        //initialize max and min from first point
        Vector3 max = points[0];
        Vector3 min = points[0];
    
        for (int i = 1; i < points.Length; i++)
        {
            Vector3 currentPoint = points[i];
    
            //if current point's coordinates is higher than max, replace
            if (currentPoint.x > max.x)
                max.x = currentPoint.x;
            //otherwise check if it's lower than min
            else if (currentPoint.x < min.x)
                min.x = currentPoint.x;
    
            if (currentPoint.y > max.y)
                max.y = currentPoint.y;
            else if (currentPoint.y < min.y)
                min.y = currentPoint.y;
        }
    
        //set bounds' max and min coordinates to result
        result.SetMinMax(min, max);
    
        return result;
    }

    /// <summary>
    /// Sum of segment lengths; closed adds the segment from last back to first. Example:
    /// (0,0),(3,0),(3,4) gives 7 open and 12 closed. Closed with an empty array throws.
    /// </summary>
    public static float PathLength(this Vector3[] path, bool closed)
    {
        float result = 0;

        for (int i = 1; i < path.Length; i++)
        {
            result += Vector3.Distance(path[i - 1], path[i]);
        }

        if (closed)
        {
            result += Vector3.Distance(path[path.Length - 1], path[0]);
        }

        return result;
    }

    /// <summary>
    /// Compute path length by measuring sum of distances between control path points.
    /// </summary>
    public static float PathLength(this Vector2[] path, bool closed)
    {
        float result = 0;

        for (int i = 1; i < path.Length; i++)
        {
            result += Vector2.Distance(path[i - 1], path[i]);
        }

        if (closed)
        {
            result += Vector2.Distance(path[path.Length - 1], path[0]);
        }

        return result;
    }
}
