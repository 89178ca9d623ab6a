// Stand-in for the Unity engine: world-space collider shapes and their geometry tests (internal to the 2D physics).
using System;

namespace UnityEngine
{
	internal sealed class Shape2D
	{
		public bool circle;
		public Vector2 center;
		public float radius;
		public Vector2[][] paths;
		public Vector2 min;
		public Vector2 max;

		public static Shape2D Circle(Vector2 c, float r)
		{
			Shape2D s = new Shape2D();
			s.circle = true;
			s.center = c;
			s.radius = r;
			s.min = new Vector2(c.x - r, c.y - r);
			s.max = new Vector2(c.x + r, c.y + r);
			return s;
		}

		public static Shape2D Poly(Vector2[][] paths)
		{
			Shape2D s = new Shape2D();
			s.paths = paths;
			float x0 = float.PositiveInfinity, y0 = float.PositiveInfinity, x1 = float.NegativeInfinity, y1 = float.NegativeInfinity;
			foreach (Vector2[] path in paths)
			{
				foreach (Vector2 p in path)
				{
					x0 = Math.Min(x0, p.x);
					y0 = Math.Min(y0, p.y);
					x1 = Math.Max(x1, p.x);
					y1 = Math.Max(y1, p.y);
				}
			}
			s.min = new Vector2(x0, y0);
			s.max = new Vector2(x1, y1);
			s.center = new Vector2((x0 + x1) * 0.5f, (y0 + y1) * 0.5f);
			return s;
		}

		public static Shape2D Box(Vector2 a, Vector2 b)
		{
			Vector2 lo = Vector2.Min(a, b), hi = Vector2.Max(a, b);
			return Poly(new Vector2[][] { new Vector2[] { lo, new Vector2(hi.x, lo.y), hi, new Vector2(lo.x, hi.y) } });
		}

		public bool BoundsOverlap(Shape2D o)
		{
			return min.x <= o.max.x && max.x >= o.min.x && min.y <= o.max.y && max.y >= o.min.y;
		}

		public bool Contains(Vector2 p)
		{
			if (p.x < min.x || p.x > max.x || p.y < min.y || p.y > max.y)
			{
				return false;
			}
			if (circle)
			{
				return (p - center).sqrMagnitude <= radius * radius;
			}
			bool inside = false;
			float px = p.x, py = p.y;
			foreach (Vector2[] path in paths)
			{
				for (int i = 0, j = path.Length - 1; i < path.Length; j = i++)
				{
					float ax = path[i].x, ay = path[i].y, bx = path[j].x, by = path[j].y;
					if ((ay > py) != (by > py) && px < (bx - ax) * (py - ay) / (by - ay) + ax)
					{
						inside = !inside;
					}
				}
			}
			return inside;
		}

		// Nearest boundary point to p; edgeNormal is the unit normal of that edge (sign not fixed).
		public Vector2 Closest(Vector2 p, out Vector2 edgeNormal)
		{
			if (circle)
			{
				Vector2 d = p - center;
				edgeNormal = d.sqrMagnitude > 1e-12f ? d.normalized : Vector2.up;
				return center + edgeNormal * radius;
			}
			float best = float.PositiveInfinity, px = p.x, py = p.y, qx = px, qy = py, ex0 = 0f, ey0 = 1f;
			foreach (Vector2[] path in paths)
			{
				int n = path.Length;
				for (int i = 0; i < n; i++)
				{
					float ax = path[i].x, ay = path[i].y;
					Vector2 b = path[i + 1 < n ? i + 1 : 0];
					float ex = b.x - ax, ey = b.y - ay, l2 = ex * ex + ey * ey;
					float t = l2 > 0f ? ((px - ax) * ex + (py - ay) * ey) / l2 : 0f;
					t = t < 0f ? 0f : (t > 1f ? 1f : t);
					float cx = ax + ex * t, cy = ay + ey * t, d2 = (px - cx) * (px - cx) + (py - cy) * (py - cy);
					if (d2 < best)
					{
						best = d2;
						qx = cx;
						qy = cy;
						ex0 = ex;
						ey0 = ey;
					}
				}
			}
			Vector2 q = new Vector2(qx, qy), e0 = new Vector2(ex0, ey0);
			edgeNormal = e0.sqrMagnitude > 0f ? new Vector2(e0.y, -e0.x).normalized : Vector2.up;
			return q;
		}

		public Vector2 Outward(Vector2 q, Vector2 edgeNormal)
		{
			return Contains(q + edgeNormal * 1e-3f) ? -edgeNormal : edgeNormal;
		}

