// Stand-in for the Unity engine: Collision2D, ContactPoint2D, RaycastHit2D, Ray2D.
using System;

namespace UnityEngine
{
	public struct ContactPoint2D
	{
		internal Vector2 m_Point, m_Normal;
		internal Collider2D m_Collider, m_OtherCollider;

		public Vector2 point { get { return m_Point; } }
		public Vector2 normal { get { return m_Normal; } }
		public Collider2D collider { get { return m_Collider; } }
		public Collider2D otherCollider { get { return m_OtherCollider; } }
		public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Rigidbody2D otherRigidbody { get { return m_OtherCollider != null ? m_OtherCollider.attachedRigidbody : null; } }
	}

	public class Collision2D
	{
		internal Collider2D m_Collider, m_OtherCollider;
		internal Rigidbody2D m_Rigidbody, m_OtherRigidbody;
		internal Vector2 m_RelativeVelocity;
		internal ContactPoint2D[] m_Contacts = new ContactPoint2D[0];

		public Collider2D collider { get { return m_Collider; } }
		public Collider2D otherCollider { get { return m_OtherCollider; } }
		public Rigidbody2D rigidbody { get { return m_Rigidbody; } }
		public Rigidbody2D otherRigidbody { get { return m_OtherRigidbody; } }
		public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider.transform; } }
		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
		public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
		public ContactPoint2D[] contacts { get { return m_Contacts; } }
	}

	public struct RaycastHit2D
	{
		internal Collider2D m_Collider;

		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
		public float distance { get; set; }
		public float fraction { get; set; }
		public Collider2D collider { get { return m_Collider; } }
		public Rigidbody2D rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

		public Transform transform
		{
			get
			{
				Rigidbody2D body = rigidbody;
				if (body != null)
				{
					return body.transform;
				}
				return m_Collider != null ? m_Collider.transform : null;
			}
		}

		public static implicit operator bool(RaycastHit2D hit)
		{
			return hit.m_Collider != null;
		}
	}

	public struct Ray2D
	{
		Vector2 m_Origin;
		Vector2 m_Direction;

		public Ray2D(Vector2 origin, Vector2 direction)
		{
			m_Origin = origin;
			m_Direction = direction.normalized;
		}

		public Vector2 origin
		{
			get { return m_Origin; }
			set { m_Origin = value; }
		}

		public Vector2 direction
		{
			get { return m_Direction; }
			set { m_Direction = value.normalized; }
		}

		public Vector2 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}
	}
}
