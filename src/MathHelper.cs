/*
 * Stateless geometry helpers for Unity, all reached through static calls on MathHelper: vector and
 * quaternion utilities, cubic Bezier and Catmull-Rom sampling, ray tests against segments,
 * triangles and meshes, separating-axis overlap for convex polygons and circles, polygon clipping,
 * convex hulls, spring integration and a cube/sphere mapping. Several methods build on others:
 * Vector2RotateTowards combines Vector2GetAngle with Vector2Rotate, MeshRaycast runs
 * RayIntersectsTriangle on each triangle, and both overlap tests measure shapes with
 * PolygonInterval. No state is kept between calls apart from the static zero Point. CatmullRom
 * inserts into the list passed to it, and ComputeConvexHull can sort its input in place.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class MathHelper {

	[System.Serializable]
	public struct Point : System.IEquatable<Point>
	{
		public int x;

		public int y;


		public Point(int px, int py)
		{
			x = px;
			y = py;
		}


		/// <summary>
		/// Static accessor for zero points
		/// </summary>
		static private Point zeroPoint = new Point();
		/// <summary>
		/// Returns (0,0); because Point is a struct, each read hands back a copy and callers cannot
		/// change the shared value.
		/// </summary>
		static public Point Zero
		{
			get { return zeroPoint; }
		}
		
		public override bool Equals (object obj)
		{
			return (obj is Point) && Equals ((Point)obj);
		}
		
		public bool Equals(Point other)
		{
			return x == other.x && y == other.y;
		}
		
		public override int GetHashCode ()
		{
			// Equal points always give equal hashes; distinct points can collide, for example
			// (1,2) and (2,1) both hash to 3.
			return x ^ y;
		}

		public override string ToString ()
		{
			return "{X:" + x + " Y:" + y + "}";
		}

		
		public static bool operator == (Point a, Point b)
		{
			return a.Equals (b);
		}
		
		public static bool operator != (Point a, Point b)
		{
			return !a.Equals (b);
		}
	}
	
	/// <summary>
	/// RayIntersectsTriangle only checks for Front, which makes the test one-sided; Back and
	/// FrontBack both take the two-sided path.
	/// </summary>
	public enum Culling
	{
		Back = 1,
		Front = 2,
		FrontBack = 4
	};

	public struct Line
	{
		public Vector2 point;
		public Vector2 direction;
	}
	
	public static bool EqualsWithEpsilon(float a, float b, float epsilon)
	{
		// Inclusive on both ends: a=1.05, b=1, epsilon=0.1 gives true, and a=1.1 still gives true.
		return (b - epsilon) <= a && a <= (b + epsilon);
	}
	
	public static int Modulo(int a, int b)
	{
		// C# % keeps the sign of a, so b is added and % applied again to land in [0, b) for
		// positive b: a=-1, b=3 gives -1, then 2, then 2. An int b of 0 throws
		// DivideByZeroException.
		return (a % b + b) % b;
	}

	public static float Modulo(float a, float b)
	{
		// Same wrap as the int version; a zero b yields NaN instead of throwing.
		return (a % b + b) % b;
	}
	
	public static float RatioToRange(float r, float min, float max)
	{
		// Unclamped linear map: r=0.5, min=10, max=20 gives 15, and r=2 gives 30.
		return r * (max - min) + min;
	}
	
	public static float RatioToRangeClamped(float r, float min, float max)
	{
		return Mathf.Clamp(r, 0, 1.0f) * (max - min) + min;
	}
	
	public static float RangeToRatioClamped(float v, float min, float max)
	{
		// Inverse of RatioToRangeClamped: v=15 in [10,20] gives 0.5. An empty range returns 0 so
		// the division never runs with a zero divisor.
		return (min != max) ? Mathf.Clamp((v - min)/(max - min), 0, 1.0f) : 0.0f;
	}
	
	public static float Vector2GetDeterminant(Vector2 v1, Vector2 v2)
	{
		// Z component of the 2D cross product: (1,0) with (0,1) gives 1, positive when v2 lies
		// counter-clockwise of v1.
		return v1.x * v2.y - v1.y * v2.x;
	}
	
	public static float Vector2GetMagnitudeAndNormalize(ref Vector2 v)
	{
		float mag = v.magnitude;
		// Vectors of length 1e-5 or less are left unchanged, so a near-zero input never blows up;
		// the original length is returned either way.
		if (mag > 0.00001f)
			v /= mag;
		return mag;
	}
	
	public static Vector2 Vector2GetRightPerp(Vector2 v)
	{
		// Clockwise quarter turn: (1,0) becomes (0,-1); Vector2GetLeftPerp turns it to (0,1).
		return new Vector2(v.y, -v.x);
	}
	
	public static Vector2 Vector2GetLeftPerp(Vector2 v)
	{
		return new Vector2(-v.y, v.x);
	}
	
	public static Vector2 Vector2GetReflect(Vector2 v, Vector2 n)
	{
		Vector2 tmp = Vector2.Dot(v, n) * n;
		// Computes v - 2(v·n)n, which is a true reflection only when n is unit length: v=(1,-1),
		// n=(0,1) gives (1,1).
		return v - tmp - tmp;
	}
	
	public static float Vector2GetAngle(Vector2 v1, Vector2 v2)
	{
		// Vector2.Angle is unsigned degrees in [0,180]; the cross-product sign makes
		// counter-clockwise positive, so (1,0) to (0,-1) gives -90. Mathf.Sign returns 1 for 0, so
		// collinear vectors come out positive.
		float sign = Mathf.Sign(v1.x * v2.y - v1.y * v2.x);
		return Vector2.Angle(v1, v2) * sign;
	}

	public static Vector2 Vector2Rotate(Vector2 v, float radians)
	{
        float sin = Mathf.Sin(radians);
        float cos = Mathf.Cos(radians);
        
        float tx = v.x;
        float ty = v.y;

        // Counter-clockwise rotation matrix: (1,0) turned by pi/2 gives about (0,1). Length is
        // preserved.
        return new Vector2((cos * tx) - (sin * ty), (sin * tx) + (cos * ty));
	}

	/// <summary>
	/// Vector2GetAngle returns degrees but Vector2Rotate takes radians, so the angle is turned into
	/// radians before it is clamped and passed on.
	/// </summary>
	public static Vector2 Vector2RotateTowards(Vector2 v1, Vector2 v2, float radians)
	{
		float angle = Vector2GetAngle(v1, v2) * Mathf.Deg2Rad;
		// Clamping caps the turn at the given step and lands exactly on v2's direction once the
		// remaining angle is smaller; v1's length is kept, only its direction changes.
		angle = Mathf.Clamp(angle, -radians, radians);
		return Vector2Rotate(v1, angle);
	}
	
	/// <summary>
	/// Intersection of the infinite lines a1-a2 and b1-b2. Parallel lines return false with res set
	/// to a1.
	/// </summary>
	public static bool Vector2GetLineIntersectionPoint(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 res)
	{
		Vector2 da = a2 - a1;
		Vector2 db = b2 - b1;
		float denom = da.x * db.y - da.y * db.x;

		if (Mathf.Abs(denom) < 0.00001f)
		{
			res = a1;
			return false;
		}

		Vector2 dab = b1 - a1;
		// t is the position along a, 0 at a1 and 1 at a2: a1=(0,0), a2=(2,0), b1=(1,-1), b2=(1,1)
		// gives denom 4, t=0.5 and res (1,0).
		float t = (dab.x * db.y - dab.y * db.x) / denom;
		res = a1 + da * t;
		return true;
	}
	
	public static bool Vector2GetSegmentLineIntersectionPoint(Vector2 s1, Vector2 s2, Vector2 l1, Vector2 l2, out Vector2 res)
	{
		// The line is passed first so res is measured along it; the segment bounds are checked
		// afterwards. Parallel or collinear inputs return false.
		if (Vector2GetLineIntersectionPoint(l1, l2, s1, s2, out res))
		{
			Vector2 d = s2 - s1;
			float dot = Vector2.Dot(res - s1, d);
			
			// The projection lies between s1 and s2 when the dot is between 0 and the squared length,
			// so no square root is needed.
			if (dot >= 0 && dot <= d.sqrMagnitude)
				return true;
		}
		
		return false;
	}
	
	public static Vector2 Vector2ProjectOnSegmentAndGetRatio(Vector2 v, Vector2 s1, Vector2 s2, out float ratio)
	{
		ratio = 0.0f;
		Vector2 e = s2 - s1;
		float mag = e.magnitude;

		if (mag > 0.00001f)
		{
			Vector2 dir = e / mag;
			float dot = Vector2.Dot(v - s1, dir);
			
			// ratio is not clamped while the returned point is: s1=(0,0), s2=(10,0), v=(15,3)
			// gives ratio 1.5 and point (10,0). A degenerate segment returns s1 with ratio 0.
			ratio = dot / mag;
			
			return s1 + dir * Mathf.Clamp(dot, 0, mag);
		}

		return s1;
	}

	public static bool Vector3IsNearlyZero(Vector3 vec)
	{
		// Each component is checked separately rather than the vector's length.
		return Mathf.Abs(vec.x) < 0.00001f && Mathf.Abs(vec.y) < 0.00001f && Mathf.Abs(vec.z) < 0.00001f;
	}

	public static float Vector3GetMagnitudeAndNormalize(ref Vector3 v)
	{
		float mag = v.magnitude;
		if (mag > 0.00001f)
			v /= mag;
		return mag;
	}
	
	public static float Vector3GetAngle(Vector3 v1, Vector3 v2, Vector3 reference)
	{
		Vector3 pfrom = Vector3.Cross(v1, v2);
		// Atan2 of |cross| and dot gives the unsigned angle in radians within [0, pi], unlike
		// Vector2GetAngle which returns degrees. The sign is negative when the cross product
		// points away from reference.
		float angle = Mathf.Atan2(pfrom.magnitude, Vector3.Dot(v1,v2));
		return (Vector3.Dot(pfrom, reference) < 0.0f) ? -angle : angle;
	}

	public static Vector3 Vector3ProjectOnPlane(Vector3 v, Vector3 n)
	{
		// Removes the component along n for a plane through the origin; n must be unit length for
		// the result to lie on the plane.
		return v - Vector3.Dot(v, n) * n;
	}

	public static Vector3 Vector3ProjectOnLine(Vector3 v, Vector3 s1, Vector3 s2)
	{
		// Projects onto the infinite line with no clamping; when s1 equals s2, Vector3.Normalize
		// yields the zero vector and the result is s1.
		Vector3 dir = Vector3.Normalize(s2 - s1);
		return s1 + Vector3.Dot(v - s1, dir) * dir;
	}
	
	public static Vector3 Vector3ProjectOnSegment(Vector3 v, Vector3 s1, Vector3 s2)
	{
		Vector3 e = s2 - s1;
		float mag = e.magnitude;

		if (mag > 0.00001f)
		{
			Vector3 dir = e / mag;
			
			// Clamping the distance along the segment to [0, mag] keeps the result between s1 and
			// s2.
			return s1 + Mathf.Clamp(Vector3.Dot(v - s1, dir), 0, mag) * dir;
		}

		return s1;
	}

	public static Vector3 Vector3GetLeftPerp(Vector3 v)
	{
		// Quarter turn counter-clockwise in the xy plane; z passes through unchanged.
		return new Vector3(-v.y, v.x, v.z);
	}

	public static Vector3 QuaternionGetForward(Quaternion q)
	{
		// Same as rotating Vector3.forward by q, read directly from the rotation matrix; this
		// equality holds only for a unit-length q.
		return new Vector3(2 * (q.x * q.z + q.w * q.y),
		                   2 * (q.y * q.z - q.w * q.x), 1 - 2 * (q.x * q.x + q.y * q.y));
	}

	public static Vector3 QuaternionGetUp(Quaternion q)
	{
		return new Vector3(2 * (q.x * q.y - q.w * q.z), 1 - 2 * (q.x * q.x + q.z * q.z),
		                   2 * (q.y * q.z + q.w * q.x));
	}

	public static Vector3 QuaternionGetRight(Quaternion q)
	{
		return new Vector3(1 - 2 * (q.y * q.y + q.z * q.z), 2 * (q.x * q.y + q.w * q.z),
		                   2 * (q.x * q.z - q.w * q.y));
	}
	
	public static bool Bezier(List<Vector3> inCoordinates, out List<Vector3> outCoordinates, int samples)
	{
		if (inCoordinates.Count < 4)
		{
			outCoordinates = null;
			return false;
		}
		
		List<Vector3> points = new List<Vector3>();
		// Groups of four points that share end points form chained cubic segments: 0-3, 3-6, and
		// so on. Each segment gives samples points for t = 0 up to (samples-1)/samples, so 7
		// points with samples=4 give 2×4+1 = 9 outputs.
		for (int i = 0; i + 3 < inCoordinates.Count; i += 3)
		{
			for (int j = 0; j < samples; ++j)
			{
				points.Add(PointOnBezierCurve(inCoordinates[i], inCoordinates[i + 1], inCoordinates[i + 2], inCoordinates[i + 3], 1.0f / samples * j));
			}
		}
		// Sampling never reaches t=1, so the last input point is appended to close the curve.
		points.Add(inCoordinates[inCoordinates.Count - 1]);
		outCoordinates = points;
		
		return true;
	}
	
	public static Vector3 PointOnBezierCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		// Bernstein form: weights (1-t)^3, 3(1-t)^2t, 3(1-t)t^2 and t^3. t=0 returns p0, t=1
		// returns p3, and t=0.5 weights the four points 0.125, 0.375, 0.375, 0.125.
		float inv_t = 1 - t;
		
		float t2 = t * t;
		float inv_t2 = inv_t * inv_t;
		
		float inv_t3 = inv_t2 * inv_t;
		float common = 3.0f * inv_t2 * t;
		float common2 = 3.0f * inv_t * t2;
		float t3 = t2 * t;
		
		Vector3 p = inv_t3 * p0;
		
		p.x += common * p1.x;
		p.y += common * p1.y;
		p.z += common * p1.z;

		p.x += common2 * p2.x;
		p.y += common2 * p2.y;
		p.z += common2 * p2.z;

		p.x += t3 * p3.x;
		p.y += t3 * p3.y;
		p.z += t3 * p3.z;
		
		return p;
	}
	
	public static Vector3 MoveOnBezierCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, ref float t, float distance)
	{
		// Advances t by distance divided by the curve's speed, a first-order arc-length step, so
		// the point moves about distance units. t is not clamped, and a zero derivative turns the
		// float division into infinity or NaN.
		t += distance / SpeedOnBezierCurve(p0, p1, p2, p3, t).magnitude;
		return PointOnBezierCurve(p0, p1, p2, p3, t);
	}

	public static Vector3 TangentOnBezierCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		return Vector3.Normalize(SpeedOnBezierCurve(p0, p1, p2, p3, t));
	}

	public static Vector3 SpeedOnBezierCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float inv_t = 1 - t;
		float inv_t2 = inv_t * inv_t;
		
		
		// The parameters are value copies, so they are reused as the three derivative control
		// points: the result is 3(1-t)^2(p1-p0) + 6(1-t)t(p2-p1) + 3t^2(p3-p2).
		p0 = 3 * (p1 - p0);
		p1 = 3 * (p2 - p1);
		p2 = 3 * (p3 - p2);
		
		
		return p0 * inv_t2 + 2 * p1 * inv_t * t + p2 * t2;
	}

	public static void FindBezierControlPoints(List<Vector3> points, out Vector3 p1, out Vector3 p2)
	{
		// Least-squares fit of the two inner control points of a cubic whose ends stay fixed at
		// the first and last points. An empty list throws at points[0].
		int pointsCount = points.Count;
		Vector3 p1t = points[0];
		Vector3 p4t = points[pointsCount - 1];
		if(pointsCount == 1)
		{
			p1 = p1t;
			p2 = p1t;
		}
		else if(pointsCount == 2)
		{
			p1 = p1t;
			p2 = p4t;
		}
		else if(pointsCount == 3)
		{
			// With three points, both control points sit on the middle point.
			p1 = points[1];
			p2 = points[1];
		}
		else 
		{
			float c11 = 0;
			float c12 = 0;
			float c22 = 0;
			
			Vector3 c1S = Vector3.zero;
			Vector3 c2S = Vector3.zero;
			
			for(int i = 1; i < pointsCount - 1; i++)
			{
				// Interior points get evenly spaced t = i/(n-1); C11 and C12 are the Bernstein
				// weights of the unknown control points, and C22 is the t^3 weight of the fixed
				// end.
				float t = (float)i / (float)(pointsCount-1);
				float invT = 1 - t;
				float t2 = t*t;
				float invT2 = invT*invT;
				float invT3 = invT2 *invT;
				
				float C11 = 3 * t * invT2;
				float C12 = 3 * t2 * invT;
				float C22 = t2*t;
				
				c11 += C11 * C11;
				c12 += C11 * C12;
				c22 += C12 * C12;
				
				// The fixed end points' contribution is removed from each sample before it is
				// weighted, leaving only what the two unknowns must explain.
				c1S += C11 * (points[i] - invT3 * p1t - C22 * p4t);
				c2S += C12 * (points[i] - invT3 * p1t - C22 * p4t);
			}
			
			
			// The 2x2 normal equations are solved by Cramer's rule; a near-zero determinant falls
			// back to the end points themselves.
			float det = c11 * c22 - c12 * c12;
			
			if(Mathf.Abs(det) < 0.0001f)
			{
				p1 = p1t;
				p2 = p4t;
			}
			else
			{
				p1 = (c22 * c1S - c12 * c2S) / det;
				p2 = (c11 * c2S - c12 * c1S) / det;
			}
		}
	}

	public static bool CatmullRom(List<Vector3> inCoordinates, out List<Vector3> outCoordinates, int samples, bool includeEndPoints)
	{
		if ((!includeEndPoints && inCoordinates.Count < 4)
				|| (includeEndPoints && inCoordinates.Count < 2))
		{
			outCoordinates = null;
			return false;
		}
		
		if (includeEndPoints && inCoordinates.Count >= 2)
		{
			// These inserts change the caller's list: the first and last points are duplicated so
			// the curve reaches them. Each call with includeEndPoints adds two more elements.
			inCoordinates.Insert(0, inCoordinates[0]);
			inCoordinates.Insert(inCoordinates.Count - 1, inCoordinates[inCoordinates.Count - 1]);
		}
		
		
		List<Vector3> points = new List<Vector3>();
		// Each span runs from point i to point i+1, with i-1 and i+2 as neighbours. Four inputs
		// without end points give one span; three inputs with end points become five and give two
		// spans.
		for (int i = 1; i < inCoordinates.Count - 2; ++i)
		{
			for (int j = 0; j < samples; ++j)
			{
				points.Add(PointOnCatmulRomCurve(inCoordinates[i-1], inCoordinates[i], inCoordinates[i + 1], inCoordinates[i+2], 1.0f / samples * j));
			}
		}
		// Count-2 is the end of the last span, which t never reaches inside the loop.
		points.Add(inCoordinates[inCoordinates.Count - 2]);
		outCoordinates = points;
		
		return true;
	}
	
	public static Vector3 PointOnCatmulRomCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		Vector3 pos;
		pos = new Vector3();
		// Uniform Catmull-Rom basis: t=0 gives weights (0,1,0,0) and returns p1, t=1 gives
		// (0,0,1,0) and returns p2.
		float B0 = ((-t + 2) * t - 1) * t * 0.5f;
		float B1 = ((3 * t - 5) * t * t + 2) * 0.5f;
		float B2 = ((-3 * t + 4) * t + 1) * t * 0.5f;
		float B3 = (t - 1) * t * t * 0.5f;
		
		pos.x = p0.x * B0 + p1.x * B1 + p2.x * B2 + p3.x * B3;
		pos.y = p0.y * B0 + p1.y * B1 + p2.y * B2 + p3.y * B3;
		pos.z = p0.z * B0 + p1.z * B1 + p2.z * B2 + p3.z * B3;
		
		return pos;
	}
	
	public static float LargestRootOfQuadraticEquation(float A, float B, float C)
	{
		// Uses the + branch of the quadratic formula, which is the larger root when A > 0. A
		// negative discriminant gives NaN.
		return (-B + Mathf.Sqrt(B * B - 4 * A * C)) / (2 * A);
	}
	
	public static Vector3 Intercept(Vector3 shooter, float bulletSpeed, Vector3 target, Vector3 targetVelocity)
	{
		// Solves |d + v·t| = speed·t, with d = target - shooter: (s² - |v|²)t² - 2(v·d)t - |d|² =
		// 0. A stationary target at (10,0,0), shooter at the origin and speed 5 give t=2 and aim
		// point (10,0,0).
		float A = bulletSpeed * bulletSpeed - Vector3.Dot(targetVelocity, targetVelocity);
		
		float B = -2 * Vector3.Dot(targetVelocity, (target - shooter));
		float C = -Vector3.Dot((target - shooter), (target - shooter));
		
		float time = LargestRootOfQuadraticEquation(A, B, C);
		
		return target + time * targetVelocity;
	}

	public static bool Ray2DIntersectsSegment(Ray2D ray, Vector2 pt0, Vector2 pt1, float tmax, out float t)
	{
		Vector2 d = pt1 - pt0;
		Vector2 n = MathHelper.Vector2GetRightPerp(d);
		
		float d_dot_n = Vector2.Dot(ray.direction, n);
		
		// With float.Epsilon this is effectively an exact zero test; a parallel ray reports t =
		// float.MaxValue.
		if (MathHelper.EqualsWithEpsilon(d_dot_n, 0, float.Epsilon))
		{
			t = float.MaxValue;
			return false;
		}
		
		Vector2 c = pt0 - ray.origin;
		
		t = (Vector2.Dot(n, c) / d_dot_n);
		// t is measured along the ray in units of its direction, and u along the segment from 0 to
		// 1: origin (0,0), direction (1,0), segment (2,-1)-(2,1) gives t=2 and u=0.5.
		float u = (Vector2.Dot(MathHelper.Vector2GetRightPerp(ray.direction), c) / d_dot_n);
		
		return t >= 0 && t <= tmax && u >= 0 && u <= 1;
	}

    public static bool RayIntersectsTriangle(Ray InRay, Vector3 InTriangleA, Vector3 InTriangleB, Vector3 InTriangleC, Culling cull, out float OutDistance, out Vector3 OutPoint)
    {
		OutDistance = 0.0f;
        OutPoint = Vector3.zero;

        Vector3 edge1 = InTriangleB - InTriangleA;
        Vector3 edge2 = InTriangleC - InTriangleA;

		Vector3 pvec = Vector3.Cross(InRay.direction, edge2);
		float det = Vector3.Dot(edge1, pvec);
		
		// det is positive when the ray runs against Cross(B-A, C-A), so Front keeps only those
		// hits; every other value accepts both windings but rejects grazing rays.
		if (cull == Culling.Front)
		{
			if (det < Mathf.Epsilon)
				return false;
		}
		else
		{
			if (det > -Mathf.Epsilon && det < Mathf.Epsilon)
				return false;
		}

		float invDet = 1.0f / det;

        Vector3 tvec = InRay.origin - InTriangleA;
        float u = Vector3.Dot(tvec, pvec) * invDet;
        // u is the barycentric weight of B; rejecting it early avoids the second cross product.
        if (u < 0.0f || u > 1.0f)
            return false;

        Vector3 qvec = Vector3.Cross(tvec, edge1);
        float v = Vector3.Dot(InRay.direction, qvec) * invDet;
        if (v < 0.0f || u + v > 1.0f)
            return false;

        float t = Vector3.Dot(edge2, qvec) * invDet;
        // Hits at or behind the origin are discarded. The point is rebuilt from barycentrics, with
        // u weighting B, v weighting C and the rest weighting A.
        if (t > Mathf.Epsilon)
        {
			OutDistance = t;
            OutPoint.x = u * InTriangleB.x + v * InTriangleC.x + (1 - (u + v)) * InTriangleA.x;
            OutPoint.y = u * InTriangleB.y + v * InTriangleC.y + (1 - (u + v)) * InTriangleA.y;
            OutPoint.z = u * InTriangleB.z + v * InTriangleC.z + (1 - (u + v)) * InTriangleA.z;
            return true;
        }

        return false;
    }

	private static void PolygonInterval(Vector2 axis, Vector2[] a, int anum, out float min, out float max)
	{
		// Reads only the first anum vertices, so anum must be between 1 and a.Length. Axes are not
		// normalized; both shapes share the scale, which keeps the comparison valid.
		min = max = Vector2.Dot(a[0], axis);

		for (int i = 1; i < anum; i++)
		{
			float value = Vector2.Dot(a[i], axis);

			if (value < min)
				min = value;
			else if (value > max)
				max = value;
		}
	}
	
	private static void CircleInterval(Vector2 axis, Vector2 c, float r, out float min, out float max)
	{
		float mag = axis.magnitude;
		float value = Vector2.Dot(axis, c);
		
		// The radius is scaled by the axis length so it matches PolygonInterval's unnormalized
		// projections.
		min = value - r * mag;
		max = value + r * mag;
	}
	
	private static bool IntersectPolygonPolygonAxis(Vector2 axis, Vector2[] a, int anum, Vector2[] b, int bnum)
	{
		float minA, maxA;
		PolygonInterval(axis, a, anum, out minA, out maxA);
		
		float minB, maxB;
		PolygonInterval(axis, b, bnum, out minB, out maxB);
		
		// Touching intervals count as overlapping.
		return minA <= maxB && minB <= maxA;
	}
	
	public static bool IntersectPolygonPolygon(Vector2[] a, int anum, Vector2[] b, int bnum)
	{
		// Separating-axis test, valid for convex polygons; j trails i, so the first edge runs from
		// the last vertex back to the first. Any axis that separates the shapes ends the test with
		// false.
		for (int i = 0, j = anum - 1; i < anum; j = i, ++i)
		{
			Vector2 E0 = a[i] - a[j];
			Vector2 axis0 = Vector2GetLeftPerp(E0);
			
			if (IntersectPolygonPolygonAxis(axis0, a, anum, b, bnum) == false)
				return false;
		}
		
		for (int i = 0, j = bnum - 1; i < bnum; j = i, ++i)
		{
			Vector2 E1 = b[i] - b[j];
			Vector2 axis1 = Vector2GetLeftPerp(E1);
			
			if (IntersectPolygonPolygonAxis(axis1, a, anum, b, bnum) == false)
				return false;
		}

		return true;
	}
	
	private static bool IntersectPolygonCircleAxis(Vector2 axis, Vector2[] a, int anum, Vector2 c, float r)
	{
		float minA, maxA;
		PolygonInterval(axis, a, anum, out minA, out maxA);
		
		float minB, maxB;
		CircleInterval(axis, c, r, out minB, out maxB);
		
		return minA <= maxB && minB <= maxA;
	}
	public static bool IntersectPolygonCircle(Vector2[] a, int anum, Vector2 c, float r)
	{
		for (int i = 0, j = anum - 1; i < anum; j = i, i++)
		{
			Vector2 E0 = a[i] - a[j];
			Vector2 axis0 = Vector2GetLeftPerp(E0);

			if (IntersectPolygonCircleAxis(axis0, a, anum, c, r) == false)
				return false;
		}
		
		// Axes from each vertex toward the centre cover a circle lying off a corner, which edge
		// normals alone would miss.
		for (int i = 0; i < anum; ++i)
		{
			Vector2 axis0 = c - a[i];
			if (IntersectPolygonCircleAxis(axis0, a, anum, c, r) == false)
				return false;
		}
		
		return true;
	}

	public static Vector2 ComputeCentroid(Vector2[] vs, out float area)
	{
		int count = vs.Length;

		Vector2 c = Vector2.zero;
		area = 0.0f;
		
		Vector2 pRef = Vector2.zero;
		
		// Fans triangles from the origin; signed areas make the parts outside the polygon cancel.
		// For the counter-clockwise unit square this gives area 1 and centroid (0.5,0.5).
		for (int i = 0; i < count; i++)
		{
			Vector2 p1 = pRef;
			Vector2 p2 = vs[i];
			Vector2 p3 = (i + 1 < count) ? vs[i+1] : vs[0];
			
			Vector2 e1 = p2 - p1;
			Vector2 e2 = p3 - p1;
			
			float D = Vector2GetDeterminant(e1, e2);
			
			float triangleArea = 0.5f * D;
			area += triangleArea;
			
			// 0.33333334 is the float nearest 1/3, so each term is a triangle's centroid weighted
			// by its signed area.
			c += triangleArea * 0.33333334f * (p1 + p2 + p3);
		}
		
		if (area > Mathf.Epsilon)
		{
			c *= 1.0f / area;
		}
		else
		{
			// Clockwise or degenerate input reports area 0 and returns the weighted sum without
			// dividing it.
			area = 0.0f;
		}
		
		return c;
	}

	private static bool Inside(Vector2 cp1, Vector2 cp2, Vector2 p)
	{
		// True when p lies strictly left of the directed edge cp1→cp2; points on the edge count as
		// outside.
		return (cp2.x - cp1.x) * (p.y - cp1.y) > (cp2.y - cp1.y) * (p.x - cp1.x);
	}
	
	private static Vector2 Intersection(Vector2 cp1, Vector2 cp2, Vector2 s, Vector2 e)
	{
		Vector2 dc = new Vector2(cp1.x - cp2.x, cp1.y - cp2.y);
		Vector2 dp = new Vector2(s.x - e.x, s.y - e.y);
		float n1 = cp1.x * cp2.y - cp1.y * cp2.x;
		float n2 = s.x * e.y - s.y * e.x;
		float n3 = 1.0f / (dc.x * dp.y - dc.y * dp.x);
		// Intersection of the infinite lines through cp1-cp2 and s-e, found with the determinant
		// form of the line equations.
		return new Vector2((n1 * dp.x - n2 * dc.x) * n3, (n1 * dp.y - n2 * dc.y) * n3);
	}
	
	/// <summary>
	/// Clips polygon vA against each edge of vB in turn. Because Inside keeps points on the left,
	/// vB must be convex and counter-clockwise. vA is copied first, so the caller's array stays
	/// untouched.
	/// </summary>
	public static bool ComputeIntersection(Vector2[] vA, Vector2[] vB, out Vector2[] intersection)
	{
		intersection = null;
		
		List<Vector2> a = new List<Vector2>();
		
		for (int i = 0; i < vA.Length; ++i)
			a.Add(vA[i]);
		
		List<Vector2> b = new List<Vector2>();
		
		for (int i = 0; i < vB.Length; ++i)
			b.Add(vB[i]);
		
		// Starting from the last vertex makes the closing edge the first edge clipped; an empty vB
		// throws here.
		Vector2 cp1 = b[b.Count - 1];
		for (int j = 0; j < b.Count; ++j)
		{
			Vector2 cp2 = b[j];
			
			if (a.Count == 0)
				return false;
			
			List<Vector2> inputList = new List<Vector2>(a);
			a.Clear();
			// s starts at the last vertex, so the edge back to the first vertex is also tested.
			Vector2 s = inputList[inputList.Count - 1];
			
			for (int i = 0; i < inputList.Count; ++i)
			{
				Vector2 e = inputList[i];
				// Four cases: entering adds the crossing and then e, staying inside adds e,
				// leaving adds only the crossing, and staying outside adds nothing.
				if (Inside(cp1, cp2, e))
				{
					if (!Inside(cp1, cp2, s))
						a.Add(Intersection(cp1, cp2, s, e));
					a.Add(e);
				}
				else if (Inside(cp1, cp2, s))
				{
					a.Add(Intersection(cp1, cp2, s, e));
				}
				
				s = e;
			}
			
			cp1 = cp2;
		}

		intersection = a.ToArray();
		
		return a.Count > 0;
	}

	public static Vector2[] ComputeConvexHull(List<Vector2> points, bool sortInPlace)
	{
		if (!sortInPlace)
			points = new List<Vector2>(points);
		
		// Monotone chain: points sorted by x, then by y, are swept once for the lower hull and
		// once backwards for the upper hull.
		points.Sort((Vector2 a, Vector2 b) => {
			return a.x == b.x ? a.y.CompareTo(b.y) : a.x.CompareTo(b.x);
		});
		
		Vector2[] H = new Vector2[(points.Count) * 2];
		
		int n = points.Count;
		int k = 0;
		
		for (int i = 0; i < n; ++i)
		{
			while (k >= 2 && Vector2GetDeterminant(H[k-1] - H[k-2], points[i] - H[k-2]) <= 0) k--;
			H[k++] = points[i];
		}
		
		// t = k+1 keeps the upper pass from popping lower-hull points; the pass ends by writing
		// points[0] again.
		for (int i = n - 2, t = k + 1; i >= 0; i--) 
		{
			while (k >= t && Vector2GetDeterminant(H[k-1] - H[k-2], points[i] - H[k-2]) <= 0) k--;
			H[k++] = points[i];
		}
		
		return H.Subarray(0, k-1);
	}
	
	public static void Spring(ref float x, ref float v, float xt, float zeta, float omega, float h)
	{
		// Backward-Euler step of x'' = -2ζωx' - ω²(x - xt), with the 2x2 linear system solved by
		// Cramer's rule. zeta is the damping ratio and omega the angular frequency.
		float f = 1.0f + 2.0f * h * zeta * omega;
		float oo = omega * omega;
		float hoo = h * oo;
		float hhoo = h * hoo;
		float detInv = 1.0f / (f + hhoo);
		float detX = f * x + h * v + hhoo * xt;
		float detV = v + hoo * (xt - x);
		x = detX * detInv;
		v = detV * detInv;
	}
	
	public static void SpringSemiImplicitEuler(ref float x, ref float v, float xt, float zeta, float omega, float h)
	{
		// Velocity is updated first, and the new velocity moves x; this order is what makes it
		// semi-implicit.
		v += (-2.0f * h * zeta * omega * v + h * omega * omega * (xt - x));
		x = x + h * v;
	}

	public static Vector3 Sphere2Cube(Vector3 position)
	{
		float x = position.x;
		float y = position.y;
		float z = position.z;
		
		float ax = Mathf.Abs(x);
		float ay = Mathf.Abs(y);
		float az = Mathf.Abs(z);
		
		// The largest absolute component picks the cube face, checked in the order y, x, z for
		// ties. That coordinate becomes ±1, and the other two come from a closed form.
		if ((ay >= ax) && (ay >= az))
		{
			float x2 = x * x * 2.0f;
			float z2 = z * z * 2.0f;
			float a = -x2 + z2 - 3.0f;
			float b = -Mathf.Sqrt(a * a - 12.0f * x2);
			
			if (x == 0.0f || x == -0.0f)
			{
				position.x = 0.0f;
			}
			else
			{
				// 0.70710677 is the float nearest 1/√2. Magnitudes are computed first, clamped to
				// 1 against rounding, and their signs restored afterwards; a zero component
				// bypasses the square roots.
				position.x = Mathf.Sqrt(b + x2 - z2 + 3.0f) * 0.70710677f;
			}
			
			if (z == 0.0f || z == -0.0f)
			{
				position.z = 0.0f;
			}
			else
			{
				position.z = Mathf.Sqrt(b - x2 + z2 + 3.0f) * 0.70710677f;
			}
			
			if (position.x > 1.0f) position.x = 1.0f;
			if (position.z > 1.0f) position.z = 1.0f;
			
			if (x < 0.0f) position.x = -position.x;
			if (z < 0.0f) position.z = -position.z;
			
			if (y > 0.0f) position.y = 1.0f;
			else position.y = -1.0f;
		}
		else if ((ax >= ay) && (ax >= az))
		{
			float y2 = y * y * 2.0f;
			float z2 = z * z * 2.0f;
			float a = -y2 + z2 - 3.0f;
			float b = -Mathf.Sqrt(a * a - 12.0f * y2);
			
			if (y == 0.0f || y == -0.0f)
			{
				position.y = 0.0f;
			}
			else
			{
				position.y = Mathf.Sqrt(b + y2 - z2 + 3.0f) * 0.70710677f;
			}
			
			if (z == 0.0f || z == -0.0f)
			{
				position.z = 0.0f;
			}
			else
			{
				position.z = Mathf.Sqrt(b - y2 + z2 + 3.0f) * 0.70710677f;
			}
			
			if (position.y > 1.0f) position.y = 1.0f;
			if (position.z > 1.0f) position.z = 1.0f;
			
			if (y < 0.0f) position.y = -position.y;
			if (z < 0.0f) position.z = -position.z;
			
			if (x > 0.0f) position.x = 1.0f;
			else position.x = -1.0f;
		}
		else
		{
			float x2 = x * x * 2.0f;
			float y2 = y * y * 2.0f;
			float a = -x2 + y2 - 3.0f;
			float b = -Mathf.Sqrt(a * a - 12.0f * x2);
			if (x == 0.0f || x == -0.0f)
			{
				position.x = 0.0f;
			}
			else
			{
				position.x = Mathf.Sqrt(b + x2 - y2 + 3.0f) * 0.70710677f;
			}
			
			if (y == 0.0f || y == -0.0f)
			{
				position.y = 0.0f;
			}
			else
			{
				position.y = Mathf.Sqrt(b - x2 + y2 + 3.0f) * 0.70710677f;
			}
			
			if (position.x > 1.0f)
				position.x = 1.0f;
			
			if (position.y > 1.0f)
				position.y = 1.0f;
			
			if (x < 0.0f) position.x = -position.x;
			if (y < 0.0f) position.y = -position.y;
			
			if (z > 0.0f) position.z = 1.0f;
			else position.z = -1.0f;
		}
		
		return position;
	}
	
	public static Vector3 Cube2Sphere(Vector3 cube)
	{
		float x = cube.x;
		float y = cube.y;
		float z = cube.z;
		
		float x2 = x * x;
		float y2 = y * y;
		float z2 = z * z;
		
		// Corner (1,1,1) maps to about (0.577,0.577,0.577), which has unit length; the face centre
		// (0,0,1) stays put. Max guards the square root against inputs outside the cube.
		float qrtx = x * Mathf.Sqrt(Mathf.Max(1.0f - y2 * 0.5f - z2 * 0.5f + y2 * z2 / 3.0f, 0.0f));
		float qrty = y * Mathf.Sqrt(Mathf.Max(1.0f - z2 * 0.5f - x2 * 0.5f + z2 * x2 / 3.0f, 0.0f));
		float qrtz = z * Mathf.Sqrt(Mathf.Max(1.0f - x2 * 0.5f - y2 * 0.5f + x2 * y2 / 3.0f, 0.0f));
		
		return new Vector3(qrtx, qrty, qrtz);
	}

	#region Raycast

	public class RaycastResult
	{
		public Vector3 point;
		public float distance;
		public Vector3 normal;

		/// <summary>
		/// The three vertex indices into the mesh's vertex array; normal holds an unnormalized
		/// cross product whose length is twice the triangle's area.
		/// </summary>
		public int[] triangle;
	}

	public static bool MeshRaycast(Mesh mesh, Ray ray, out RaycastResult hit)
	{
		Vector3[] v = mesh.vertices;

		int[] triangles = mesh.triangles;

		float distance = Mathf.Infinity;

		Vector3 contactPoint = Vector3.zero;

		// Triangles are read three indices at a time, in the mesh's local space, and the first
		// front-facing hit in index order is returned, not necessarily the nearest. A miss sets
		// hit to null.
		for(int i = 0; i < triangles.Length; i+=3)	
		{
			Vector3 vert0 = v[ triangles[i] ];
			Vector3 vert1 = v[ triangles[i+1] ];
			Vector3 vert2 = v[ triangles[i+2] ];

			if(RayIntersectsTriangle(ray, vert0, vert1, vert2, Culling.Front, out distance, out contactPoint))
			{
				hit = new RaycastResult();
				
				hit.point = contactPoint;

				hit.distance = Vector3.Distance(hit.point, ray.origin);

				hit.normal = Vector3.Cross(vert1-vert0, vert2-vert0);

				hit.triangle = new int[]{ triangles[i], triangles[i+1], triangles[i+2] };

				return true;
			}
		}

		hit = null;

		return false;
	}

	#endregion Raycast
}
