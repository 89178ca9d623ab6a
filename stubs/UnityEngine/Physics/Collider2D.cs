// Stand-in for the Unity engine: Collider2D, CircleCollider2D, BoxCollider2D, PolygonCollider2D.
using System;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		public Vector2 offset;
		public bool isTrigger;
		[NonSerialized] int physicsId;
		static int nextId;

		internal int PhysicsId
		{
			get
			{
				if (physicsId == 0)
				{
					physicsId = ++nextId;
				}
				return physicsId;
			}
		}

		internal override void OnEngineDestroy()
		{
			base.OnEngineDestroy();
			Physics2D.Forget(this);
		}

		public Rigidbody2D attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody2D>(); }
		}

		public Bounds bounds
		{
			get
			{
				Shape2D s = WorldShape();
				float z = transform.position.z;
				if (s.min.x > s.max.x)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				return new Bounds(new Vector3((s.min.x + s.max.x) * 0.5f, (s.min.y + s.max.y) * 0.5f, z), new Vector3(s.max.x - s.min.x, s.max.y - s.min.y, 0f));
			}
		}

		internal Shape2D WorldShape()
		{
			Transform t = transform;
			Vector2 o = t.TransformPoint(Vector3.zero);
			Vector2 ex = (Vector2)t.TransformPoint(Vector3.right) - o;
			Vector2 ey = (Vector2)t.TransformPoint(Vector3.up) - o;
			return MakeShape(o, ex, ey);
		}

		internal abstract Shape2D MakeShape(Vector2 o, Vector2 ex, Vector2 ey);

		internal static Vector2 Map(Vector2 p, Vector2 o, Vector2 ex, Vector2 ey)
		{
			return new Vector2(o.x + ex.x * p.x + ey.x * p.y, o.y + ex.y * p.x + ey.y * p.y);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override Shape2D MakeShape(Vector2 o, Vector2 ex, Vector2 ey)
		{
			return Shape2D.Circle(Map(offset, o, ex, ey), radius * Math.Max(ex.magnitude, ey.magnitude));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Shape2D MakeShape(Vector2 o, Vector2 ex, Vector2 ey)
		{
			Vector2 h = size * 0.5f;
			return Shape2D.Poly(new Vector2[][]
			{
				new Vector2[]
				{
					Map(offset + new Vector2(-h.x, -h.y), o, ex, ey), Map(offset + new Vector2(h.x, -h.y), o, ex, ey),
					Map(offset + new Vector2(h.x, h.y), o, ex, ey), Map(offset + new Vector2(-h.x, h.y), o, ex, ey)
				}
			});
		}
	}

	public class PolygonCollider2D : Collider2D
	{
		Vector2[][] m_Paths = new Vector2[0][];
		[NonSerialized] int version;
		[NonSerialized] int cacheVersion = -1;
		[NonSerialized] Shape2D cache;
		[NonSerialized] Vector2 cacheO, cacheX, cacheY, cacheOffset;

		public Vector2[] points
		{
			get { return m_Paths.Length > 0 ? (Vector2[])m_Paths[0].Clone() : new Vector2[0]; }
			set
			{
				if (m_Paths.Length == 0)
				{
					m_Paths = new Vector2[1][];
				}
				m_Paths[0] = value != null ? (Vector2[])value.Clone() : new Vector2[0];
				version++;
			}
		}

		public int pathCount
		{
			get { return m_Paths.Length; }
			set
			{
				int old = m_Paths.Length;
				Array.Resize(ref m_Paths, Math.Max(0, value));
				for (int i = old; i < m_Paths.Length; i++)
				{
					m_Paths[i] = new Vector2[0];
				}
				version++;
			}
		}

		public Vector2[] GetPath(int index)
		{
			return (Vector2[])m_Paths[index].Clone();
		}

		public void SetPath(int index, Vector2[] points)
		{
			if (index >= m_Paths.Length)
			{
				pathCount = index + 1;
			}
			m_Paths[index] = (Vector2[])points.Clone();
			version++;
		}

		internal override Shape2D MakeShape(Vector2 o, Vector2 ex, Vector2 ey)
		{
			if (cache != null && cacheVersion == version && Same(cacheO, o) && Same(cacheX, ex) && Same(cacheY, ey) && Same(cacheOffset, offset))
			{
				return cache;
			}
			Vector2[][] world = new Vector2[m_Paths.Length][];
			for (int p = 0; p < world.Length; p++)
			{
				Vector2[] src = m_Paths[p] ?? new Vector2[0];
				world[p] = new Vector2[src.Length];
				for (int i = 0; i < src.Length; i++)
				{
					world[p][i] = Map(src[i] + offset, o, ex, ey);
				}
			}
			cache = Shape2D.Poly(world);
			cacheVersion = version;
			cacheO = o;
			cacheX = ex;
			cacheY = ey;
			cacheOffset = offset;
			return cache;
		}

		static bool Same(Vector2 a, Vector2 b)
		{
			return a.x == b.x && a.y == b.y;
		}
	}
}
