/*
 * Moves a 2D projectile under its own gravity direction, bounces it a limited number of times,
 * damages Enemy and Player objects it hits and then removes it. Awake takes over engine gravity,
 * Launch picks the gravity direction once the body's velocity is set, and FixedUpdate applies that
 * gravity each step. When the ground's LocalGravity is zero, FixedUpdate also bends the gravity
 * and the velocity around the nearest ground collider point. Collision and trigger handlers and
 * the stall check all end the flight through WaitAndDestroy, which sets explode and stops further
 * physics handling. A Bubble captures the target it damaged or turns into a pickup after its last
 * bounce, and Reset restores launch state for reuse.
 */
using UnityEngine;
using System.Collections;
using UnityExtensions;

public class Projectile : MonoBehaviour 
{
	public enum ProjectileType:int
	{
		Undefined,
		Bubble
	}

	[TagSelector]
	public			string		ownerTag;
	public			ProjectileType	projectileType;

	public			int 	reboundCount = 3;
	/// <summary>
	/// Copied from the inspector reboundCount in Awake; Reset restores from it and the bounce
	/// handler compares against it to decide canMerge.
	/// </summary>
	private			int		reboundCountInit = 3;
	public 			float	reboundSpeed = 20.0f;
	public			float	destroyDelay = 3.0f;
	public			int		damageAmount = 10;

	/// <summary>
	/// The sign picks the travel side along the surface; at zero, as the spawner passes,
	/// FixedUpdate skips the stall and reversal check.
	/// </summary>
	private 		float	horizontalScale	= 1.0f;
	private			LocalGravity localGravity;
	private			Vector2	horizontalDir = Vector2.zero;
	private			Vector2	gravityDir = -Vector2.up;
	/// <summary>
	/// Recorded at the end of each FixedUpdate and in Launch, so the bounce handler caps the
	/// rebound by the speed from before the contact.
	/// </summary>
	private			Vector2	postFixedUpdateVelocity = Vector2.zero;
	private			Collider2D	groundCollider;
	[HideInInspector]
	public			int		colliderPathId = -1;
	[HideInInspector]
	public			int		colliderPointId = -1;

	private			float	gravityScale = 1.0f;
	private			float	linearDrag = 0.2f;
	private			float	gravityForce;

	private			BubblePickup	bubblePickup;
	[HideInInspector]
	public			float			bubblePickupDelay;

	[HideInInspector]public			Rigidbody2D	rigidBody2D;
	private			Collider2D			projectileCollider;
	
	private			bool		explode;
	private			DamageEvent	damageEvent = new DamageEvent();
	private			GameObject	externalControled;
	private			string		sortingLayerName;
	
	private void	Awake()
	{
		rigidBody2D		=	transform.GetComponent<Rigidbody2D>();
		projectileCollider	= transform.GetComponent<Collider2D>();
		
		// Must be read before the next line zeroes the body's gravityScale, e.g. gravity magnitude
		// 9.81 with scale 2 gives 19.62, later applied along gravityDir.
		gravityForce	= Physics2D.gravity.magnitude*rigidBody2D.gravityScale;
		rigidBody2D.gravityScale = 0.0f;
		// Saved so Reset can undo the drag of 10 set by WaitAndDestroy.
		linearDrag	=	rigidBody2D.drag;

		if(projectileType == ProjectileType.Bubble)
		{
			bubblePickup	=	transform.GetComponent<BubblePickup>();
			// A bubble cannot be picked up while flying; SwapToBubble turns pickup on.
			bubblePickup.canPickup = false;
			bubblePickup.pickupDelay = 0.3f;
			// Kept so Reset can take a bubble that held a target off the UI layer.
			sortingLayerName = GetComponent<Renderer>().sortingLayerName;
		}

		reboundCountInit = reboundCount;

		damageEvent.damageSender = gameObject;
		// Copied once here, so later changes to damageAmount do not reach the event.
		damageEvent.damageAmount = damageAmount;
		if(projectileType == ProjectileType.Bubble)
		{
			damageEvent.damageType = DamageEvent.DamageType.Bubble;
		}
	}
	
