/*
 * Drives a 2D companion character that walks over terrain under per-area gravity and follows
 * either a path or the player. Awake caches components, filters renderers, picks a facing and
 * positions a path enumerator. Start then launches a state coroutine found by reflection, and each
 * state loop sets moveInput or changes state before chaining to the next. Update ticks those
 * coroutines, resolves gravity and ground, reparents to the ground and eases the animation flip.
 * FixedUpdate turns moveInput and gravity into Rigidbody2D forces. An "ExternalControl" message
 * freezes physics and movement updates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

public class BuddyControl : MonoBehaviour, ICharacterControl {
	public float moveForce = 365f;
	public float maxSpeed = 2f;
	public bool useAnimRootMotion = false;
	public float deathSpinMin = 100f;
	public float deathSpinMax = 200f;
	public PathDefinition path = null;
	public Material[] materials = null;
	public Facing facing = Facing.Undefined;
	/// <summary>
	/// Zero disables meowing. Otherwise this is the base interval in seconds, randomized to between
	/// 0.5x and 2x after each meow.
	/// </summary>
	public float meowFrequency = 0f;


	private Rigidbody2D rigidBody2D = null;
	private Animator anim = null;
	private Vector2 animMoveVelocity = Vector2.zero;
	private Vector3 animLocalEulerAngles = Vector3.zero;
	private Vector3 animLocalPosition = Vector3.zero;
	/// <summary>
	/// 0 is the facing-right pose and 1 the mirrored facing-left pose. Update eases between the
	/// two.
	/// </summary>
	private float animFlipTime = 0.0f;
	

	private bool canUpdate = true;
	private bool facingRight = true;
	private float moveSpeed = 0f;	
	private Vector2 gravity;
	private Vector2 gravityDir = -Vector2.up;
	private float gravityForce = 0f;	
	private Collider2D groundCollider = null;
	private Timer fallTimer = new Timer();
	private Timer waitTimer = new Timer();
	private float meowTime = 0;

	private int colliderPathId = -1;
	/// <summary>
	/// Cached path and point indices on the ground collider, allowing an incremental nearest-point
	/// lookup. A value of -1 forces a full search.
	/// </summary>
	private int colliderPointId = -1;

	/// <summary>
	/// Remembers the last overlapping zone whose gravity vector is zero. It is reused when no zone
	/// overlaps.
	/// </summary>
	private LocalGravity localGravityDefault;
	private LocalGravity localGravityCurrent;

	private int defaultTerrainLayerMask = 0;

	private Renderer[] renderers;

	private CoroutineScheduler coroutineScheduler = new CoroutineScheduler();

	private IEnumerator<Transform> currentNode;
	private float moveInput;

	public enum Facing {
		Undefined,
		Right,
		Left,
	}

	void Awake() {
		rigidBody2D = transform.GetComponent<Rigidbody2D>();
		anim = GetComponentInChildren<Animator>();
		if (anim != null) {
			AnimEventListener animEventListener = anim.GetComponent<AnimEventListener>();
			if (animEventListener != null) {
				animEventListener.animMoveMethod += OnAnimMove;
				animEventListener.animEventMethod += OnAnimEvent;
			}
			if (anim != null) {
				animLocalEulerAngles = anim.transform.localEulerAngles;
				animLocalPosition = anim.transform.localPosition;
			}

		}
		// Keeps only renderers whose shared material is materials[0], so Death swaps just those.
		// materials must have at least one element here.
		List<Renderer> list = new List<Renderer>(GetComponentsInChildren<Renderer>());
		for (int i = 0; i < list.Count; ) {
			if (list[i].sharedMaterial != materials[0]) {
				list.RemoveAt(i);
			} else {
				i++;
			}
		}
		renderers= list.ToArray();

		// Doubled engine gravity. gravityForce keeps its magnitude so that later direction changes
		// preserve the strength.
		gravity = Physics2D.gravity * 2;
		gravityForce = gravity.magnitude;

		// Ground raycasts use a mask of layers 12 and 14.
		defaultTerrainLayerMask = 1 << 12;
		defaultTerrainLayerMask += 1 << 14;

		// Random.Range(0, 2) returns 0 or 1, so an Undefined facing starts left half the time.
		if ((facing == Facing.Undefined && Random.Range(0, 2) != 0) || facing == Facing.Left) {
			Flip(true);
		}

		if (path != null) {
			// The enumerator is advanced twice, so Current starts at the second element it yields.
			currentNode = path.GetPathEnumerator(transform.position, true);
			currentNode.MoveNext();
			currentNode.MoveNext();
		}

		moveSpeed = maxSpeed;

		meowTime = meowFrequency;
	}

	// Use this for initialization
	void Start () {
		// Starts the coroutine for the initial state, which is Idle unless set otherwise.
		NextState();
	}

	void OnEnable() {
		Messenger.AddListener<GameObject, bool>(gameObject, "ExternalControl", OnExternalControl);
	}

	void OnDisable() {
		Messenger.RemoveListener<GameObject, bool>(gameObject, "ExternalControl", OnExternalControl);
	}

	// Update is called once per frame
	void Update () {
		// The scheduler runs even when canUpdate is false, so ExternalControlState keeps looping
		// under external control.
		coroutineScheduler.UpdateAllCoroutines(Time.frameCount, Time.time);

		if (canUpdate == false) {
			return;
		}

		// get the gravity
		bool slowUpdate = true;
		// Spreads the expensive scan across frames. An instance ID of 61 gives 61 % 30 = 1, so the
		// full scan runs on frames 1, 31, 61 and so on. Every other frame uses the cached result.
		if (((uint)transform.GetInstanceID() % 30) != ((uint)Time.frameCount % 30)) {
			slowUpdate = false;
		}

		Vector3 nearestPoint = Vector3.zero;

		if (slowUpdate == true){	
			int priority = -1;
			localGravityCurrent = null;
			// The highest priority wins. Because priority starts at -1, any zone with priority 0
			// or more qualifies, and ties keep the first zone found.
			Collider2D[] colliders = Physics2D.OverlapPointAll(transform.position, (1 << LayerMask.NameToLayer("LocalGravity")));
			foreach (Collider2D collider in colliders) {
				LocalGravity localGravity = collider.GetComponent<LocalGravity>();
				if (localGravity != null && localGravity.priority > priority) {
					localGravityCurrent = localGravity;
					priority = localGravity.priority;
				}
			}

			if (localGravityCurrent == null) {
				localGravityCurrent = localGravityDefault;
			} else if (localGravityCurrent.gravity == Vector3.zero) {
				localGravityDefault = localGravityCurrent;
			}

			if (localGravityCurrent != null) {
				RaycastHit2D closestRay, farRay;
				PhysicsHelper.DoubleRaycastDown(transform.position, -transform.up, 3f, .5f*Vector2.one, defaultTerrainLayerMask, out closestRay, out farRay);
				if (closestRay && farRay) {
					// do a farther raycast down the right or left side if we are going down a vertical slope
					float farRaycastRange = 2f;
					Vector2 downDir = gravity.normalized;
					if (facingRight) {
						// A sideways probe from just below the center, on the side chosen by
						// facing. A hit replaces farRay when facing right and closestRay when
						// facing left, so PositionOnTerrain sees a steep wall ahead as one of its
						// two contacts.
						Ray2D farRayRight = new Ray2D(transform.position - .3f * transform.up, MathHelper.Vector2GetLeftPerp(downDir));
						RaycastHit2D hit = PhysicsHelper.Raycast2D(farRayRight.origin, farRayRight.direction, farRaycastRange, defaultTerrainLayerMask);
						if (hit.collider != null) {
							farRay = hit;
						}
						Debug.DrawRay(farRayRight.origin, farRayRight.direction * farRaycastRange, Color.magenta);
					} else {
						Ray2D farRayLeft = new Ray2D(transform.position - .3f * transform.up, MathHelper.Vector2GetRightPerp(downDir));
						RaycastHit2D hit = PhysicsHelper.Raycast2D(farRayLeft.origin, farRayLeft.direction, farRaycastRange, defaultTerrainLayerMask);
						if (hit.collider != null) {
							closestRay = hit;
						}
						Debug.DrawRay(farRayLeft.origin, farRayLeft.direction * farRaycastRange, Color.green);
					}

					// adjust to stand on terrain
					Vector3 groundedPos;
					float groundedRotation;
					PhysicsHelper.PositionOnTerrain(transform, closestRay, farRay, 12f * Time.deltaTime, 1f, out groundedPos, out groundedRotation);

					rigidBody2D.rotation = groundedRotation;

					groundCollider = closestRay.collider;
				} else {
					// When no terrain is hit, the zone's parent collider serves as ground.
					groundCollider = localGravityCurrent.transform.parent.GetComponent<Collider2D>();
				}

				// A zero gravity vector makes gravity point at the nearest point of the ground
				// collider, letting the character walk around a shape. Otherwise the zone's local
				// vector is transformed into world space.
				if (localGravityCurrent.gravity == Vector3.zero) {
					nearestPoint = PhysicsHelper.GetNearestColliderPoint(groundCollider, transform.position, out colliderPathId, out colliderPointId);
					gravityDir = nearestPoint - transform.position;
					gravityDir.Normalize();
					gravity = gravityDir * gravityForce;
				} else {
					gravityDir = localGravityCurrent.transform.TransformVector(localGravityCurrent.gravity);
					gravity = gravityForce * gravityDir;
				}
			}
		}

		if (slowUpdate == false && localGravityCurrent != null) {
			if (localGravityCurrent.gravity == Vector3.zero) {
				if (groundCollider == null) {
					groundCollider = localGravityCurrent.transform.parent.GetComponent<Collider2D>();
				}
				// Between full scans, the cached ids allow a lookup that continues from the
				// previous point.
				if (colliderPathId != -1 && colliderPointId != -1) {
					nearestPoint = PhysicsHelper.GetNearestColliderPointFromPath(groundCollider, transform.position, ref colliderPathId, ref colliderPointId);
				} else {
					nearestPoint = PhysicsHelper.GetNearestColliderPoint(groundCollider, transform.position, out colliderPathId, out colliderPointId);
				}
				gravityDir = nearestPoint - transform.position;
				gravityDir.Normalize();
				gravity = gravityDir * gravityForce;

				// Turns up away from gravity at no more than 300 degrees per second. Fixed-gravity
				// zones instead turn toward upright at 200 degrees per second.
				Quaternion rotation = Quaternion.FromToRotation(Vector3.up, -gravityDir);
				Quaternion newRotation = Quaternion.RotateTowards(transform.rotation, rotation, 300f * Time.deltaTime);
				rigidBody2D.rotation = newRotation.eulerAngles.z;
			} else {
				gravityDir = localGravityCurrent.transform.TransformVector(localGravityCurrent.gravity);

				Quaternion newRotation = Quaternion.RotateTowards(transform.rotation, Quaternion.identity, 200f * Time.deltaTime);

				gravity = gravityDir * gravityForce;

				rigidBody2D.rotation = newRotation.eulerAngles.z;
			}
		}

		if (groundCollider != null) {
			// Parenting to the ground makes the character ride moving ground. The fall timer
			// starts on the first airborne frame and stops on landing, and more than 10 seconds
			// airborne destroys the object.
			transform.parent = groundCollider.transform;
			fallTimer.Stop();
		} else {
			transform.parent = null;

			if (fallTimer.running == false) {
				fallTimer.Reset();
			} else if (fallTimer.elapsed > 10f) {
				Object.Destroy(gameObject);
			}
		}

		// animate movement
		if (anim != null) {
			// Runs until animFlipTime reaches the end matching the current facing. A rate of 3 per
			// second (about a third of a second) applies while running, 2 otherwise. Zeroing
			// moveInput after the scheduler has already run this frame holds the character still
			// while it turns.
			if ((facingRight == true && animFlipTime > 0f) || (facingRight == false && animFlipTime < 1f)) {
				Vector3 newLocalEulerAngles = animLocalEulerAngles;
				Vector3 newLocalPosition = animLocalPosition;
				newLocalEulerAngles.y = newLocalEulerAngles.y * -1;
				newLocalPosition.x = newLocalPosition.x * -1;

				float flipTimeVelocity = (state == State.Run) ? 3f : 2f;

				if (facingRight == true) {
					animFlipTime = Mathf.Max(animFlipTime - flipTimeVelocity * Time.deltaTime, 0f);
				} else {
					animFlipTime = Mathf.Min(animFlipTime + flipTimeVelocity * Time.deltaTime, 1f);
				}
				Quaternion startRotation = Quaternion.Euler(animLocalEulerAngles);
				Quaternion endRotation = Quaternion.Euler(newLocalEulerAngles);
				float f = Interpolate.Ease(Interpolate.EaseType.InOutSine, animFlipTime);
				anim.transform.localRotation = Quaternion.Slerp(startRotation, endRotation, f);
				anim.transform.localPosition = Vector3.Lerp(animLocalPosition, newLocalPosition, f);

				moveInput = 0f;
			}
		}

		// play meows occasionally
		if (meowFrequency > 0) {
			if (meowTime <= 0) {
				// Meows only within a squared distance of 20 (about 4.5 units) of the player.
				// While farther away, meowTime stays at or below zero, so it meows as soon as the
				// player comes near.
				if ((GameManager.Instance.player.transform.position-transform.position).sqrMagnitude < 20) {
					AudioManager.Instance.Play("CAT", gameObject);
					meowTime = meowFrequency * Random.Range(.5f, 2f);
				}
			} else {
				meowTime -= Time.deltaTime;
			}
		}
	}

	void FixedUpdate () {
		if (canUpdate == false) {
			return;
		}

		Vector2 localVelocity = transform.InverseTransformDirection(rigidBody2D.velocity);
		// moveInput is relative to facing and is negated when facing left.
		float finalMoveInput = facingRight ? moveInput : -moveInput;

		// do a wait sequence before chasing player
		if (waitTimer.running == true) {
			if (waitTimer.elapsed < 1f) {
				finalMoveInput = 0;

				Vector2 newVelocity = localVelocity;
				newVelocity.x = newVelocity.x * .9f;
				newVelocity = transform.TransformDirection(newVelocity);
				
				rigidBody2D.velocity = newVelocity;
			} else {
				waitTimer.Stop();
			}
		}

        Vector2 moveForceVector = Vector2.zero;

		// ground movement
		Vector2 movementDir = transform.right;
		float walkSpeed = Mathf.Abs(localVelocity.x);

		// Worked example: at walkSpeed 0 the scaler is 1 - 0² = 1, giving 1. At walkSpeed equal to
		// moveSpeed it is 1 - 1 = 0, giving 0.5. Drive force therefore falls from full to half as
		// speed nears the cap.
		float scaler = 1f;
		scaler = Mathf.Min(walkSpeed / moveSpeed, 1f);
		scaler *= scaler;
		scaler = 1f - scaler;
		scaler = .5f + (.5f * scaler);

		if (useAnimRootMotion == true) {
			if (Time.deltaTime > 0f) {
				Vector2 leftPerp = MathHelper.Vector2GetLeftPerp(gravityDir);
				Vector2 projectedVel = Vector2.Dot(leftPerp, rigidBody2D.velocity) * leftPerp;
				// Computes the velocity change needed to turn the along-ground velocity into the
				// animation's root motion velocity within one frame. Its magnitude is capped at
				// moveForce.
				Vector2 runMoveVelocity = (animMoveVelocity - projectedVel) / Time.deltaTime;
				if (runMoveVelocity.sqrMagnitude > moveForce * moveForce) {
					runMoveVelocity = runMoveVelocity.normalized * moveForce;
				}
				moveForceVector += runMoveVelocity;
			}
		} else {
			moveForceVector += movementDir * finalMoveInput * moveForce * scaler;
			Debug.DrawRay(transform.position, movementDir * finalMoveInput * moveForce * scaler * .1f, Color.cyan);
		}
		// reduce velocity if over max speed
		if (walkSpeed > moveSpeed) {
			Vector2 additionalVelocity = (localVelocity.x > 0f) ? transform.right : -transform.right;
			// Removes the excess directly. With walkSpeed 3 and moveSpeed 2, 1 unit per second is
			// taken off along the direction of travel.
			additionalVelocity *= (moveSpeed-walkSpeed);
			rigidBody2D.velocity += additionalVelocity;
		}

		// add gravity
		moveForceVector += gravity;		

		// remove gravity and slow if on a slope
		Vector2 gravityPerp = new Vector2(gravityDir.y, -gravityDir.x);
		// walkVelocity is the negated component of velocity along the ground, so adding
		// walkVelocity * gravityPerp removes part of the sliding. Below 0.5 the fraction comes
		// from RatioToRange on the squared ratio. Above 0.5 the fraction is 0.2 with no input and
		// 0.1 with full input, so 2 units per second with no input loses 0.4 each fixed step.
		float walkVelocity = -Vector2.Dot(rigidBody2D.velocity, gravityPerp);

		if (groundCollider) {
			if (Mathf.Abs(walkVelocity) < .5f) {
				float f = walkVelocity / .5f;
				f = f * f;
				walkVelocity = MathHelper.RatioToRange(f, 1f, .2f) * walkVelocity;
			} else {
				walkVelocity = (.2f-(.1f*Mathf.Abs(finalMoveInput))) * walkVelocity;
			}
			rigidBody2D.velocity += (walkVelocity*gravityPerp);
		}

        // move the player
        rigidBody2D.AddForce(moveForceVector);
        Debug.DrawLine(transform.position, transform.position+new Vector3(moveForceVector.x, moveForceVector.y), Color.yellow);
	}

	private void OnAnimMove(Vector3 deltaPosition, Quaternion deltaRotation) {
		if (Time.deltaTime > 0f) {
			// Converts the animator's root motion delta into a velocity that FixedUpdate uses.
			animMoveVelocity = deltaPosition / Time.deltaTime;
		}
	}

	private void OnAnimEvent(int stateHash, string val) {
		
	}

	public float GetHealth() {
		return 1f;
	}

	public bool IsFacingRight() {
		return facingRight;
	}

	public LocalGravity GetLocalGravity() {
		return localGravityDefault;
	}

	public MonoBehaviour GetMonoBehaviour() {
		return this;
	}

	private void OnExternalControl(GameObject controler, bool control) {
		// Only a true value is handled. Update and FixedUpdate then return early, but the
		// scheduler keeps running. Setting state makes the current state loop exit, and NextState
		// then starts ExternalControlState.
		if (control == true) {
			// disable move control and anim update
			rigidBody2D.velocity = Vector2.zero;
			rigidBody2D.isKinematic = true;
			Collider2D[] colliders = GetComponents<Collider2D>();
			foreach (Collider2D collider in colliders) {
				 collider.enabled = false;
			}

			canUpdate = false;
			anim.updateMode = AnimatorUpdateMode.UnscaledTime;
			state = State.ExternalControl;
		}
	}

	/// <summary>
	/// Swaps the filtered renderers to materials[1] when it exists, then adds a random spin in
	/// either direction. It unparents, pushes against current gravity and switches the body back to
	/// engine gravity. It disables all colliders and destroys the object after 2 seconds.
	/// </summary>
	void Death() {
		if (materials.Length > 1) {
			for (int i = 0; i < renderers.Length; ++i) {
				renderers[i].material = materials[1];
			}
		}

		rigidBody2D.freezeRotation = false;
		float amount = Random.Range(deathSpinMin, deathSpinMax);
		if (Random.Range(0, 2) == 0) {
			amount *= -1;
		}
		rigidBody2D.AddTorque(amount);

		transform.parent = null;
		rigidBody2D.AddForce(-10 * gravity);
		rigidBody2D.gravityScale = 1;
		Destroy(gameObject, 2);

		Collider2D[] colliders = GetComponents<Collider2D>();
		foreach (Collider2D collider in colliders) {
			collider.enabled = false;
		}
	}

	/// <summary>
	/// Toggles facing. Immediate snaps the animation pose; otherwise Update eases animFlipTime
	/// toward the new side.
	/// </summary>
	public void Flip(bool immediate) {
		facingRight = !facingRight;
		// flip the animation
		if (anim != null && immediate == true) {
			Vector3 newLocalEulerAngles = animLocalEulerAngles;
			Vector3 newLocalPosition = animLocalPosition;

			if (facingRight == true) {
				animFlipTime = 0f;
			} else { 
				animFlipTime = 1f;
				newLocalEulerAngles.y = newLocalEulerAngles.y * -1;
				newLocalPosition.x = newLocalPosition.x * -1;
			}

			anim.transform.localEulerAngles = newLocalEulerAngles;
			anim.transform.localPosition = newLocalPosition;
		}
	}

	// State-------------------------------------------------------------------------------
	public enum State {
		Idle,
		Walk,
		Run,
		ExternalControl,
	}

	public State state;
	public float idleTime = 2f;
	public float runSpeed = 2f;

	private Timer stateTimer = new Timer();	

	private void NextState() {
		// The enum name plus "State" must match a non-public instance method returning
		// IEnumerator, so each new State value needs such a method.
		string methodName = state.ToString() + "State";
		System.Reflection.MethodInfo info =	GetType().GetMethod(methodName,	System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
		coroutineScheduler.StartCoroutine((IEnumerator) info.Invoke(this, null));
	}

	IEnumerator IdleState() {
		stateTimer.Reset();
		if (anim != null) {
			anim.SetInteger("state", (int)State.Idle);
		}
		while (state == State.Idle) {
			moveInput = 0f;

			if (groundCollider != null) {
				PlayerControl player = GameManager.Instance.player;
				// Leaves Idle only when grounded and more than sqrt(20), about 4.5 units, from the
				// player.
				if ((player.transform.position - transform.position).sqrMagnitude > 20f) {
					state = State.Walk;
				}
			}

			yield return 0;
		}
		NextState();
	}

	IEnumerator WalkState() {
		stateTimer.Reset();

		if (anim != null) {
			anim.SetInteger("state", (int)State.Walk);
		}

		while (state == State.Walk) {
			moveInput = 1f;

			if (currentNode != null && currentNode.Current != null) {
				// A node counts as reached within sqrt(0.5), about 0.71 units, measured across
				// gravity. While short of it, the character flips if the node lies behind.
				Vector3 posToNode = Vector3.ProjectOnPlane(currentNode.Current.position - transform.position, gravityDir);
				posToNode.z = 0f; 
				if (posToNode.sqrMagnitude < .5f) {
					currentNode.MoveNext();
				} else {
					float dir = facingRight ? 1 : -1;
					if (Vector3.Dot(dir * transform.right, currentNode.Current.position - transform.position) < 0) {
						Flip(false);
					}
				}
			} else {

				// fact that we are walking after the player, turn around if we are going the wrong way
				PlayerControl player = GameManager.Instance.player;
				float dir = facingRight ? 1 : -1;
				// Flips only when the player is more than 1 unit behind and both up vectors point
				// roughly the same way.
				if (Vector3.Dot(dir * transform.right, player.transform.position - transform.position) < -1 && Vector3.Dot(transform.up, player.transform.up) > 0) {
					Flip(false); 
				}

				// Squared thresholds give hysteresis: Idle under about 3.2 units, Run beyond about
				// 7.1, and Idle resumes Walk beyond about 4.5.
				if ((player.transform.position - transform.position).sqrMagnitude < 10f) {
					state = State.Idle;
				} else if ((player.transform.position - transform.position).sqrMagnitude > 50f) {
					state = State.Run;
				}
			}
			yield return 0;
		}

		NextState();
	}

	IEnumerator RunState() {
		stateTimer.Reset();

		// Running raises the speed cap used by FixedUpdate, and the cap is restored when the loop
		// exits.
		moveSpeed = runSpeed;

		if (anim != null) {
			anim.SetInteger("state", (int)State.Run);
		}

		while (state == State.Run) {
			moveInput = 1f;

			if (currentNode != null && currentNode.Current != null) {
				Vector3 posToNode = Vector3.ProjectOnPlane(currentNode.Current.position - transform.position, gravityDir);
				posToNode.z = 0f; 
				if (posToNode.sqrMagnitude < .5f) {
					currentNode.MoveNext();
				} else {
					float dir = facingRight ? 1 : -1;
					if (Vector3.Dot(dir * transform.right, currentNode.Current.position - transform.position) < 0) {
						Flip(false);
					}
				}
			} else {
				PlayerControl player = GameManager.Instance.player;
				float dir = facingRight ? 1 : -1;
				if (Vector3.Dot(dir * transform.right, player.transform.position - transform.position) < -1 && Vector3.Dot(transform.up, player.transform.up) > 0) {
					Flip(false); 
				}

				if ((player.transform.position - transform.position).sqrMagnitude < 10f) {
					state = State.Idle;
				}
			}
			yield return 0;
		}

		moveSpeed = maxSpeed;

		NextState();
	}

	private IEnumerator ExternalControlState() {
		stateTimer.Reset();

		if (anim != null) {
			anim.SetInteger("state", (int)State.Idle);
		}

		// Snaps to face right while externally controlled.
		if (facingRight == false) {
			Flip(true);
		}

		while (state == State.ExternalControl) {
			moveInput = 0f;
			yield return 0;
		}

		NextState();
	}
}
