// Stand-in for the Unity engine: Physics2D (settings, queries, the fixed-step simulation and its contact messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;
		const float Slop = 0.005f;
		// Solid circles touch within this distance (Unity's default contact offset), so they rest just outside.
		const float ContactOffset = 0.01f;
		/// <summary>
		/// Friction is fixed at 0.4, which is the friction of Unity's default material. Unity
		/// instead reads friction from each collider's PhysicsMaterial2D. Contacts here never
		/// bounce, which matches only that default material's bounciness of 0.
		/// </summary>
		const float Friction = 0.4f;

		public static Vector2 gravity { get; set; }
		public static bool queriesStartInColliders { get; set; }
		static readonly int[] layerCollisionMasks = new int[32];
		static readonly HashSet<Pair> ignoredPairs = new HashSet<Pair>();
		static Dictionary<Pair, Contact> contacts = new Dictionary<Pair, Contact>();

		static Physics2D()
		{
			ResetState();
		}

		internal static void ResetState()
		{
			gravity = new Vector2(0f, -9.81f);
			queriesStartInColliders = true;
			for (int i = 0; i < 32; i++)
			{
				layerCollisionMasks[i] = AllLayers;
			}
			ignoredPairs.Clear();
			contacts = new Dictionary<Pair, Contact>();
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore)
			{
				layerCollisionMasks[layer1] &= ~(1 << layer2);
				layerCollisionMasks[layer2] &= ~(1 << layer1);
			}
			else
			{
				layerCollisionMasks[layer1] |= 1 << layer2;
				layerCollisionMasks[layer2] |= 1 << layer1;
			}
		}

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			if ((object)collider1 == null || (object)collider2 == null)
			{
				return;
			}
			if (ignore)
			{
				ignoredPairs.Add(Pair.Of(collider1, collider2));
			}
			else
			{
				ignoredPairs.Remove(Pair.Of(collider1, collider2));
			}
		}

		// Queries.

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = Cast(origin, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, distance, layerMask).ToArray();
		}

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, (end - start).magnitude, layerMask);
		}

		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(start, end - start, (end - start).magnitude, layerMask);
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(Shape2D.Circle(point, radius), layerMask).FirstOrDefault();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(Shape2D.Circle(point, radius), layerMask).ToArray();
		}

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> found = new List<Collider2D>();
			foreach (Collider2D c in Candidates(layerMask))
			{
				if (c.WorldShape().Contains(point))
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			return Overlap(Shape2D.Box(pointA, pointB), layerMask).FirstOrDefault();
		}

		static IEnumerable<Collider2D> Candidates(int layerMask)
		{
			foreach (Collider2D c in Engine.All<Collider2D>().ToList())
			{
				// Queries here always include trigger colliders. Unity skips them when
				// Physics2D.queriesHitTriggers is false.
				if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
				{
					yield return c;
				}
			}
		}

		static IEnumerable<Collider2D> Overlap(Shape2D query, int layerMask)
		{
			foreach (Collider2D c in Candidates(layerMask))
			{
				Shape2D s = c.WorldShape();
				Vector2 n, p;
				float depth;
				if (s.BoundsOverlap(query) && Shape2D.Collide(s, query, out n, out depth, out p))
				{
					yield return c;
				}
			}
		}

		static List<RaycastHit2D> Cast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			float len = direction.magnitude;
			if (len < 1e-12f || distance < 0f)
			{
				return hits;
			}
			Vector2 d = direction / len;
			Vector2 end = origin + d * Math.Min(distance, 1e7f);
			Vector2 lo = Vector2.Min(origin, end), hi = Vector2.Max(origin, end);
			foreach (Collider2D c in Candidates(layerMask))
			{
				Shape2D s = c.WorldShape();
				if (s.min.x > hi.x || s.max.x < lo.x || s.min.y > hi.y || s.max.y < lo.y)
				{
					continue;
				}
				float t;
				Vector2 normal;
				if (s.Contains(origin))
				{
					if (!queriesStartInColliders)
					{
						continue;
					}
					t = 0f;
					normal = -d;
				}
				else if (!s.Raycast(origin, d, distance, out t, out normal))
				{
					continue;
				}
				RaycastHit2D hit = new RaycastHit2D();
				hit.m_Collider = c;
				hit.point = origin + d * t;
				hit.normal = normal;
				hit.distance = t;
				hit.fraction = float.IsInfinity(distance) || distance <= 0f ? 0f : t / distance;
				hits.Add(hit);
			}
			return hits.OrderBy(h => h.distance).ToList();
		}

		// Simulation, run by the engine after FixedUpdate.

		internal static void Simulate(float dt)
		{
			if (dt <= 0f)
			{
				return;
			}
			List<Rigidbody2D> bodies = Engine.All<Rigidbody2D>().ToList();
			List<Joint2D> joints = new List<Joint2D>();
			foreach (Joint2D j in Engine.All<Joint2D>())
			{
				if (j.enabled && j.Body != null)
				{
					joints.Add(j);
				}
			}
			foreach (Joint2D j in joints)
			{
				j.Configure();
			}
			foreach (Rigidbody2D b in bodies)
			{
				b.IntegrateVelocity(dt);
			}
			foreach (Joint2D j in joints)
			{
				j.SolveVelocity(dt);
			}
			foreach (Rigidbody2D b in bodies)
			{
				b.IntegratePosition(dt);
			}
			foreach (Joint2D j in joints)
			{
				j.SolvePosition();
			}
			Dictionary<Pair, Contact> now = FindContacts(joints);
			Dictionary<Pair, Contact> old = contacts;
			contacts = now;
			foreach (KeyValuePair<Pair, Contact> kv in old)
			{
				Contact k;
				if (!now.TryGetValue(kv.Key, out k) || k.trigger != kv.Value.trigger)
				{
					Notify(kv.Value, "Exit", false);
				}
			}
			foreach (KeyValuePair<Pair, Contact> kv in now.ToList())
			{
				Contact k;
				if (now.ContainsKey(kv.Key))
				{
					bool stay = old.TryGetValue(kv.Key, out k) && k.trigger == kv.Value.trigger;
					Notify(kv.Value, stay ? "Stay" : "Enter", true);
				}
			}
		}

		// A collider being destroyed: its contacts end now, while it can still be read by the other side.
		internal static void Forget(Collider2D c)
		{
			foreach (KeyValuePair<Pair, Contact> kv in contacts.ToList())
			{
				if (ReferenceEquals(kv.Value.a, c) || ReferenceEquals(kv.Value.b, c))
				{
					contacts.Remove(kv.Key);
					Notify(kv.Value, "Exit", false);
				}
			}
		}

		struct Item
		{
			public Collider2D collider;
			public Rigidbody2D body;
			public Shape2D shape;
			public int layer;
		}

		static Dictionary<Pair, Contact> FindContacts(List<Joint2D> joints)
		{
			Dictionary<Pair, Contact> found = new Dictionary<Pair, Contact>();
			List<Item> items = new List<Item>();
			foreach (Collider2D c in Engine.All<Collider2D>())
			{
				if (c.enabled)
				{
					Rigidbody2D body = c.attachedRigidbody;
					if (body != null)
					{
						body.moved = false;
					}
					items.Add(new Item { collider = c, body = body, shape = c.WorldShape(), layer = c.gameObject.layer });
				}
			}
			List<KeyValuePair<Rigidbody2D, Rigidbody2D>> jointed = new List<KeyValuePair<Rigidbody2D, Rigidbody2D>>();
			foreach (Joint2D j in joints)
			{
				if (j.connectedBody != null)
				{
					jointed.Add(new KeyValuePair<Rigidbody2D, Rigidbody2D>(j.Body, j.connectedBody));
				}
			}
			for (int i = 0; i < items.Count; i++)
			{
				Item a = items[i];
				for (int k = i + 1; k < items.Count; k++)
				{
					Item b = items[k];
					if ((object)a.body == null && (object)b.body == null || ReferenceEquals(a.body, b.body))
					{
						continue;
					}
					if (!a.shape.BoundsOverlap(b.shape) || (layerCollisionMasks[a.layer] & (1 << b.layer)) == 0)
					{
						continue;
					}
					Pair key = Pair.Of(a.collider, b.collider);
					// Bodies linked by any enabled joint never collide with each other here. In
					// Unity that is only the default, and Joint2D.enableCollision can switch it
					// on.
					if (ignoredPairs.Contains(key) || jointed.Any(p => ReferenceEquals(p.Key, a.body) && ReferenceEquals(p.Value, b.body) || ReferenceEquals(p.Key, b.body) && ReferenceEquals(p.Value, a.body)))
					{
						continue;
					}
					bool trigger = a.collider.isTrigger || b.collider.isTrigger;
					bool dynA = (object)a.body != null && !a.body.isKinematic, dynB = (object)b.body != null && !b.body.isKinematic;
					if (!trigger && !dynA && !dynB)
					{
						continue;
					}
					Vector2 n, point;
					float depth;
					Shape2D sa = a.body != null && a.body.moved ? a.collider.WorldShape() : a.shape;
					Shape2D sb = b.body != null && b.body.moved ? b.collider.WorldShape() : b.shape;
					if (!Shape2D.Collide(sa, sb, out n, out depth, out point, trigger ? 0f : ContactOffset))
					{
						continue;
					}
					Contact c = new Contact { a = a.collider, b = b.collider, bodyA = a.body, bodyB = b.body, trigger = trigger, point = point, normal = n };
					c.relativeVelocity = Joint2D.Velocity(b.body) - Joint2D.Velocity(a.body);
					found[key] = c;
					if (!trigger)
					{
						Resolve(a.body, b.body, n, depth);
					}
				}
			}
			return found;
		}

		// Pushes the dynamic side(s) out along n (from a toward b), keeping a small overlap of the contact
		// offset so resting contacts persist, and removes the approaching velocity with Coulomb friction along the surface.
		static void Resolve(Rigidbody2D a, Rigidbody2D b, Vector2 n, float depth)
		{
			float ia = Joint2D.InverseMass(a), ib = Joint2D.InverseMass(b), sum = ia + ib;
			if (sum <= 0f)
			{
				return;
			}
			float push = depth - Slop;
			if (push > 0f)
			{
				if (ia > 0f)
				{
					a.Move(-n * (push * ia / sum));
				}
				if (ib > 0f)
				{
					b.Move(n * (push * ib / sum));
				}
			}
			Vector2 rel = Joint2D.Velocity(b) - Joint2D.Velocity(a);
			float vn = Vector2.Dot(rel, n);
			if (vn >= 0f)
			{
				return;
			}
			float jn = -vn / sum;
			Vector2 t = new Vector2(-n.y, n.x);
			float jt = Mathf.Clamp(-Vector2.Dot(rel, t) / sum, -Friction * jn, Friction * jn);
			// The impulse acts only through the centre, so it changes linear velocity but never
			// angularVelocity. Unity's solver also spins bodies about the contact point.
			Vector2 impulse = n * jn + t * jt;
			if (ia > 0f)
			{
				a.velocity -= impulse * ia;
			}
			if (ib > 0f)
			{
				b.velocity += impulse * ib;
			}
		}

		static void Notify(Contact c, string phase, bool withContacts)
		{
			if (c.trigger)
			{
				Send(c.a, c.bodyA, "OnTrigger" + phase + "2D", c.b);
				Send(c.b, c.bodyB, "OnTrigger" + phase + "2D", c.a);
				return;
			}
			Send(c.a, c.bodyA, "OnCollision" + phase + "2D", MakeCollision(c.a, c.b, c.bodyB, -c.normal, -c.relativeVelocity, c.point, withContacts));
			Send(c.b, c.bodyB, "OnCollision" + phase + "2D", MakeCollision(c.b, c.a, c.bodyA, c.normal, c.relativeVelocity, c.point, withContacts));
		}

		static Collision2D MakeCollision(Collider2D own, Collider2D other, Rigidbody2D otherBody, Vector2 normal, Vector2 relativeVelocity, Vector2 point, bool withContacts)
		{
			Collision2D col = new Collision2D();
			col.m_Collider = other;
			col.m_Rigidbody = otherBody != null ? otherBody : null;
			col.m_RelativeVelocity = relativeVelocity;
			if (withContacts)
			{
				// Each contact reports a single point. Unity can give two contact points for a
				// polygon pair.
				col.m_Contacts = new ContactPoint2D[] { new ContactPoint2D { m_Point = point, m_Normal = normal, m_Collider = other, m_OtherCollider = own } };
			}
			return col;
		}

		static void Send(Collider2D own, Rigidbody2D body, string message, object arg)
		{
			if (own == null)
			{
				return;
			}
			GameObject go = own.gameObject;
			if (go.activeInHierarchy)
			{
				Engine.Send(go, message, arg);
			}
			if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy)
			{
				Engine.Send(body.gameObject, message, arg);
			}
		}

		sealed class Contact
		{
			public Collider2D a, b;
			public Rigidbody2D bodyA, bodyB;
			public bool trigger;
			public Vector2 point, normal, relativeVelocity;
		}

		struct Pair : IEquatable<Pair>
		{
			Collider2D a, b;

			public static Pair Of(Collider2D x, Collider2D y)
			{
				return x.PhysicsId < y.PhysicsId ? new Pair { a = x, b = y } : new Pair { a = y, b = x };
			}

			public bool Equals(Pair o)
			{
				return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b);
			}

			public override bool Equals(object o)
			{
				return o is Pair && Equals((Pair)o);
			}

			public override int GetHashCode()
			{
				return a.PhysicsId * 7919 + b.PhysicsId;
			}
		}
	}
}
