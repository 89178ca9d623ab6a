// Stand-in for the Unity engine: Collision2D, ContactPoint2D, RaycastHit2D, Ray2D.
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
	}

	public class Collision2D
	{
		internal Collider2D m_Collider;
		internal Rigidbody2D m_Rigidbody;
		internal Vector2 m_RelativeVelocity;
		internal ContactPoint2D[] m_Contacts = new ContactPoint2D[0];

		public Collider2D collider { get { return m_Collider; } }
		public Transform transform { get { return m_Rigidbody != null ? m_Rigidbody.transform : m_Collider.transform; } }
		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
		public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
		/// <summary>
		/// Returns the stored array itself; Unity's contacts builds a new array on each read.
		/// </summary>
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

		/// <summary>
		/// Read-only here; Unity's Ray2D has setters for both, normalizing direction.
		/// </summary>
		public Vector2 origin { get { return m_Origin; } }
		public Vector2 direction { get { return m_Direction; } }

		public Vector2 GetPoint(float distance)
		{
			return m_Origin + m_Direction * distance;
		}
	}
}