		// Nearest entry of the ray o + d*t (d unit) with 0 <= t <= maxT into the boundary.
		public bool Raycast(Vector2 o, Vector2 d, float maxT, out float t, out Vector2 normal)
		{
			t = float.PositiveInfinity;
			normal = Vector2.zero;
			if (circle)
			{
				Vector2 f = o - center;
				float b = Vector2.Dot(f, d);
				float disc = b * b - (f.sqrMagnitude - radius * radius);
				if (disc < 0f)
				{
					return false;
				}
				float s = -b - (float)Math.Sqrt(disc);
				if (s < 0f || s > maxT)
				{
					return false;
				}
				t = s;
				normal = (o + d * s - center).normalized;
				return true;
			}
			foreach (Vector2[] path in paths)
			{
				int n = path.Length;
				for (int i = 0; i < n; i++)
				{
					Vector2 a = path[i];
					Vector2 e = path[(i + 1) % n] - a;
					float den = Cross(d, e);
					if (Math.Abs(den) < 1e-12f)
					{
						continue;
					}
					Vector2 w = a - o;
					float s = Cross(w, e) / den;
					float u = Cross(w, d) / den;
					if (s >= 0f && s <= maxT && u >= 0f && u <= 1f && s < t)
					{
						t = s;
						normal = new Vector2(e.y, -e.x).normalized;
						if (Vector2.Dot(normal, d) > 0f)
						{
							normal = -normal;
						}
					}
				}
			}
			return t <= maxT;
		}

		static float Cross(Vector2 a, Vector2 b)
		{
			return a.x * b.y - a.y * b.x;
		}

		// Overlap of a and b; normal points from a toward b (the way b must move to get out), depth >= 0.
		public static bool Collide(Shape2D a, Shape2D b, out Vector2 normal, out float depth, out Vector2 point, float margin = 0f)
		{
			if (a.circle && b.circle)
			{
				Vector2 d = b.center - a.center;
				float dist = d.magnitude;
				normal = dist > 1e-6f ? d / dist : Vector2.up;
				depth = a.radius + b.radius + margin - dist;
				point = a.center + normal * a.radius;
				return depth > 0f;
			}
			if (b.circle)
			{
				return PolyCircle(a, b.center, b.radius + margin, out normal, out depth, out point);
			}
			if (a.circle)
			{
				bool hit = PolyCircle(b, a.center, a.radius + margin, out normal, out depth, out point);
				normal = -normal;
				return hit;
			}
			// The margin is not passed on for two polygons, so boxes and polygons touch only when
			// they actually meet. Unity keeps its contact offset around every collider shape, not
			// just circles.
			return PolyPoly(a, b, out normal, out depth, out point);
		}

		static bool PolyCircle(Shape2D p, Vector2 c, float r, out Vector2 normal, out float depth, out Vector2 point)
		{
			Vector2 en;
			Vector2 q = p.Closest(c, out en);
			Vector2 d = c - q;
			float dist = d.magnitude;
			point = q;
			bool inside = p.Contains(c);
			if (!inside && dist >= r)
			{
				normal = Vector2.zero;
				depth = 0f;
				return false;
			}
			if (dist > 1e-6f)
			{
				normal = inside ? -d / dist : d / dist;
			}
			else
			{
				normal = p.Outward(q, en);
			}
			depth = inside ? r + dist : r - dist;
			return true;
		}

		// Vertex containment both ways, keeping the deepest vertex (its depth is the distance to the
		// other shape's nearest edge); edge crossings alone count as a touching overlap of depth 0.
		static bool PolyPoly(Shape2D a, Shape2D b, out Vector2 normal, out float depth, out Vector2 point)
		{
			bool found = false;
			normal = Vector2.zero;
			depth = 0f;
			point = Vector2.zero;
			Vector2 en;
			foreach (Vector2[] path in b.paths)
			{
				foreach (Vector2 v in path)
				{
					if (!a.Contains(v))
					{
						continue;
					}
					Vector2 q = a.Closest(v, out en);
					float dist = (q - v).magnitude;
					if (!found || dist > depth)
					{
						found = true;
						depth = dist;
						normal = dist > 1e-6f ? (q - v) / dist : a.Outward(q, en);
						point = q;
					}
				}
			}
			foreach (Vector2[] path in a.paths)
			{
				foreach (Vector2 u in path)
				{
					if (!b.Contains(u))
					{
						continue;
					}
					Vector2 q = b.Closest(u, out en);
					float dist = (u - q).magnitude;
					if (!found || dist > depth)
					{
						found = true;
						depth = dist;
						normal = dist > 1e-6f ? (u - q) / dist : -b.Outward(q, en);
						point = u;
					}
				}
			}
			if (found)
			{
				return true;
			}
			foreach (Vector2[] pa in a.paths)
			{
				for (int i = 0; i < pa.Length; i++)
				{
					Vector2 a0 = pa[i], a1 = pa[(i + 1) % pa.Length];
					if (Math.Max(a0.x, a1.x) < b.min.x || Math.Min(a0.x, a1.x) > b.max.x || Math.Max(a0.y, a1.y) < b.min.y || Math.Min(a0.y, a1.y) > b.max.y)
					{
						continue;
					}
					foreach (Vector2[] pb in b.paths)
					{
						for (int j = 0; j < pb.Length; j++)
						{
							Vector2 b0 = pb[j], b1 = pb[(j + 1) % pb.Length];
							Vector2 ea = a1 - a0, eb = b1 - b0;
							float den = Cross(ea, eb);
							if (Math.Abs(den) < 1e-12f)
							{
								continue;
							}
							Vector2 w = b0 - a0;
							float s = Cross(w, eb) / den, u = Cross(w, ea) / den;
							if (s >= 0f && s <= 1f && u >= 0f && u <= 1f)
							{
								Vector2 d = b.center - a.center;
								normal = d.sqrMagnitude > 1e-12f ? d.normalized : Vector2.up;
								point = a0 + ea * s;
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