	/// <summary>
	/// A zero wait has no yield, so the whole body runs inside the StartCoroutine call and explode
	/// is set before the next physics step. The pop sound plays only on that immediate path.
	/// </summary>
	private IEnumerator	WaitAndDestroy(float waitTime)
	{
		if(waitTime > 0.0f)
		{
			yield return new WaitForSeconds(waitTime);
		} else if(projectileType == ProjectileType.Bubble)
		{
			AudioManager.Instance.Play("POP",gameObject );
		}

		// Hands control back to a target captured by CaptureCollider.
		if(externalControled != null)
		{
			Messenger.Send<GameObject,bool>(externalControled,"ExternalControl",gameObject,false);
		}
		
		Animator animator = transform.GetComponent<Animator>();
		// With an Animator the object is left alive for its animation; the bubble spring is frozen
		// at its target scale.
		if(animator != null)
		{
			animator.enabled = true;	
			if(bubblePickup != null)
			{
				bubblePickup.bubbleScaleWithSpring = false;
				transform.localScale = Vector3.one*bubblePickup.bubbleSpringTarget;
			}
		}
		else
		{
			Destroyer destroyer = transform.GetComponent<Destroyer>();	
			if(destroyer != null)
			{
				// An already enabled Destroyer means removal is due now; otherwise enabling it
				// leaves removal to it.
				if(destroyer.enabled)
				{
					Destroy(gameObject);
				}
				else
				{
					destroyer.enabled =	true;
				}

			}
			else
			{
				Destroy(gameObject);
			}
		}
		// Slow the remains, stop further contacts and mark the projectile as finished so
		// FixedUpdate and OnCollisionEnter2D stop steering it.
		rigidBody2D.velocity *= 0.3f;
		rigidBody2D.drag = 10.0f;
		projectileCollider.enabled = false;
		explode = true;
	}
	
	private void	FixedUpdate()
	{
		if(explode)
		{
			// After explode no gravity is added; a bubble loses 10% of its speed along the surface
			// each step, e.g. 5 drops to 4.5.
			if(projectileType == ProjectileType.Bubble)
			{
				Vector2 surfaceTangent =	MathHelper.Vector2GetLeftPerp(gravityDir);
				surfaceTangent *= -0.1f*Vector2.Dot(surfaceTangent,rigidBody2D.velocity);
				rigidBody2D.velocity += surfaceTangent;
			}
			return;

		}
		 
		if(groundCollider)
		{
			// Zero local gravity means gravity points at the nearest point of the ground collider,
			// and the velocity is rotated by the change of that direction so the projectile
			// follows a curved surface.
			if(localGravity	&& localGravity.gravity == Vector3.zero)
			{
				Vector3	colliderPoint = transform.position;
				if(colliderPathId != -1 && colliderPointId != -1)
				{
					colliderPoint = PhysicsHelper.GetNearestColliderPointFromPath(groundCollider,transform.position,ref colliderPathId,ref colliderPointId);
				}
				else
				{
					colliderPoint = PhysicsHelper.GetNearestColliderPoint(groundCollider,transform.position,out colliderPathId,out colliderPointId);
				}
				Vector2	prevDir = gravityDir;
				gravityDir = colliderPoint-transform.position;
				float mag = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravityDir);
				float	dirAngle	=	MathHelper.Vector2GetAngle(prevDir,gravityDir)*Mathf.Deg2Rad;
				Vector2	velocity	=	MathHelper.Vector2Rotate(rigidBody2D.velocity,dirAngle);
				rigidBody2D.velocity = velocity;
				
			}
			else
			{	
				// Ground is known but the local gravity is missing or non-zero, so plain world
				// down is used.
				gravityDir = -Vector3.up;
			}
		}
		
		rigidBody2D.AddForce(gravityDir*gravityForce*gravityScale);
		
		horizontalDir = horizontalScale*MathHelper.Vector2GetLeftPerp(gravityDir);
		
		bool needDestroy = false;

		// Stalled means speed under about 0.316; with a unit horizontalDir a dot below -0.3 means
		// moving more than about 107 degrees away from the travel side.
		if(horizontalScale != 0)
		{
			if(rigidBody2D.velocity.sqrMagnitude < 0.1f)
			{
				needDestroy = true;
			}
			else if(Vector2.Dot(horizontalDir,rigidBody2D.velocity.normalized) < -0.3f)
			{
				needDestroy = true;
			}
		}

		if(needDestroy)
		{
			StartCoroutine(WaitAndDestroy(0.0f));
		}
		
