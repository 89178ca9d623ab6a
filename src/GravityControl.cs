/*
 * Replaces Unity's built-in gravity for one Rigidbody2D with a force applied each physics step.
 * The force follows the highest-priority LocalGravity area under the object. Areas with zero
 * gravity pull toward the nearest point of their parent's collider; other areas push along their
 * own transformed vector. The full area search runs about once every 30 steps, and the steps in
 * between reuse the last area and collider point.
 */
using UnityEngine;
using System;

public class GravityControl : MonoBehaviour 
{
	private Rigidbody2D rigidBody2D;
	/// <summary>
	/// The last zero-gravity area found; it is used when no area contains the object, so the object
	/// keeps falling toward that body.
	/// </summary>
	private LocalGravity localGravityDefault;
	private LocalGravity localGravityCurrent;
	private float gravityForce;

	// spherize
	private int colliderPathId = -1;
	/// <summary>
	/// Path and point of the last nearest collider point, or -1 when unknown; steps in between
	/// search onward from them.
	/// </summary>
	private int colliderPointId = -1;

	Vector3 groundPosition = Vector3.zero;
	Vector3 gravityDir = -Vector3.up;
	// Physics steps run so far; render frames may pass without one.
	uint fixedStepCount;

	void Start()
	{
		rigidBody2D = transform.GetComponent<Rigidbody2D>();
		// The magnitude is read before gravityScale is zeroed; for example gravity 9.81 with scale
		// 2 gives 19.62. Zeroing leaves this script's force as the only gravity.
		gravityForce = Physics2D.gravity.magnitude * rigidBody2D.gravityScale;
        rigidBody2D.gravityScale = 0.0f;
	}
			
	void FixedUpdate()
	{
        bool calcGravity = true;

        // Full gravity search runs on roughly one physics step in 30 per object, spread out by
        // instance id, and whenever no area is held yet; other steps reuse the last area found.
        if(localGravityCurrent != null && (uint)transform.GetInstanceID() % 30 != fixedStepCount++ % 30)
        {
            calcGravity = false;
        }

		Vector2 gravity = Vector2.zero;

		if(calcGravity)
        {
		   // find default gravity
    	   int priority = -1;
    	   localGravityCurrent = null;
    	   // Priority starts at -1 and must be strictly greater to win, so the first area found
    	   // wins ties and areas below priority 0 are never picked.
    	   var colliders = Physics2D.OverlapPointAll(transform.position, 1 << LayerMask.NameToLayer("LocalGravity"));
    	   foreach (var collider in colliders)
    	   {
               LocalGravity localGravity = collider.GetComponent<LocalGravity>();
               if(localGravity != null)
               if(localGravity.priority > priority)
               {
                   localGravityCurrent = localGravity;
                   priority = localGravity.priority;
               }
           }

           if(localGravityCurrent == null)
           {  
    	   		localGravityCurrent = localGravityDefault;
           }
           else
           if(localGravityCurrent.gravity == Vector3.zero)
           {
    	   		localGravityDefault = localGravityCurrent;
           }

           if(localGravityCurrent != null)
		   {
				Collider2D col = localGravityCurrent.transform.parent.GetComponent<Collider2D>();
				if(localGravityCurrent.gravity == Vector3.zero)
				{
					groundPosition = PhysicsHelper.GetNearestColliderPoint(col, transform.position, out colliderPathId, out colliderPointId);

					// The pull points from the object to the nearest ground point, flattened to
					// the XY plane and normalized.
					gravityDir = groundPosition - 
						transform.position;

					gravityDir.z = 0.0f;
					gravityDir.Normalize();

					gravity = (Vector2)(gravityDir * gravityForce);
				}
				else
				{
					// TransformVector applies the area's rotation and scale and is not normalized,
					// so a vector of length 2 doubles the force.
					gravityDir = localGravityCurrent.transform.TransformVector(localGravityCurrent.gravity);
					gravity = (Vector2)(gravityForce * gravityDir);
				}
		   }
		}
		else
		{
			if(localGravityCurrent != null)
			{
				if(localGravityCurrent.gravity == Vector3.zero)
				{
					Collider2D col = localGravityCurrent.transform.parent.GetComponent<Collider2D>();

					if(colliderPathId != -1 && colliderPointId != -1)
					{
						groundPosition = PhysicsHelper.GetNearestColliderPointFromPath(
							col, transform.position,
							ref colliderPathId,
							ref colliderPointId);
					}
					else
					{
						groundPosition = PhysicsHelper.GetNearestColliderPoint(
							col, transform.position, out colliderPathId, out colliderPointId);
					}

					gravityDir = groundPosition - 
						transform.position;

					gravityDir.z = 0.0f;
					gravityDir.Normalize();

					gravity = (Vector2)(gravityDir * gravityForce);
				}
				else
				{
					gravityDir = localGravityCurrent.transform.TransformVector(
						localGravityCurrent.gravity);
					gravity = (Vector2)(gravityDir * gravityForce);
				}
			}
		}

		// Multiplying by mass gives the same acceleration for any mass, as built-in gravity does.
		rigidBody2D.AddForce(gravity * rigidBody2D.mass);
	}
}
