// Stand-in for the Unity engine: Joint2D, AnchoredJoint2D, DistanceJoint2D, SpringJoint2D, SliderJoint2D, JointTranslationLimits2D.
using System;

namespace UnityEngine
{
	public struct JointTranslationLimits2D
	{
		public float min;
		public float max;
	}

	[RequireComponent(typeof(Rigidbody2D))]
	public abstract class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody;

		internal Rigidbody2D Body
		{
			get { return GetComponent<Rigidbody2D>(); }
		}

		internal virtual void Configure()
		{
		}

		internal virtual void SolveVelocity(float dt)
		{
		}

		internal virtual void SolvePosition()
		{
		}

		internal static float InverseMass(Rigidbody2D b)
		{
			return b != null ? b.InverseMass : 0f;
		}

		internal static Vector2 Velocity(Rigidbody2D b)
		{
			return b != null ? b.velocity : Vector2.zero;
		}
	}

	public abstract class AnchoredJoint2D : Joint2D
	{
		public Vector2 connectedAnchor;
		public bool autoConfigureConnectedAnchor = true;
		[NonSerialized] bool configured;

		internal Vector2 WorldAnchor
		{
			// The anchor is always the body's origin here. Unity's AnchoredJoint2D has an anchor
			// field that can place it anywhere in the body's local space.
			get { return transform.position; }
		}

		internal Vector2 WorldConnectedAnchor
		{
			get { return connectedBody != null ? (Vector2)connectedBody.transform.TransformPoint(connectedAnchor) : connectedAnchor; }
		}

		// Before the first step: place the connected anchor on the anchor (when auto-configured), then let the joint read its start state.
		internal override void Configure()
		{
			if (configured)
			{
				return;
			}
			configured = true;
			if (autoConfigureConnectedAnchor)
			{
				Vector2 a = WorldAnchor;
				connectedAnchor = connectedBody != null ? (Vector2)connectedBody.transform.InverseTransformPoint(a) : a;
			}
			OnConfigure();
		}

		internal virtual void OnConfigure()
		{
		}

		// Moves both ends so the anchor gets closer to the connected anchor by delta, split by inverse mass.
		internal void Correct(Rigidbody2D body, Vector2 delta, Vector2 velocityAxis, bool onlySeparating)
		{
			float ia = InverseMass(body), ib = InverseMass(connectedBody), sum = ia + ib;
			if (sum <= 0f)
			{
				return;
			}
			if (ia > 0f)
			{
				body.Move(-delta * (ia / sum));
			}
			if (ib > 0f)
			{
				connectedBody.Move(delta * (ib / sum));
			}
			if (velocityAxis != Vector2.zero)
			{
				float vn = Vector2.Dot(Velocity(body) - Velocity(connectedBody), velocityAxis);
				if (!onlySeparating || vn > 0f)
				{
					float j = vn / sum;
					if (ia > 0f)
					{
						body.velocity -= velocityAxis * (j * ia);
					}
					if (ib > 0f)
					{
						connectedBody.velocity += velocityAxis * (j * ib);
					}
				}
			}
		}
	}

	public class DistanceJoint2D : AnchoredJoint2D
	{
		float m_Distance = 1f;
		public bool autoConfigureDistance = true;

		public DistanceJoint2D()
		{
			autoConfigureConnectedAnchor = false;
		}

		public float distance
		{
			get { return m_Distance; }
			set
			{
				m_Distance = Math.Max(value, 0.005f);
				autoConfigureDistance = false;
			}
		}

		internal override void OnConfigure()
		{
			if (autoConfigureDistance)
			{
				m_Distance = Math.Max((WorldAnchor - WorldConnectedAnchor).magnitude, 0.005f);
			}
		}

		internal override void SolvePosition()
		{
			Vector2 d = WorldAnchor - WorldConnectedAnchor;
			float len = d.magnitude;
			if (len < 1e-6f)
			{
				return;
			}
			Vector2 n = d / len;
			Correct(Body, n * (len - m_Distance), n, false);
		}
	}

	public class SpringJoint2D : AnchoredJoint2D
	{
		float m_Distance = 1f;
		public bool autoConfigureDistance = true;
		public float dampingRatio;
		public float frequency = 1f;

		public SpringJoint2D()
		{
			autoConfigureConnectedAnchor = false;
		}

		public float distance
		{
			get { return m_Distance; }
			set
			{
				m_Distance = Math.Max(value, 0.005f);
				autoConfigureDistance = false;
			}
		}

		internal override void OnConfigure()
		{
			if (autoConfigureDistance)
			{
				m_Distance = Math.Max((WorldAnchor - WorldConnectedAnchor).magnitude, 0.005f);
			}
		}

		internal override void SolveVelocity(float dt)
		{
			if (frequency <= 0f)
			{
				return;
			}
			Rigidbody2D body = Body;
			float ia = InverseMass(body), ib = InverseMass(connectedBody), sum = ia + ib;
			Vector2 d = WorldAnchor - WorldConnectedAnchor;
			float len = d.magnitude;
			if (sum <= 0f || len < 1e-6f)
			{
				return;
			}
			Vector2 n = d / len;
			float omega = 2f * Mathf.PI * frequency, m = 1f / sum;
			float vn = Vector2.Dot(Velocity(body) - Velocity(connectedBody), n);
			float f = -m * omega * omega * (len - m_Distance) - 2f * m * dampingRatio * omega * vn;
			if (ia > 0f)
			{
				body.velocity += n * (f * ia * dt);
			}
			if (ib > 0f)
			{
				connectedBody.velocity -= n * (f * ib * dt);
			}
		}

		internal override void SolvePosition()
		{
			if (frequency > 0f)
			{
				return;
			}
			Vector2 d = WorldAnchor - WorldConnectedAnchor;
			float len = d.magnitude;
			if (len > 1e-6f)
			{
				Correct(Body, d / len * (len - m_Distance), d / len, false);
			}
		}
	}

	public class SliderJoint2D : AnchoredJoint2D
	{
		public float angle;
		public bool useLimits;
		public JointTranslationLimits2D limits;

		// The line's direction: angle (degrees) turned by the connected body's rotation, or in world space.
		Vector2 Axis
		{
			get
			{
				float a = (angle + (connectedBody != null ? connectedBody.rotation : 0f)) * Mathf.Deg2Rad;
				return new Vector2(Mathf.Cos(a), Mathf.Sin(a));
			}
		}

		public float jointTranslation
		{
			get { return Vector2.Dot(WorldAnchor - WorldConnectedAnchor, Axis); }
		}

		/// <summary>
		/// Only drift off the line and past the limits is corrected. Unity's slider, like Box2D's
		/// prismatic joint, also keeps the two bodies from turning relative to each other, and it
		/// offers a motor.
		/// </summary>
		internal override void SolvePosition()
		{
			Vector2 axis = Axis, perp = new Vector2(-axis.y, axis.x);
			Vector2 d = WorldAnchor - WorldConnectedAnchor;
			float side = Vector2.Dot(d, perp);
			Correct(Body, perp * side, perp, false);
			if (useLimits)
			{
				float t = Vector2.Dot(d, axis);
				float c = Mathf.Clamp(t, limits.min, limits.max);
				if (t != c)
				{
					Correct(Body, axis * (t - c), t > c ? axis : -axis, true);
				}
			}
		}
	}
}