		postFixedUpdateVelocity	= rigidBody2D.velocity;
		
	}
	
	/// <summary>
	/// Ignores the owner's own tag and trigger colliders. A projectile already holding a target
	/// deals no more damage, and destroyDelay below zero schedules no removal.
	/// </summary>
	public void	OnTriggerEnter2D(Collider2D col)
	{
		if(col.CompareTag(ownerTag))
		{	
			return;
		}
		if(col.isTrigger)
		{
			return;
		}
		if(col.CompareTag("Enemy") || col.CompareTag("Player"))
		{
			if(externalControled == null)
			{
				damageEvent.Reset();
				Messenger.Send<DamageEvent>(col.gameObject, "Damage", damageEvent);
				if(damageEvent.damageHandled)
				{
					if(projectileType == ProjectileType.Bubble)
					{
						CaptureCollider(col);
					}
					if(destroyDelay >= 0.0f)
					{
						StartCoroutine(WaitAndDestroy(destroyDelay));
					}
				}
				else
				{
					StartCoroutine(WaitAndDestroy(0.0f));
				}
			}

			
		} else if(col.gameObject.layer == 10)
		{
			StartCoroutine(WaitAndDestroy(0.0f));
		} else if(col.CompareTag("BombPickup"))
		{
			col.gameObject.GetComponent<Bomb>().Explode();
			// Removes the whole hierarchy of the bomb pickup, not just the touched collider.
			Destroy(col.transform.root.gameObject);
			Destroy(gameObject);
		}
	}
	
	private void OnCollisionEnter2D(Collision2D col)
	{
		if(explode)
		{
			return;
		}
		// Only the first contact that passes the owner and trigger filters is handled, since every
		// path ends in break.
		foreach(ContactPoint2D cp in col.contacts)
		{
			if(cp.collider.CompareTag(ownerTag))
			{
				continue;
			}
			if(cp.collider.isTrigger)
			{
				continue;
			}
			if(cp.collider.CompareTag("Enemy") || cp.collider.CompareTag("Player"))
			{
				if(externalControled == null)
				{
					damageEvent.Reset();
					Messenger.Send<DamageEvent>(col.gameObject, "Damage", damageEvent);
					if(damageEvent.damageHandled)
					{
						if(projectileType == ProjectileType.Bubble)
						{
							CaptureCollider(col.collider);
						}
						if(destroyDelay >= 0.0f)
						{
							StartCoroutine(WaitAndDestroy(destroyDelay));
						}
					}
					else
					{
						
						StartCoroutine(WaitAndDestroy(0.0f));
					}
				}
				break;
			}
			else if(cp.collider.gameObject.layer == 28)
			{
				StartCoroutine(WaitAndDestroy(0.0f));
				break;
			}


			// A contact whose normal faces the travel direction at a dot of -0.6 or less is a wall
			// ahead and ends the projectile; others count as a bounce.
			reboundCount--;
			Vector2 normal	= cp.normal;
			if(Vector2.Dot(normal,horizontalDir) > -0.6f)
			{				
				if(bubblePickup != null)
				{
					bubblePickup.bubbleSpringVelocity += 3.0f;
					// True once at least two bounces are used, e.g. init 3: after the first hit
					// the count is 2 and 3>3 is false, after the second it is 1 and 3>2 is true.
					bubblePickup.canMerge = reboundCountInit>(reboundCount+1);
				}
				
				
				if(reboundCount > 0)
				{
					AudioManager.Instance.Play("BOUNCE",gameObject);
					Vector2 normalTangent =	MathHelper.Vector2GetLeftPerp(normal);

					// Points the tangent along the incoming motion rather than back against it.
					if(Vector2.Dot(col.relativeVelocity,normalTangent)<0.0f)
					{
						normalTangent *= -1.0f;
					}

					// Normal plus tangent aims the rebound halfway between them. With unit vectors
					// and a pre-contact speed of 12 under reboundSpeed 20, the new speed is about
					// 17.
					normal = normal+normalTangent;
					rigidBody2D.velocity = normal*Mathf.Min(reboundSpeed,postFixedUpdateVelocity.magnitude);

					if(localGravity	&& localGravity.gravity == Vector3.zero)
					{
						gravityDir = -cp.normal;
					}

					// From the second bounce on, 40% of the motion along the surface is removed
					// each bounce.
					if(reboundCount <= 2)
					{ 
						Vector2 surfaceTangent =	normalTangent;
						surfaceTangent *= -0.4f*Vector2.Dot(normalTangent,rigidBody2D.velocity);
						rigidBody2D.velocity += surfaceTangent;
					}

				} else if(projectileType == ProjectileType.Bubble)
				{
					AudioManager.Instance.Play("BOUNCE",gameObject);
					SwapToBubble();
					if(destroyDelay >= 0.0f)
					{
						StartCoroutine(WaitAndDestroy(destroyDelay));
					}
				} else
				{
					StartCoroutine(WaitAndDestroy(0.0f));
				}

			}
			else
			{
				StartCoroutine(WaitAndDestroy(0.0f));
			}
			
			break;
		}
		
	}
	
	private	void	SwapToBubble()
	{
		// Keeps only the motion along the surface: 10% of it when holding a captured target,
		// otherwise 50%. It adds a push of 1.5 against gravity, parents to the ground so it rides
		// along, and stops gravity through explode.
		Vector2 surfaceTangent =	MathHelper.Vector2GetLeftPerp(gravityDir);
		surfaceTangent *= Vector2.Dot(surfaceTangent,rigidBody2D.velocity);
		surfaceTangent	=	externalControled	? surfaceTangent*0.1f :	surfaceTangent*0.5f;
		rigidBody2D.velocity = surfaceTangent+gravityDir*-1.5f;
		if(groundCollider)
		{
			transform.parent = groundCollider.transform;
		}
		bubblePickup.canPickup = true;
		explode	= true;
	}
	
	private void CaptureCollider(Collider2D col)
	{
		// Grows to double size and snaps onto the target. The target is told it is externally
		// controlled until WaitAndDestroy releases it.
		transform.localScale = Vector3.one*2.0f;
		if(bubblePickup != null)
		{
			bubblePickup.bubbleSpringTarget = 2.0f; 
			bubblePickup.canMerge = false;
		}
		transform.position = col.transform.position;
		Messenger.Send<GameObject,bool>(col.gameObject,"ExternalControl",gameObject,true);
		externalControled  = col.gameObject;
				
		GetComponent<Renderer>().sortingLayerName = "UI";
		
		SwapToBubble();
	}

	/// <summary>
	/// Call after the body's velocity is set: the velocity is rotated from the owner's down to the
	/// new gravity direction and stored as the pre-contact value. With neither localGravity nor
	/// owner, gravityDir keeps its previous value.
	/// </summary>
	public void Launch(LocalGravity localGravity,float horizontalScale,Transform owner)
	{
		this.localGravity	= localGravity;
		this.horizontalScale = horizontalScale;

		if(localGravity)
		{
			if(localGravity.gravity == Vector3.zero)
			{
				// The ground collider is taken from the parent of the LocalGravity's object.
				groundCollider = localGravity.transform.parent.GetComponent<Collider2D>();
				Vector3	colliderPoint = transform.position;
				if(colliderPathId != -1 && colliderPointId != -1)
				{
					colliderPoint = PhysicsHelper.GetNearestColliderPointFromPath(groundCollider,transform.position,ref colliderPathId,ref colliderPointId);
				}
				else
				{
					colliderPoint = PhysicsHelper.GetNearestColliderPoint(groundCollider,transform.position,out colliderPathId,out colliderPointId);
				}
				
				gravityDir =	colliderPoint-transform.position;
				horizontalDir = horizontalScale*MathHelper.Vector2GetLeftPerp(gravityDir);
				if(owner)
				{
					//adjust the velocity
					Vector2	prevDir = -owner.up;
					float	dirAngle	=	MathHelper.Vector2GetAngle(prevDir,gravityDir)*Mathf.Deg2Rad;
					Vector2	velocity	=	MathHelper.Vector2Rotate(rigidBody2D.velocity,dirAngle);
					rigidBody2D.velocity = velocity;
				}
			}
			else
			{
				// Non-zero local gravity is given in the LocalGravity's local space and converted
				// to world space.
				gravityDir = localGravity.transform.TransformDirection(localGravity.gravity);
			} 
		}
		else if(owner)
		{
			gravityDir = -owner.up;
			horizontalDir = horizontalScale*MathHelper.Vector2GetLeftPerp(gravityDir);
		}
		
		postFixedUpdateVelocity = rigidBody2D.velocity;
	}
	
	/// <summary>
	/// Returns a pooled projectile to launch state; the collider ids and the ground are cleared so
	/// the next Launch runs a full search.
	/// </summary>
	public void	Reset()
	{
		reboundCount = reboundCountInit;
		projectileCollider.enabled = true;
		rigidBody2D.velocity = Vector2.zero;
		// drag goes back to the value read in Awake, and the scale returns to 1 after
		// CaptureCollider or WaitAndDestroy enlarged it.
		rigidBody2D.drag = linearDrag;
		explode	= false;
		transform.localScale = Vector3.one;
		externalControled = null;
		
		colliderPathId = -1;
		colliderPointId = -1;
		groundCollider = null;
		
		if(bubblePickup != null)
		{
			GetComponent<Renderer>().sortingLayerName = sortingLayerName;
			bubblePickup.Reset();
			bubblePickup.canMerge = false;
			if(projectileType == ProjectileType.Bubble)
				bubblePickup.pickupDelay = 0.3f;
		}
		

		
	}


}
