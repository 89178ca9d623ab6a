// Stand-in for the Unity engine: Rigidbody2D and ForceMode2D.
using System;

namespace UnityEngine
{
	public enum ForceMode2D
	{
		Force = 0,
		Impulse = 1
	}

	public sealed class Rigidbody2D : Component
	{
		float m_Mass = 1f;
		float m_Inertia = -1f;
		public float drag;
		public float angularDrag = 0.05f;
		public float gravityScale = 1f;
		public bool isKinematic;
		public bool freezeRotation;
		[NonSerialized] public Vector2 velocity;
		[NonSerialized] public float angularVelocity;
		[NonSerialized] Vector2 force;
		[NonSerialized] float torque;
		[NonSerialized] internal bool moved;

		public float mass
		{
			get { return m_Mass; }
			set { m_Mass = Math.Max(value, 0.0001f); }
		}

		// Unset inertia comes from the attached colliders' shapes (uniform density, scaled to mass).
		public float inertia
		{
			get { return m_Inertia >= 0f ? m_Inertia : ShapeInertia(); }
			set { m_Inertia = Math.Max(value, 0f); }
		}

		public Vector2 position
		{
			get { return transform.position; }
			set
			{
				Transform t = transform;
				t.position = new Vector3(value.x, value.y, t.position.z);
			}
		}

		public float rotation
		{
			// The angle is read back from the Transform's Euler z angle rather than kept by the
			// body. Unity's Rigidbody2D.rotation is the body's own angle and is not wrapped into
			// one turn.
			get { return transform.eulerAngles.z; }
			set
			{
				Transform t = transform;
				Vector3 e = t.eulerAngles;
				t.eulerAngles = new Vector3(e.x, e.y, value);
			}
		}

		internal float InverseMass
		{
			get { return isKinematic ? 0f : 1f / m_Mass; }
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse)
			{
				if (!isKinematic)
				{
					velocity += force / m_Mass;
				}
			}
			else
			{
				this.force += force;
			}
		}

		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
		{
			AddForce(force, mode);
			Vector2 r = position - this.position;
			AddTorque(r.x * force.y - r.y * force.x, mode);
		}

		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
		{
			if (mode == ForceMode2D.Impulse)
			{
				if (!isKinematic && !freezeRotation)
				{
					float i = inertia;
					if (i > 0f)
					{
						angularVelocity += torque / i * Mathf.Rad2Deg;
					}
				}
			}
			else
			{
				this.torque += torque;
			}
		}

		public Vector2 GetPointVelocity(Vector2 point)
		{
			Vector2 r = point - position;
			float w = angularVelocity * Mathf.Deg2Rad;
			return velocity + new Vector2(-w * r.y, w * r.x);
		}

		float ShapeInertia()
		{
			float area = 0f, sum = 0f;
			Vector2 c = position;
			foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
			{
				if (col.attachedRigidbody != this)
				{
					continue;
				}
				Shape2D s = col.WorldShape();
				float a, i;
				if (s.circle)
				{
					a = Mathf.PI * s.radius * s.radius;
					i = s.radius * s.radius * 0.5f + (s.center - c).sqrMagnitude;
				}
				else
				{
					// Polygons are treated as their world bounding box, so rotated or
					// non-rectangular shapes get an approximate inertia. Unity computes inertia
					// from the collider's exact geometry.
					Vector2 size = s.max - s.min;
					a = size.x * size.y;
					i = (size.x * size.x + size.y * size.y) / 12f + (s.center - c).sqrMagnitude;
				}
				area += a;
				sum += a * i;
			}
			return m_Mass * (area > 0f ? sum / area : 0.125f);
		}

		internal void IntegrateVelocity(float dt)
		{
			if (!isKinematic)
			{
				velocity += (Physics2D.gravity * gravityScale + force / m_Mass) * dt;
				velocity *= 1f / (1f + dt * drag);
				if (freezeRotation)
				{
					angularVelocity = 0f;
				}
				else
				{
					if (torque != 0f)
					{
						float i = inertia;
						if (i > 0f)
						{
							angularVelocity += torque / i * Mathf.Rad2Deg * dt;
						}
					}
					angularVelocity *= 1f / (1f + dt * angularDrag);
				}
			}
			force = Vector2.zero;
			torque = 0f;
		}

		internal void IntegratePosition(float dt)
		{
			Transform t = transform;
			if (velocity.x != 0f || velocity.y != 0f)
			{
				Vector3 p = t.position;
				t.position = new Vector3(p.x + velocity.x * dt, p.y + velocity.y * dt, p.z);
			}
			if (angularVelocity != 0f && !freezeRotation)
			{
				t.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * t.rotation;
			}
		}

		internal void Move(Vector2 delta)
		{
			moved = true;
			Transform t = transform;
			Vector3 p = t.position;
			t.position = new Vector3(p.x + delta.x, p.y + delta.y, p.z);
		}
	}
}
