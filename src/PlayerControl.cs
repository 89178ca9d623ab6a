/*
 * Drives a 2D player character on a Rigidbody2D whose gravity comes either from a global downward
 * setting or from overlapping LocalGravity volumes, which can be point-like pulls or fixed
 * directions. Update reads touch input, recomputes gravity with UpdateGravity, and decides the
 * movement state, jumps and jetpack use; FixedUpdate finds the ground with a line cast and a
 * double raycast, turns the body toward the ground or gravity, builds one force from movement,
 * jump, jetpack, gravity and bumps, and applies it. The two loops share fields such as
 * groundCollider, jumpTimer, jetPackTime, stickToGround and inWater, so each loop acts on what the
 * other set last. Animation states run as coroutines on a private scheduler that Update ticks, and
 * each state is looked up by reflection from its enum name. Messenger events handle level loads,
 * control by another object, death, resurrection, world offsets and bumps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Implements ICharacterControl so other code, such as the enemy-stomp check below, can ask any
/// character for its health, facing, adopted gravity volume and MonoBehaviour.
/// </summary>
public class PlayerControl : MonoBehaviour, ICharacterControl
{
    /// <summary>
    /// Each value must have a private instance coroutine named after it plus "State", because
    /// NextState finds the method by that name through reflection. A value with no matching method
    /// makes GetMethod return null, and the Invoke call then throws.
    /// </summary>
    public enum State
    {
        Idle,
        Run,
        Jump,
        ExternalControl,
        Swim,
    }

    /// <summary>
    /// Set by Update when a jump starts. FixedUpdate applies jumpForce while it is true and clears
    /// it at the end of the step, so one press adds jump force in exactly one physics step.
    /// </summary>
    [HideInInspector]
    public bool jump;
    /// <summary>
    /// Cleared at the start of every UpdateInput and set again by Update only while the jetpack
    /// rules hold, so it describes the current frame only.
    /// </summary>
    [HideInInspector]
    public bool jetPack;

    /// <summary>
    /// Sideways force per physics step before moveForceFactor scales it down for speed, air control
    /// and water.
    /// </summary>
    public float moveForce = 365f;
    /// <summary>
    /// Sideways speed at which input assist in the direction of motion falls to its 30% floor.
    /// </summary>
    public float maxHorizontalSpeed = 8f;
    /// <summary>
    /// Hard cap on total speed. FixedUpdate rescales the velocity to this length whenever it is
    /// exceeded.
    /// </summary>
    public float maxSpeedLimit = 10f;
    public float jumpForce = 1000f;
    public float jetPackForce = 100f;

    /// <summary>
    /// Sampled with the velocity component that points away from gravity. When set, it replaces
    /// jetPackForce for that step.
    /// </summary>
    public AnimationCurve jetPackForceBySpeed;

    /// <summary>
    /// Runs from the start of a jump until FixedUpdate stops it on a grounded step without forced
    /// jump. Its elapsed time gates jetpack takeover (0.16 s), jetpack arming (0.1 s), unsticking
    /// (0.2 s), forced upward force (0.3 s) and jetpack damping (0.3 to 0.7 s).
    /// </summary>
    public Timer jumpTimer = new Timer();
    /// <summary>
    /// Seconds of jetpack thrust used so far, compared with GameplaySettings.Instance.jetpackkTime.
    /// It is reset to zero on the ground without jump input, in water and by ExternalJump.
    /// UpdateGravity sets it to the limit to cut thrust.
    /// </summary>
    public float jetPackTime = 1f;

    public float tauntProbability = 50f;
    public float tauntDelay = 1f;

    /// <summary>
    /// Every collider here is told to ignore a platform passed from below. Element 0 is handed to
    /// DamageZone and, in the ground-snap code, must be a CircleCollider2D.
    /// </summary>
    public Collider2D[] bodyColliders;

    /// <summary>
    /// materials[0] is the normal look and picks which renderers Awake keeps. materials[1] is
    /// swapped in while dead or while passing through ignored colliders.
    /// </summary>
    public Material[] materials;

    public UnityEngine.UI.Image flowerGauge;
    public UnityEngine.UI.Image flyGauge;

    public ParticleSystem jetpackTrail;


    /// <summary>
    /// Only x is used: -1, 0 or +1 from the touch areas, mirrored when a volume has flipInput set.
    /// </summary>
    Vector2 inputDirection = Vector2.zero;
    private Rigidbody2D rigidBody2D;
    /// <summary>
    /// Indexed by role: 0 moves left, 1 moves right, 2 jumps and 3 fires.
    /// </summary>
    private UITouchArea[] touchArea;
    /// <summary>
    /// inputJump is true while the jump area is held. inputJumpDown is true only in the frame it
    /// was first pressed.
    /// </summary>
    bool inputJump;
    bool inputJumpDown;
    /// <summary>
    /// Buffers a jump press made while still moving up in a jump. UpdateInput drops the buffer
    /// after 0.1 s or when the button is released, and Update consumes it as a jump once the ground
    /// allows one.
    /// </summary>
    private Timer inputJumpPendingTimer = new Timer();

    private bool facingRight = true;

    private PlayerHealth playerHealth;

    private int tauntIndex;

    private Transform groundCheck;

    /// <summary>
    /// Arms the jetpack: once true, holding jump gives thrust even without a fresh press. It is set
    /// by a press during a jump or in the air, and by a buffered jump.
    /// </summary>
    private bool canJetPack;

    /// <summary>
    /// Handle from AudioManager.Play so the looping jetpack sound can be stopped later.
    /// </summary>
    private AudioEmitter jetPackAudio;

    Animator anim;

    /// <summary>
    /// Only the renderers whose shared material was materials[0] at Awake; these are the ones
    /// recoloured.
    /// </summary>
    private Renderer[] renderers;	

    private Gun gun;

    /// <summary>
    /// Unit direction of gravity, or zero when global gravity is off and no volume applies.
    /// UpdateGravity rewrites it every frame, and other objects can read it through the
    /// GetLocalGravity message.
    /// </summary>
    [HideInInspector]
    public Vector2 gravityDir;
    /// <summary>
    /// Bumps collected from OnBump. FixedUpdate adds them once, clears them and restarts
    /// externalForceTimer.
    /// </summary>
    [HideInInspector]
    public Vector2 externalForce;
    [HideInInspector]
    public World world;

    /// <summary>
    /// One reused event for stomping enemies. Awake fills in the sender and damage, and Reset is
    /// called before each send.
    /// </summary>
    private DamageEvent damageEvent = new DamageEvent();

    private ParticlesController trail;

    /// <summary>
    /// Force vector added each physics step; UpdateGravity sets its direction and strength.
    /// </summary>
    Vector2 gravity;
    /// <summary>
    /// Strength of the doubled default gravity. It is fixed after Awake and caps every gravity
    /// strength UpdateGravity computes.
    /// </summary>
    float gravityForce;

    /// <summary>
    /// Caches components and builds the terrain layer mask. It needs a child named "groundCheck", a
    /// child named "trail" with a ParticlesController, a non-empty materials array and an existing
    /// UIManager.
    /// </summary>
    void Awake()
    {
        playerHealth = GetComponent<PlayerHealth>();
        rigidBody2D = GetComponent<Rigidbody2D>();
        groundCheck = transform.FindChild("groundCheck");
        gun = GetComponentInChildren<Gun>();
        anim = GetComponentInChildren<Animator>();
        if(anim != null)
        {
            AnimEventListener animEventListener = anim.GetComponent<AnimEventListener>();
            if(animEventListener != null)
            {
                animEventListener.animEventMethod += OnAnimEvent;
            }
        }
        // Throws if no child is named "trail", because GetComponent is called on the result
        // directly.
        trail = transform.Find("trail").GetComponent<ParticlesController>();

        // Filters in place: after a removal the index is not advanced, because the next renderer
        // has moved into that slot. Example: [A(m0), B(m1), C(m0)] loses B at index 1, C moves to
        // index 1 and is kept, leaving [A, C].
        List<Renderer> tmpRenderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
        for(int i = 0; i < tmpRenderers.Count; )
        {
            if(tmpRenderers[i].sharedMaterial != materials[0])
            {
                tmpRenderers.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        renderers = tmpRenderers.ToArray();

        // The touch areas come from the UI singleton, so UIManager must be initialised before this
        // Awake runs.
        touchArea = UIManager.Instance.touchArea;


        // With Unity's default Physics2D.gravity of (0, -9.81) this gives (0, -19.62) and
        // gravityForce 19.62.
        gravity = Physics2D.gravity * 2f;
        gravityForce = gravity.magnitude;

        // Bits for layers 12, 14, 24, 28 and 29. The bits are all different, so adding them gives
        // the same mask as OR-ing them. Every ground ray, line cast and overlap test in this class
        // uses this mask.
        defaultTerrainLayerMask = (1 << 12);
        defaultTerrainLayerMask += (1 << 14);
        defaultTerrainLayerMask += (1 << 24);
        defaultTerrainLayerMask += (1 << 29);
        defaultTerrainLayerMask += (1 << 28);

        // Damage dealt when the player lands on an enemy from above.
        damageEvent.damageSender = gameObject;
        damageEvent.damageAmount = 10;
    }

    void Start()
    {
        // Starts the coroutine for the current value of state, which is Idle unless set in the
        // Inspector. Each state coroutine starts the next one when it ends, so this is the only
        // call needed.
        NextState();
    }

    void OnEnable()
    {
        // Each listener is registered on this object's own channel. OnDisable removes every one
        // with the same name and type arguments, so a disabled player receives none of these
        // messages.
        Messenger.AddListener<Vector2>(gameObject, "GetLocalGravity", OnGetLocalGravity);
        Messenger.AddListener(gameObject, "LoadLevel", OnLoadLevel);
        Messenger.AddListener(gameObject, "AdditiveLevelWasLoaded", OnAdditiveLevelWasLoaded);
        Messenger.AddListener(gameObject, "EditLevel", OnEditLevel);
        Messenger.AddListener(gameObject, "PlayTestLevel", OnPlayTestLevel);
        Messenger.AddListener<GameObject, bool>(gameObject, "ExternalControl", OnExternalControl);
        Messenger.AddListener(gameObject, "Death", OnDeath);
        Messenger.AddListener(gameObject, "Resurect", OnResurect);
        Messenger.AddListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
        Messenger.AddListener<Vector2>(gameObject, "Bump", OnBump);
    }

    void OnDisable()
    {
        Messenger.RemoveListener<Vector2>(gameObject, "GetLocalGravity", OnGetLocalGravity);
        Messenger.RemoveListener(gameObject, "LoadLevel", OnLoadLevel);
        Messenger.RemoveListener(gameObject, "AdditiveLevelWasLoaded", OnAdditiveLevelWasLoaded);
        Messenger.RemoveListener(gameObject, "EditLevel", OnEditLevel);
        Messenger.RemoveListener(gameObject, "PlayTestLevel", OnPlayTestLevel);
        Messenger.RemoveListener<GameObject, bool>(gameObject, "ExternalControl", OnExternalControl);
        Messenger.RemoveListener(gameObject, "Death", OnDeath);
        Messenger.RemoveListener(gameObject, "Resurect", OnResurect);
        Messenger.RemoveListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
        Messenger.RemoveListener<Vector2>(gameObject, "Bump", OnBump);
    }

    /// <summary>
    /// Detaches from any parent before a non-additive load, and blocks re-parenting until
    /// OnLevelWasLoaded, OnAdditiveLevelWasLoaded or OnPlayTestLevel sets canParent again. A dead
    /// player also triggers a "Resurect" broadcast.
    /// </summary>
    void OnLoadLevel()
    {
        if(transform.parent != null)
        {
            if(GameManager.Instance == null || !GameManager.Instance.isLoadedLevelAdditive)
            {
                transform.parent = null;
            }
        }
        canParent = false;

        if(playerHealth.health <= 0)
        {
            Messenger.Broadcast("Resurect");
        }
    }

    /// <summary>
    /// Unity's level-loaded callback. Clearing both particle systems removes trail particles left
    /// at the old positions.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        canParent = true;
        jetpackTrail.Clear();
        trail.GetComponent<ParticleSystem>().Clear();
    }

    void OnAdditiveLevelWasLoaded()
    {
        canParent = true;
    }

    /// <summary>
    /// Editing a level forces the player off any parent and keeps them unparented until play
    /// testing starts.
    /// </summary>
    void OnEditLevel()
    {
        transform.parent = null;
        canParent = false;
    }

    void OnPlayTestLevel()
    {
        canParent = true;
    }

    /// <summary>
    /// Per-frame logic: input, gravity, state choice, jetpack effects and the fly gauge. The
    /// physics itself happens in FixedUpdate.
    /// </summary>
    void Update()
    {
        // Ticks the state coroutines before the early return, so they keep running while dead or
        // under external control.
        coroutineScheduler.UpdateAllCoroutines(Time.frameCount, Time.time);

        if(!canUpdate || playerHealth.health <= 0)
        {
            return;
        }

        // UpdateInput must run before UpdateGravity, because UpdateGravity can mirror
        // inputDirection.x for flipInput volumes.
        UpdateInput();
        UpdateGravity();

        // True while a jump is running and velocity points against gravity, meaning the jump is
        // still rising. During this phase jump presses arm the jetpack or are buffered instead of
        // starting a new jump.
        bool jumpPhase = false;

        if(jumpTimer.running && Vector2.Dot(gravityDir, rigidBody2D.velocity) < 0f)
        {
            jumpPhase = true;
        }

        // Water disables the jetpack. At depth below 2 a fresh press jumps out. Between 1 and 2
        // the player swims unless a jump younger than 2 s is running. At depth 2 or more the
        // player always swims. Example: depth 1.5, no press and no jump running gives Swim; depth
        // 0.5 leaves the state to the ground check further down.
        if(inWater)
        {
            canJetPack = false;
            jetPackTime = 0f;

            if(waterDepth < 2)
            {
                if(inputJumpDown && !jumpTimer.running)
                {
                    state = State.Jump;
                    jump = true;
                    jumpTimer.Reset();
                    groundCollider = null;
                }
                else if(waterDepth > 1)
                {
                    if(!jumpTimer.running || jumpTimer.elapsed > 2)
                    {
                        state = State.Swim;
                    }
                }
            }
            else
            {
                state = State.Swim;
            }
        }
        else
        {
            // groundCollider comes from the last FixedUpdate. Full jump logic needs the line cast
            // to have hit (groundCheckCollider) or the player to be stuck to the ground. Ground
            // found only by the side rays falls to the airborne-like branches below.
            if(groundCollider)
            {
                if(groundCheckCollider || stickToGround)
                {
                    if(!jumpPhase)
                    {
                        // A buffered press becomes a jump as soon as grounding allows it. It also
                        // arms the jetpack, so holding the button carries on into thrust.
                        if(inputJumpPendingTimer.running && !jumpTimer.running)
                        {
                            state = State.Jump;
                            jump = true;
                            jumpTimer.Reset();
                            canJetPack = true;
                            groundCollider = null;
                            inputJumpPendingTimer.Stop();
                        }
                        else if(inputJumpDown && !jumpTimer.running)
                        {
                            state = State.Jump;
                            jump = true;
                            jumpTimer.Reset();
                            groundCollider = null;
                        }
                        else if(inputJump && jumpTimer.running)
                        {
                            if(jumpTimer.elapsed > 0.16f)
                            {
                                jetPack = true;
                                groundCollider = null;
                                jetPackTime += Time.deltaTime;
                            }
                        }
                        else
                        {
                            canJetPack = false;
                            jetPackTime = 0f;
                        }
                    }
                    else if(canJetPack)
                    {
                        if(inputJump)
                        {
					        if (!jumpTimer.running || jumpTimer.elapsed > 0.16f)
					        {
                                jetPack = true;
                                groundCollider = null;
                                jetPackTime += Time.deltaTime;
                            }
                        }
                    }
					else if(inputJumpDown)
					{
						if((!jumpTimer.running && groundCollider == null) || (jumpTimer.running && jumpTimer.elapsed > 0.1f))
						{
							canJetPack = true;
							groundCollider = null;
						}
						else if(groundCollider != null && !jumpPhase)
						{
							inputJumpPendingTimer.Reset();
						}
					}
                }
                else if(canJetPack)
				{
                    if(inputJump)
                    {
				        if (!jumpTimer.running || jumpTimer.elapsed > 0.16f)
				        {
                            jetPack = true;
                            groundCollider = null;
                            jetPackTime += Time.deltaTime;
                        }
                    }
				}
				else if(inputJumpDown)
				{
					if((!jumpTimer.running && groundCollider == null) || (jumpTimer.running && jumpTimer.elapsed > 0.1f))
					{
						canJetPack = true;
						groundCollider = null;
					}
					else if(groundCollider != null && !jumpPhase)
					{
						inputJumpPendingTimer.Reset();
					}
				}
            }
            else if(canJetPack)
            {
                if(inputJump)
                {
				    if (!jumpTimer.running || jumpTimer.elapsed > 0.16f)
				    {
                        jetPack = true;
                        groundCollider = null;
                        jetPackTime += Time.deltaTime;
                    }
                }
            }
            else if(inputJumpDown)
            {
                if((!jumpTimer.running && groundCollider == null) || (jumpTimer.running && jumpTimer.elapsed > 0.1f))
                {
                    canJetPack = true;
                    groundCollider = null;
                }
                else if(groundCollider != null && !jumpPhase)
                {
                    inputJumpPendingTimer.Reset();
                }
            }
        }

        // Both trails stop in water, or when standing still on ground (no input and speed below
        // about 3.16, since the squared speed is compared with 10). The jetpack sound is stopped
        // only if jetpack emission was on, so Stop is not called every frame.
        if(inWater || (inputDirection == Vector2.zero && rigidBody2D.velocity.sqrMagnitude < 10f && groundCollider)) 
        {
            trail.GetComponent<ParticleSystem>().enableEmission = false;
            if(jetpackTrail.enableEmission == true)
            {
                AudioManager.Instance.Stop(jetPackAudio);
                jetpackTrail.enableEmission = false;
            }
        }
        else if(jetPack && (jetPackTime < GameplaySettings.Instance.jetpackkTime || GameplaySettings.Instance.jetpackkTime < 0f))
        {
			if(jetpackTrail.enableEmission == false)
			{
				AudioManager.Instance.Stop(jetPackAudio);
				jetPackAudio = AudioManager.Instance.Play("JETPACK", gameObject);
                jetpackTrail.enableEmission = true;
            }
			trail.GetComponent<ParticleSystem>().enableEmission = false;
        }
        else
        {
            if(jetpackTrail.enableEmission == true)
            {
				AudioManager.Instance.Stop(jetPackAudio);
                jetpackTrail.enableEmission = false;
            }
            if(groundCollider != null)
            {
                ParticleSystem trailParticleSystem = trail.GetComponent<ParticleSystem>();
                if(trailParticleSystem.isStopped)
                {
                    trailParticleSystem.Play();
                }
                trailParticleSystem.enableEmission = true;
            }
        }

        // Ground-based state choice and flower planting are skipped when submerged to depth 1 or
        // more. A groundPosition of zero means no contact point was found.
        if(!inWater || waterDepth < 1)
        {
            if(groundCollider)
            {
                world = groundCollider.GetComponent<World>();

                if(world != null && groundPosition != (Vector2)Vector3.zero)
                {
                    world.AddFlowers(groundPosition, Quaternion.FromToRotation(Vector3.up, -gravityDir));
                }
                // Run or Idle is chosen only when no jump is running, so the Jump state lasts
                // until FixedUpdate stops jumpTimer on landing.
                if(!jumpTimer.running)
                {
                    if(Mathf.Abs(inputDirection.x) > 0f)
                    {
                        state = State.Run;
                    }
                    else
                    {
                        state = State.Idle;
                    }
                }
            }
        }

        // Fill is the fraction of jetpack fuel left. Example with a limit of 2 s: 0.5 s used gives
        // 0.75 (green), 1.2 s gives 0.4 (orange) and 1.6 s gives 0.2 (red). Green is above 0.6 and
        // orange above 0.3.
        if(flyGauge != null)
        {
            flyGauge.fillAmount = 1f - jetPackTime/GameplaySettings.Instance.jetpackkTime;
            if(flyGauge.fillAmount > 0.6f)
            {
                flyGauge.color = Color.green;
            }
            else if(flyGauge.fillAmount > 0.3f)
            {
                flyGauge.color = new Color(1f, 0.5f,0f);
            }
            else
            {
                flyGauge.color = Color.red;
            }
        }
    }

    /// <summary>
    /// Physics step: ground detection, body rotation, grounding and stomping, then movement, jump,
    /// jetpack, gravity, water and friction forces, summed into one AddForce call.
    /// </summary>
    void FixedUpdate()
    {
        // The counter and UpdateIgnoreCollisions run before the early return, so ignored colliders
        // still age and get restored, and materials still switch, while dead or under external
        // control.
        fixedFrameCount++;

        UpdateIgnoreCollisions();

        if(!canUpdate || playerHealth.health <= 0)
        {
            return;
        }

        // Ground is found again from scratch every step. oldGroundCollider lets changeWorld detect
        // a switch to another object.
        groundPosition = Vector2.zero;
        Collider2D oldGroundCollider = groundCollider;
        groundCollider = null;
        // Line cast from the centre to the groundCheck child, skipping colliders ignored for
        // platform pass-through. The first hit counts unless it is tagged Wall with a normal more
        // than about 49 degrees from up (dot with up at or below 0.65).
        List<RaycastHit2D> rayCasts = PhysicsHelper.Linecast2DAll(transform.position, groundCheck.position, defaultTerrainLayerMask, false, excludeColliders.ToArray());
        foreach (RaycastHit2D rayCast in rayCasts)
        {
			if (!rayCast.collider.gameObject.CompareTag("Wall") ||
			    
			    Vector2.Dot(rayCast.normal, -gravityDir) > 0.65f)
            {
                groundCollider = rayCast.collider;
                groundPosition = rayCast.point;
                break;
            }
        }

        RaycastHit2D hit0;
        RaycastHit2D hit1;
        int hit01Side = 0;
        Vector2 hit01Normal = Vector2.zero;
        Vector2 hit01Point = Vector2.zero;
        // Probes along the body's down axis, but use exact gravity when that axis is within about
        // 45 degrees of it (dot above 0.7), so small tilts do not skew the probe.
        Vector3 direction = -transform.up;
        if(Vector3.Dot(direction, gravityDir) > 0.7f)
        {
            direction = gravityDir;
        }
        Vector2 size = new Vector2(0.5f, 0.5f);
        // Two parallel rays up to 3 units long, spaced by size; hit0 and hit1 are the two sides.
        PhysicsHelper.DoubleRaycastDown(transform.position, direction, 3f, size, defaultTerrainLayerMask, out hit0, out hit1, excludeColliders.ToArray());
        // hit01Side becomes nonzero only when both rays hit objects with different tags, and its
        // sign says which ray is nearer. Any nonzero value blocks terrain alignment below.
        if(hit1 && hit0 && hit1.collider.tag != hit0.collider.tag)
        {
            if(hit0.distance < hit1.distance)
            {
                hit01Side = -1;
            }
            else if(hit1.distance < hit0.distance)
            {
                hit01Side = 1;
            }
        }

		// Fallback when the line cast found nothing: take the nearer acceptable ray hit within 2
		// units, with the same Wall-slope rule. hit1 must be strictly nearer than hit0's accepted
		// distance. Example: hit0 at 1.2 and hit1 at 0.8 picks hit1; hit0 at 2.5 is rejected, so
		// hit1 at 1.9 is picked.
		if (!groundCollider)
		{
			float hit01Distance = 2f;
			if (hit0 && hit0.distance < 2f)
			{
				if (!hit0.collider.gameObject.CompareTag("Wall") ||

				    Vector2.Dot(hit0.normal, -gravityDir) > 0.65f)
				{
					groundCollider = hit0.collider;
					hit01Distance = hit0.distance;
					hit01Normal = hit0.normal;
					hit01Point = hit0.point;
				}
			}
			if (hit1 && hit1.distance < hit01Distance)
			{
				if (!hit1.collider.gameObject.CompareTag("Wall") ||

				    Vector2.Dot(hit1.normal, -gravityDir) > 0.65f)
				{
					groundCollider = hit1.collider;
					hit01Distance = hit1.distance;
					hit01Normal = hit1.normal;
					hit01Point = hit1.point;
				}
			}
			if (groundCollider != null)
			{
				// groundPosition is where the surface tangent at the hit point crosses the probe
				// line through the centre. When the helper reports no intersection, the centre is
				// moved along the probe by the hit distance minus the 0.5 ray offset.
				if (!MathHelper.Vector2GetLineIntersectionPoint(hit01Point, hit01Point + MathHelper.Vector2GetLeftPerp(hit01Normal), transform.position, transform.position + direction, out groundPosition))
				{
					groundPosition = transform.position + direction * (hit01Distance - size.y);
				}
			}
			// False means ground came only from the side rays. This weakens the jump rules in
			// Update and selects the ground-snap path later in this method.
			groundCheckCollider = false;
		}
		else
		{
			groundCheckCollider = true;
		}

        bool changeWorld = groundCollider != oldGroundCollider;

        // With both rays hitting, the body lines up with the terrain when grounded, allowed by the
        // active volume and on same-tag surfaces. Otherwise, inside a volume, it turns toward that
        // volume's pull.
        if(hit0 && hit1)
        {
            Vector3 nPosition = transform.position;
            if(groundCollider && groundOrient && hit01Side == 0)
            {
                // While moving, a ray 2 units sideways from 0.3 below the centre replaces the ray
                // on that side when it hits, so running into a slope or wall tilts the body up
                // onto it.
                if(Mathf.Abs(inputDirection.x) > 0)
                {
                    float rDistance = 2f;
                    if(facingRight)
                    {
                        RaycastHit2D rHit;
                        Ray2D r = new Ray2D(transform.position - 0.3f * transform.up, MathHelper.Vector2GetLeftPerp(gravityDir));
                        rHit = PhysicsHelper.Raycast2D(r.origin, r.direction, rDistance, defaultTerrainLayerMask, false);
                        if(rHit.collider != null)
                        {
                            hit1 = rHit;
                        }
                        Debug.DrawRay(r.origin, r.direction * rDistance, Color.magenta);
                    }
                    else
                    {
                        RaycastHit2D lHit;
                        Ray2D l = new Ray2D(transform.position - 0.3f * transform.up, MathHelper.Vector2GetRightPerp(gravityDir));
                        lHit = PhysicsHelper.Raycast2D(l.origin, l.direction, rDistance, defaultTerrainLayerMask, false);
                        if(lHit.collider != null)
                        {
                            hit0 = lHit;
                        }
                        Debug.DrawRay(l.origin, l.direction * rDistance, Color.green);
                    }
                }
                float currentZRotation = 0f;
                // Rotation is eased at 12 times deltaTime per step and written to the rigidbody.
                PhysicsHelper.PositionOnTerrain(transform, hit0, hit1, 12f * Time.deltaTime, 1f, out nPosition, out currentZRotation);
                rigidBody2D.rotation = currentZRotation;
            }
            else if(localGravityOrient)
            {
                float angle = Mathf.Rad2Deg * MathHelper.Vector3GetAngle(Vector3.up, -localGravityCandidateDir, Vector3.forward);
                Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
                float rotationSpeed = 300f;
                Quaternion obstacleRotatation = Quaternion.RotateTowards(transform.rotation, rotation, rotationSpeed * Time.deltaTime);
                rigidBody2D.rotation = obstacleRotatation.eulerAngles.z;
            }
        }
        else
        {
            Vector3 orientDirection = gravityDir;
            if(localGravityOrient)
            {
                orientDirection = localGravityCandidateDir;
                if(localGravityCandidate != localGravityDefault && inputJump && jetPackTime < GameplaySettings.Instance.jetpackkTime)
                {
                    orientDirection = localGravityDefaultDir;
                }
            }
            else
            {
                if(jetPackTime < GameplaySettings.Instance.jetpackkTime)
                {
                    orientDirection = localGravityDefaultDir;
                }
            }
            float angle = Mathf.Rad2Deg * MathHelper.Vector3GetAngle(Vector3.up, -orientDirection, Vector3.forward);
            Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            // Turn speed in degrees per second: 200 by default, 400 when fast-orienting or in a
            // directional volume, otherwise 300 scaled by distance. Example: distance 5 gives 300,
            // 15 gives 150, and 25 or more gives the floor of 30, because the reduction is clamped
            // at 0.9.
            float rotationSpeed = 200f;
			if(localGravityFastOrient)
			{
				rotationSpeed = 400f;
			}
            else if(localGravityOrient)
            {
                if(localGravityCandidate != null && localGravityCandidate.gravity != Vector3.zero)
                {
					rotationSpeed = 400f;
                }
                else
                {
					rotationSpeed = 300f * (1f - Mathf.Clamp((localGravityDistance - 5f)/20f, 0f, 0.9f));
                }
            }
            Quaternion obstacleRotatation = Quaternion.RotateTowards(transform.rotation, rotation, rotationSpeed * Time.deltaTime);
            rigidBody2D.rotation = obstacleRotatation.eulerAngles.z;
        }

        // forceJump keeps the player treated as airborne even if ground was detected: while
        // jetpack fuel remains, during the first 0.3 s of a jump, or while holding jump without
        // line-cast ground or stickiness.
        bool forceJump = false;

        if(jetPack && jetPackTime < GameplaySettings.Instance.jetpackkTime)
        {
            forceJump = true;
        }

		if (jumpTimer.running)
		{
			if (jumpTimer.elapsed < 0.3f || (inputJump && !groundCheckCollider && !stickToGround))
			{
				forceJump = true;
			}
		}

        if((inWater || groundCollider) && !forceJump)
        {
			// Stopping jumpTimer here ends the jump, and on the next frame Update can set Idle or
			// Run.
			jumpTimer.Stop();
            if(groundCollider)
            {
                // groundTimer measures unbroken ground contact; 0.3 s of it makes the player stick
                // and 0.2 s activates damage ground.
                if(!groundTimer.running)
                {
                    groundTimer.Reset();
                }
                Transform trailSimulationTransform = groundCollider.transform;

                Rigidbody2D gColliderRigidBody2D = groundCollider.GetComponent<Rigidbody2D>();
                // On dynamic ground the player follows its motion by shifting the same distance
                // its stored local point moved since the last step, but only while stuck to the
                // same object. The player's weight is pushed onto the body at the groundCheck
                // point.
                if(gColliderRigidBody2D != null && !gColliderRigidBody2D.isKinematic)
                {
                    if(!changeWorld)
                    {
                        if(stickToGround)
                        {
                            Vector3 deltaPosition = groundCollider.transform.TransformPoint(transformLocalPosition) - transformGlobalPosition;
                            Debug.DrawRay(transform.position - transform.right, deltaPosition * 20f, Color.yellow);
                            transform.position += deltaPosition;
                        }
                    }
                    gColliderRigidBody2D.AddForceAtPosition(1f * gravity, groundCheck.position);
                    trailSimulationTransform = null;
                }
                else 
                {
                    // Static or kinematic ground becomes the parent so the transform moves with
                    // it. This is skipped while level loading or editing clears canParent.
                    if(canParent && transform.parent != groundCollider.transform)
                    {
                        transform.parent = groundCollider.transform;
                    }
                }
                // Saved every grounded step so the next step can measure how far dynamic ground
                // carried that point.
                transformGlobalPosition = transform.position;
                transformLocalPosition = groundCollider.transform.InverseTransformPoint(transformGlobalPosition);
                trail.SimulationTransform = trailSimulationTransform;


                // Ground on layer 28 with a DamageZone hurts after 0.2 s of contact, when the
                // contact point is within 1 unit, by calling the zone's trigger handler with the
                // first body collider.
                if(groundTimer.elapsed > 0.2f && groundCollider.gameObject.layer == 28)
                {
                    if((groundPosition - transform.position.XY()).magnitude < 1f)
                    {
                        DamageZone dangerDamage = groundCollider.gameObject.GetComponent<DamageZone>();
                        if(dangerDamage != null)
                        {
                            dangerDamage.OnTriggerStay2D(bodyColliders[0]);
                        }
                    }
                }
            }
            
            // Touching ground or water restores full air control and ends any fast orientation.
            canAirControl = true;
			localGravityFastOrient = false;
        }
        else
        {
			groundCollider = null;
            groundTimer.Stop();
            // Leaving the ground always unparents and stops trail simulation relative to the old
            // ground.
            transform.parent = null;
            trail.SimulationTransform = null;

            // Stomp check while falling faster than 0.5 along gravity: enemies overlapping a
            // 0.5-radius circle just above groundCheck take damageEvent. The first enemy that
            // reports the damage handled bounces the player through ExternalJump, and no more
            // enemies are checked.
            if(Vector2.Dot(gravityDir, rigidBody2D.velocity) > 0.5f)
            {
                Collider2D[] cols = Physics2D.OverlapCircleAll(groundCheck.position + transform.up * 0.3f, 0.5f, LayerMask.GetMask("Enemies"));
                foreach(Collider2D col in cols)
                {
                    if(col.CompareTag("Enemy"))
                    {
                        ICharacterControl controler = col.gameObject.GetComponent<ICharacterControl>();
                        if(controler.GetHealth() > 0f)
                        {
                            damageEvent.Reset();
                            Messenger.Send<DamageEvent>(col.gameObject, "Damage", damageEvent);
                            if(damageEvent.damageHandled)
                            {
                                ExternalJump();
                                break;
                            }
                        }
                    }
                }
            }
        }

        Vector2 nextExternalForce = Vector2.zero;

		float x = inputDirection.x;
        // rVector2 is the horizontal axis relative to gravity. The horizontal and upward speeds
        // below are measured along it and against gravity.
        Vector2 rVector2 = MathHelper.Vector2GetLeftPerp(gravityDir);
        float velocityHorizontal = Vector2.Dot(rigidBody2D.velocity, rVector2);
		float velocityUp = Vector2.Dot(rigidBody2D.velocity, -gravityDir);

        // airControlFactor moves by 2 per second, so a full change between 0 and 1 takes 0.5 s.
        if(canAirControl)
        {
            airControlFactor = Mathf.Min(airControlFactor + 2f * Time.fixedDeltaTime, 1f);
        }
        else
        {
            airControlFactor = Mathf.Max(airControlFactor - 2f * Time.fixedDeltaTime, 0f);
        }

		Vector2 velocity = rigidBody2D.velocity;
		float speed = MathHelper.Vector2GetMagnitudeAndNormalize(ref velocity);

        float moveForceFactor = 1f;
		// Input that matches the current horizontal motion loses assist as speed grows: factor =
		// 0.3 + 0.7 × (1 − (|v|/max)²). Example: v 4 and max 8 give ratio 0.5, squared 0.25, so
		// 0.3 + 0.7 × 0.75 = 0.825. From v 8 upward it stays at 0.3. Opposite input or no motion
		// keeps 1.
		if (x * velocityHorizontal > 0)
		{
			float absVelocityHorizontal = Mathf.Abs(velocityHorizontal);
			moveForceFactor = Mathf.Min(absVelocityHorizontal / maxHorizontalSpeed, 1f);
			moveForceFactor *= moveForceFactor;
            moveForceFactor = 1f - moveForceFactor;
            moveForceFactor = 0.3f + 0.7f * moveForceFactor;
		}
        moveForceFactor = moveForceFactor * airControlFactor;

        if(inWater)
        {
            moveForceFactor *= 0.4f;
        }
        nextExternalForce += rVector2 * x * moveForce * moveForceFactor;
        Debug.DrawRay(transform.position, rVector2 * x * moveForce * moveForceFactor * 0.1f, Color.cyan);

        // Rescales the direction returned by the helper above to exactly maxSpeedLimit whenever
        // the speed exceeds it.
        if(speed > maxSpeedLimit)
        {
            rigidBody2D.velocity = velocity * maxSpeedLimit;
        }

		// Facing is frozen while fast-orienting toward a volume, so input does not flip the model
		// during the turn.
		if(!localGravityFastOrient)
		{
			if (x > 0 && !facingRight)
			{
				Flip();
			}
			else if (x < 0 && facingRight)
			{
				Flip();
			}
		}

        float appliedJetPackForce = jetPackForce;

        // Jumps push away from the adopted volume's direction. Velocity into that direction beyond
        // 1 unit per second is cancelled first. Example: a dot of -5 adds 5 × jumpDir, bringing
        // that component to 0, and then jumpForce is added.
        if(jump)
        {
            Vector2 jumpDir = -localGravityDefaultDir;
            float dot = Vector2.Dot(jumpDir, rigidBody2D.velocity);
            if(dot < -1f)
            {
                rigidBody2D.velocity += -1f * dot * jumpDir;
            }
            nextExternalForce += jumpForce * jumpDir;
        }
        else if(jetPack)
        {
            if(jetPackTime < GameplaySettings.Instance.jetpackkTime || GameplaySettings.Instance.jetpackkTime < 0f)
            {
                if(jetPackForceBySpeed != null)
                {
                    appliedJetPackForce = jetPackForceBySpeed.Evaluate(velocityUp);
                }

                Vector2 jetPackDirection = transform.up;
                float dotJetPack = Vector2.Dot(jetPackDirection, rigidBody2D.velocity);

                if(dotJetPack > 0f)
                {
                    // Between 0.3 s and 0.7 s into a jump, thrust while moving up is cut by up to
                    // 30%, fading with time and scaled by upward speed over 7. Example: elapsed
                    // 0.3 and speed 7 cut 30%; elapsed 0.5 gives 0.15, and speed 3.5 halves it to
                    // a 7.5% cut. Before 0.3 s the full 30% applies.
                    if(jumpTimer.running && jumpTimer.elapsed < 0.7f)
                    {
                        float jumpFactor = 1f - Mathf.Clamp((jumpTimer.elapsed - 0.3f)/0.4f, 0f, 1f);
                        jumpFactor *= 0.3f;
                        appliedJetPackForce *= 1f - jumpFactor * Mathf.Min((dotJetPack/7f),1f);
                    }
                }

                // The helper gets the ratio gravity magnitude / 60 with bounds of 10% and 100% of
                // the thrust, so gravity strength decides how much thrust is used.
                float factor = MathHelper.RatioToRangeClamped((gravity.magnitude / 60), 0.1f * appliedJetPackForce, appliedJetPackForce);
                nextExternalForce += factor * jetPackDirection;
            }
        }

        // Gravity is applied by hand every step as part of the summed force; OnResurect sets the
        // rigidbody's own gravityScale to 0.
        nextExternalForce += gravity;

        if(externalForce.sqrMagnitude > 0f)
        {
            nextExternalForce += externalForce;
            externalForce = Vector2.zero;
            externalForceTimer.Reset();
        }

        // Stickiness drops when there is no ground, during the first 0.2 s of a jump or within 0.2
        // s after a bump. It returns after 0.3 s of unbroken ground contact, and
        // OnCollisionEnter2D can set it at once on landing.
        bool jumpUnStick = jumpTimer.running && jumpTimer.elapsed < 0.2f;

        bool externalControlUnStick = externalForceTimer.running && externalForceTimer.elapsed < 0.2f;

        if(!groundCollider || jumpUnStick || externalControlUnStick)
        {
            stickToGround = false;
        }
        else if(groundTimer.running && groundTimer.elapsed > 0.3f)
        {
            stickToGround = true;
        }

        // Water cancels 80% of gravity while jump is held and 30% otherwise. Sideways velocity
        // loses 4% per step. Example: 10 units per second sideways becomes 9.6.
        if(inWater)
        {
            if(inputJump)
            {
                nextExternalForce -= 0.8f * gravity;
            }
            else
            {
                nextExternalForce -= 0.3f * gravity;
            }

            Vector2 xDir = new Vector2(gravityDir.y, -gravityDir.x);
            float velocityWater = -Vector2.Dot(rigidBody2D.velocity, xDir);
            float velocityWaterAdd = 0.04f * velocityWater;
            rigidBody2D.velocity = rigidBody2D.velocity + velocityWaterAdd * xDir;
        }
        else
        {
            Vector2 position = transform.position;
            Vector2 xDir = new Vector2(gravityDir.y, -gravityDir.x);
            float velocityGround = -Vector2.Dot(rigidBody2D.velocity, xDir);

            if(groundCollider)
            {
                // Ground friction uses the negative of the sideways speed. Below 0.5 the helper
                // maps the squared ratio between 1 and 0.2; above it, 20% is removed per step
                // without input and 10% with full input. Example: speed 5 with no input adds -1,
                // leaving 4.
                if(Mathf.Abs(velocityGround) < 0.5f)
                {
                    float t = velocityGround/0.5f;
                    t *= t;
                    velocityGround = MathHelper.RatioToRange(t, 1f, 0.2f) * velocityGround;
                }
                else
                {
                    velocityGround = (0.2f - 0.1f * Mathf.Abs(x)) * velocityGround;
                }

                rigidBody2D.velocity = rigidBody2D.velocity + velocityGround * xDir;

                // When not moving away from the ground, gravity is cancelled in proportion to
                // missing input: no input cancels all of it so the player rests on slopes, and
                // full input keeps it.
                if(canInputControl)
                {
					float velocityUpDown = Vector2.Dot(rigidBody2D.velocity, gravityDir);
					if(velocityUpDown >= 0f)
					{
						float mInput = 1f - Mathf.Abs(x);

						if(groundCheckCollider)
						{
							nextExternalForce -= gravity * mInput;
						}
						else
						{
							float dot = Vector2.Dot(hit01Normal, -gravityDir);
							if(dot > 0.65f)
							{
								CircleCollider2D circle = bodyColliders[0] as CircleCollider2D;
								Vector2 groundPoint = groundPosition + hit01Normal * circle.radius; 
								Vector2 perp = MathHelper.Vector2GetLeftPerp(hit01Normal);
								if(MathHelper.Vector2GetLineIntersectionPoint(groundPosition, groundPosition + gravityDir, groundPoint, groundPoint + perp, out groundPoint))
								{
									float distanceFromGround = Vector2.Dot(groundPoint - position, gravityDir);
									distanceFromGround += circle.offset.y;

									if (velocityUpDown * Time.deltaTime > distanceFromGround)
									{
										nextExternalForce -= gravity * mInput;

										rigidBody2D.velocity -= dot * velocityUpDown * gravityDir;
										rigidBody2D.position += dot * distanceFromGround * 0.5f * gravityDir;
									}
									else if(Mathf.Abs(distanceFromGround) < 0.01f)
									{
										nextExternalForce -= gravity * mInput;
									}
								}
                            }
                        }
                    }
                }
            }
            else
            {
                Vector2 velocityAir = 0.1f * velocityGround * xDir;
                velocityAir *= airControlFactor;

				if(!canAirControl)
				{
					velocityAir *= Mathf.Abs(x);
				}

                rigidBody2D.velocity = rigidBody2D.velocity + velocityAir;
            }
        }

        // Records the velocity and position expected after this step. OnCollisionEnter2D uses them
        // to undo a platform hit from below as if it had not happened.
        rigidBody2D.AddForce(nextExternalForce);
		postFixedUpdateVelocity = rigidBody2D.velocity + nextExternalForce * Time.deltaTime; // external froce without bullet bump forces
		postFixedUpdatePosition = transform.position;
        // jump lasts one step. inWater is cleared here and set again by OnTriggerStay2D after the
        // physics step, so it reflects current overlap only.
        jump = false;
        inWater = false;
    }

    /// <summary>
    /// Reads touch input into the input fields. The jetPack flag is cleared first, and Update sets
    /// it again for the current frame.
    /// </summary>
    void UpdateInput()
    {
        jetPack = false;

        if(canInputControl)
        {
            // The four touch areas are switched on each frame the player has control.
            touchArea[0].gameObject.SetActive(true);
            touchArea[1].gameObject.SetActive(true);
            touchArea[2].gameObject.SetActive(true);
            touchArea[3].gameObject.SetActive(true);

            inputDirection = Vector2.zero;

            if(touchArea[0].Touched())
            {
                inputDirection.x += -1f;
            }

            if(touchArea[1].Touched())
            {
                inputDirection.x += 1f;
            }

            inputJumpDown = touchArea[2].TouchedDown();
            inputJump = touchArea[2].Touched();

            // Firing costs one health and is refused at 1 health or below, so firing alone can
            // never bring health to zero.
            if(touchArea[3].TouchedDown())
            {
                if(playerHealth.health > 1)
                {
                    gun.Fire(this);
                    playerHealth.health--;
                    playerHealth.UpdateHealthBar();
            	}
            }
        }
		else
		{
			inputDirection = Vector2.zero;
		}

		// The buffered jump expires after 0.1 s or as soon as the button is released.
		if(inputJumpPendingTimer.running)
		{
			if(inputJumpPendingTimer.elapsed > 0.1f || !inputJump)
			{
				inputJumpPendingTimer.Stop();
			}
		}
    }

    /// <summary>
    /// Bounce jump used after stomping an enemy. It is ignored during the first 0.2 s of a running
    /// jump so one landing cannot trigger it twice. It disarms the jetpack and refuels it.
    /// </summary>
    public void ExternalJump()
    {
        if(!jumpTimer.running || jumpTimer.elapsed > 0.2f)
        {
            jump = true;
            jumpTimer.Reset();
            canAirControl = true;
            canJetPack = false;
            jetPackTime = 0f;
        }
    }

    /// <summary>
    /// Records a collider ignored by the body colliders and the physics step it was ignored in.
    /// </summary>
    class IgnoreCollision
    {
        public Collider2D collider;
        public int frame;
        public IgnoreCollision(Collider2D collider, int frame)
        {
            this.collider = collider;
            this.frame = frame;
        }
    }
    List<IgnoreCollision> ignoreCollisions = new List<IgnoreCollision>();
    /// <summary>
    /// Rebuilt each step from ignoreCollisions and passed to the ground casts, so ground detection
    /// skips any platform being passed through.
    /// </summary>
    List<Collider2D> excludeColliders = new List<Collider2D>();

    int fixedFrameCount;
    int defaultTerrainLayerMask;

    /// <summary>
    /// One-way platforms. Each contact normal is rotated into a gravity-aligned frame, and a
    /// contact whose normal has a local y below the threshold (0, or 0.1 on layers 24 and 29) is
    /// ignored for all body colliders. The player is then moved to the predicted position and given
    /// the predicted velocity, undoing the hit, and no more contacts are checked.
    /// </summary>
    void OnCollisionEnter2D(Collision2D col)
    {
        if(col.transform.CompareTag("Platform"))
        {
            // The recorded velocity is raised to the current one if the current one is faster, so
            // the restore never slows the player down.
            if(rigidBody2D.velocity.sqrMagnitude > postFixedUpdateVelocity.sqrMagnitude)
            {
                postFixedUpdateVelocity = rigidBody2D.velocity;
            }

            float angle = MathHelper.Vector2GetAngle(Vector2.up, -gravityDir);
            Quaternion q = Quaternion.Inverse(Quaternion.AngleAxis(angle, Vector3.forward));
            foreach(ContactPoint2D point in col.contacts)
            {
                bool ignore = false;

                GameObject go = point.otherCollider.gameObject != gameObject ? point.otherCollider.gameObject : point.collider.gameObject;

                float wireDirectionMagProtection = 0f;
                if(go.layer == 24 || go.layer == 29)
                {
                    wireDirectionMagProtection = 0.1f;
                }

                Vector2 localDirection = q * point.normal;
                Debug.DrawRay(point.point, point.normal * 10f, Color.blue);
                Debug.DrawRay(point.point, localDirection * 10f, Color.cyan);
                if(localDirection.y < wireDirectionMagProtection)
                {
                    ignore = true;
                }

                if(ignore)
                {
                    ignoreCollisions.Add(new IgnoreCollision(point.collider, fixedFrameCount));
                    foreach(Collider2D c in bodyColliders)
                    {
                        Physics2D.IgnoreCollision(point.collider, c);
                    }

                    // Position adjustment
                    Vector2 startPosition = transform.position;
                    Vector3 deltaPosition = (Vector3)((postFixedUpdatePosition + postFixedUpdateVelocity * Time.fixedDeltaTime) - startPosition);
                    transform.position += deltaPosition;
                    // Velocity adjustment
                    rigidBody2D.velocity = postFixedUpdateVelocity;

                    return;
                }

            }
        }

        // Landing on Ground or Platform with a contact normal within 60 degrees of up (dot with
        // gravity below -0.5) makes the player stick at once, instead of after 0.3 s of contact.
        if(!stickToGround &&  groundCollider != null && !inWater)
        {
            if(col.transform.CompareTag("Ground") || col.transform.CompareTag("Platform"))
            {
                foreach(ContactPoint2D point in col.contacts)
                {
                    if(Vector2.Dot(point.normal, gravityDir) < -0.5f)
                    {
                        stickToGround = true;
                    }
                }
            }
        }

        return;
    }

    /// <summary>
    /// Restores ignored collisions once they are at least 2 steps old and no body collider still
    /// overlaps them. Example: a collider ignored at step 10 is first checked at step 12. Entries
    /// are removed in place, so the index advances only for entries kept.
    /// </summary>
    void UpdateIgnoreCollisions()
    {
        for(int i = 0; i < ignoreCollisions.Count; )
        {
            if(fixedFrameCount - ignoreCollisions[i].frame > 1)
            {
                bool intersects = false;
                for(int j = 0; j < bodyColliders.Length; j++)
                {
                    if(PhysicsHelper.GetCollider2DIntersects(ignoreCollisions[i].collider, bodyColliders[j]))
                    {
                        intersects = true;
                        break;
                    }
                }
                if(!intersects)
                {
                    for(int j = 0; j < bodyColliders.Length; j++)
                    {
                        // Restore collider
                        Physics2D.IgnoreCollision(ignoreCollisions[i].collider, bodyColliders[j], false);
                    }

                    ignoreCollisions.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            else
            {
                i++;
            }
        }

        // Entries whose collider is not on layer 29 are counted in bulletCount. Materials change
        // only on transitions: when dead always to materials[1], when ignored colliders first
        // appear and at least one is counted to materials[1], and when the list empties back to
        // materials[0].
        int bulletCount = 0;
        int exlucdeCollidersCount = excludeColliders.Count;
        excludeColliders.Clear();
        foreach(IgnoreCollision ignoreCollision in ignoreCollisions)
        {
            if(ignoreCollision.collider.gameObject.layer != 29)
            {
                bulletCount++;
            }
            excludeColliders.Add(ignoreCollision.collider);
        }

        if(playerHealth.health <= 0)
        {
            for(int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = materials[1];
            }
        }
        else if(exlucdeCollidersCount == 0 && excludeColliders.Count > 0)
        {
            if(bulletCount > 0)
            {
                for(int i = 0; i < renderers.Length; i++)
                {
                    renderers[i].material = materials[1];
                }
            }
        }
        else if(exlucdeCollidersCount > 0 && excludeColliders.Count == 0)
        {
            for(int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material = materials[0];
            }
        }
    }

    /// <summary>
    /// Called every physics step while overlapping water. Depth defaults to 0 unless a Wave
    /// component reports the depth at the player's position.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if(other.transform.CompareTag("Water"))
        {
            inWater = true;
            waterDepth = 0;
            Wave waterWave = other.GetComponent<Wave>();
            if(waterWave != null)
            {
                waterDepth = waterWave.getWaveDepth(transform.position);
            }
        }
    }

    /// <summary>
    /// Mirrors the gun and jetpack trail across the local x axis, reflects the model's y rotation
    /// around 90 degrees and negates its z scale. Example: y 60 becomes 120 and 120 becomes 60.
    /// Calling it twice restores the original.
    /// </summary>
    void Flip()
    {
        facingRight = !facingRight;
        if(gun != null)
        {
            Vector3 lp = gun.transform.localPosition;
            lp.x *= -1f;
            gun.transform.localPosition = lp;    
        }

        if(jetpackTrail != null)
        {
            Vector3 jetpackLp = jetpackTrail.transform.localPosition;
            jetpackLp.x *= -1f;
            jetpackTrail.transform.localPosition = jetpackLp;
        }

        if(anim != null)
        {
            Vector3 animAngle = anim.transform.localEulerAngles;
            if(animAngle.y > 90f)
            {
                animAngle.y = 90f - (animAngle.y - 90f);
            }
            else
            {
                animAngle.y = 90f + (90f - animAngle.y);
            }
            anim.transform.localEulerAngles = animAngle;
            Vector3 animScale = anim.transform.localScale;
            animScale.z *= -1f;
            anim.transform.localScale = animScale;
        }
    }

    /// <summary>
    /// Returns 0 when there is no PlayerHealth, which the stomp check reads as dead.
    /// </summary>
    public float GetHealth()
    {
        if(playerHealth != null)
        {
            return playerHealth.health;
        }
        return 0f;
    }

    public bool IsFacingRight()
    {
        return facingRight;
    }

    /// <summary>
    /// The last adopted volume. It stays set after leaving all volumes, and is null until one is
    /// adopted.
    /// </summary>
    public LocalGravity GetLocalGravity()
    {
        return localGravityDefault;
    }

    public MonoBehaviour GetMonoBehaviour()
    {
        return this;
    }

    /// <summary>
    /// Stops the jetpack sound and trail; movement is already blocked by the health checks in
    /// Update and FixedUpdate.
    /// </summary>
    void OnDeath()
    {
        AudioManager.Instance.Stop(jetPackAudio);
        jetpackTrail.enableEmission = false;
    }

    /// <summary>
    /// Undoes external control: detaches, makes the body dynamic with no motion, and turns
    /// rigidbody gravity off because FixedUpdate applies gravity itself. It also enables all
    /// colliders, clears bumps, restores the normal material and gives back control.
    /// </summary>
    void OnResurect()
    {
        transform.parent = null;
        rigidBody2D.isKinematic = false;
        rigidBody2D.freezeRotation = true;
        rigidBody2D.velocity = Vector2.zero;
        rigidBody2D.angularVelocity = 0f;
        rigidBody2D.gravityScale = 0f;

        Collider2D[] cols = GetComponents<Collider2D>();
        foreach(Collider2D col in cols)
        {
            col.enabled = true;
        }

        externalForce = Vector2.zero;
        externalForceTimer.Stop();

        for(int i = 0; i < renderers.Length; i++)
        {
            renderers[i].material = materials[0];
        }

        canUpdate = true;
        canInputControl = true;
    }

    /// <summary>
    /// Shifts the player with the world offset unless parented to a LunarLander-tagged object,
    /// which moves the player with it.
    /// </summary>
    void OnUniverseOffset(Vector3 offset)
    {
        if(transform.parent == null || !transform.parent.CompareTag("LunarLander"))
        {
            transform.position += offset;
        }
    }

    /// <summary>
    /// Bumps add up until the next FixedUpdate consumes them.
    /// </summary>
    void OnBump(Vector2 bump)
    {
        externalForce += bump;
    }


    /// <summary>
    /// Footstep sounds play only while grounded and updating, so airborne animation events stay
    /// silent.
    /// </summary>
    void OnAnimEvent(int stateHash, string val)
    {
        if(val == "Footstep")
        {
            if(canUpdate && groundCollider != null)
            {
                AudioManager.Instance.Play("FOOTSTEP", gameObject);
            }
        }
    }
    #region Local Gravity

    /// <summary>
    /// Number of valid entries at the front of localGravityInfos for this frame. The array and
    /// localGravityWorlds both have room for five.
    /// </summary>
    int localGravityInfosCount;
    LocalGravityInfo[] localGravityInfos = new LocalGravityInfo[] {new LocalGravityInfo(), new LocalGravityInfo(), new LocalGravityInfo(), new LocalGravityInfo(), new LocalGravityInfo()};
    /// <summary>
    /// Filled by WorldManager by reference with nearby volumes; only the returned count of entries
    /// is read.
    /// </summary>
    LocalGravity[] localGravityWorlds = new LocalGravity[5];

    /// <summary>
    /// localGravityDefault is the adopted volume that jumps and orientation use, and it persists
    /// after leaving. localGravityCandidate is the volume chosen in the current frame.
    /// </summary>
    LocalGravity localGravityDefault;
    LocalGravity localGravityCandidate;
    Vector2 localGravityDefaultDir;
    Vector2 localGravityCandidateDir;

    /// <summary>
    /// Written both by the ground probes in FixedUpdate and by UpdateGravity with the nearest
    /// surface point; zero means nothing was found.
    /// </summary>
    Vector2 groundPosition;
    Vector2 postFixedUpdateVelocity;
    Vector2 postFixedUpdatePosition;
    Collider2D groundCollider;

    Vector3 transformLocalPosition;
    Vector3 transformGlobalPosition;

    Timer groundTimer = new Timer();
    /// <summary>
    /// True when the centre line cast found ground, false when only the side rays did.
    /// </summary>
    bool groundCheckCollider;

    /// <summary>
    /// Cleared inside directional volumes to turn off terrain alignment.
    /// </summary>
    bool groundOrient = true;
    bool stickToGround;
    /// <summary>
    /// True while inside any volume; it selects volume-based rotation in FixedUpdate.
    /// </summary>
    bool localGravityOrient;
	/// <summary>
	/// Set when heading head-first into a surface that is about to be hit. It raises turn speed,
	/// blocks flipping and air control, and is cleared on ground or outside volumes.
	/// </summary>
	bool localGravityFastOrient;
    /// <summary>
    /// Distance to the nearest volume surface found this frame, used to slow airborne turning.
    /// </summary>
    float localGravityDistance;

    bool inWater;
    float waterDepth;

    /// <summary>
    /// Runs while outside all volumes after adopting one; the neighbour pull ramps in over its
    /// first second.
    /// </summary>
    Timer localGravityDefaultTimer = new Timer();

	/// <summary>
	/// Sets gravityDir, gravity and the volume fields from the volumes at the player's centre.
	/// Outside any volume it keeps the last adopted one, and with none ever adopted it uses the
	/// global setting.
	/// </summary>
	void UpdateGravity()
	{
        localGravityInfosCount = 0;

        int maxPriority = -1;
        // Keeps only the highest-priority volumes, with ties appended. Example: priorities 1, 3,
        // 3, 2 give the two priority-3 volumes, because 3 resets the list, the second 3 joins it
        // and 2 is skipped.
        Collider2D[] overlapsWorlds = Physics2D.OverlapPointAll(transform.position, 1 << LayerMask.NameToLayer("LocalGravity"));
        foreach(Collider2D overlapsWorld in overlapsWorlds)
        {
            LocalGravity overlapWorld = overlapsWorld.GetComponent<LocalGravity>();
            if(overlapWorld != null)
            {
                if(overlapWorld.priority > maxPriority)
                {
                    localGravityInfosCount = 0;
                    localGravityInfos[localGravityInfosCount].localGravity = overlapWorld;
                    localGravityInfosCount++;
                    maxPriority = overlapWorld.priority;
                }
                else if(overlapWorld.priority == maxPriority)
                {
                    localGravityInfos[localGravityInfosCount].localGravity = overlapWorld;
                    localGravityInfosCount++;
                }
            }
        }

        groundOrient = true;
        localGravityOrient = false;
		// Default is straight down, or no gravity at all when global gravity is disabled.
		gravityDir = -Vector2.up; 
        if(!GameplaySettings.Instance.globalGravity)
        {
            gravityDir = Vector2.zero;
        }

        if(localGravityInfosCount > 0)
        {
			gravity = Vector2.zero;
			Vector2 position = transform.position;
            int minIndex = -1;

            localGravityDistance = float.PositiveInfinity;

            for(int i = 0; i < localGravityInfosCount; i++)
            {
				LocalGravityInfo localGravityInfo = localGravityInfos[i];
				// A volume with a zero gravity vector pulls toward the nearest point of its
				// parent's collider with strength size²/min(distance², 200), where size is half
				// the bounds diagonal capped at 10. Example: diagonal 8 gives 16, so distance 2
				// gives 4 and distance 20 gives 0.08, because distance² is capped at 200.
				if(localGravityInfo.localGravity.gravity == Vector3.zero)
				{
					Collider2D localGravityInfoCollider = localGravityInfo.localGravity.transform.parent.GetComponent<Collider2D>();
                    localGravityInfo.nearestPosition = (Vector2)PhysicsHelper.GetNearestColliderPoint(localGravityInfoCollider, transform.position);
					gravityDir = localGravityInfo.nearestPosition - position;
					float distance = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravityDir);
					
                    float actualSize = Mathf.Min(localGravityInfoCollider.bounds.size.magnitude * 0.5f, 10f);
					actualSize *= actualSize;
                    float factor =  actualSize / Mathf.Min(distance * distance, 200f);
					gravity += factor * gravityForce * gravityDir;

                    if(distance <localGravityDistance)
                    {
                        localGravityDistance = distance;
                        groundPosition = localGravityInfo.nearestPosition;
                        minIndex = i;
                    }
                } 
                else 
                {
                    // A directional volume adds full-strength gravity along its world-space vector
                    // and finds the surface by casting along it. minIndex always ends on the last
                    // directional entry, whatever its distance.
                    gravityDir = localGravityInfo.localGravity.transform.TransformVector(localGravityInfo.localGravity.gravity);
                    gravity += gravityForce * gravityDir;

					Collider2D localGravityInfoCollider = localGravityInfo.localGravity.transform.parent.GetComponent<Collider2D>();
					float rayIntersectionColliderPointDistance;
					Vector2 rayIntersectionColliderPoint;
                    Vector2 raindIntersectionNormal;
                    if(PhysicsHelper.GetRayIntersectionColliderPoint(localGravityInfoCollider, transform.position, gravityDir, out rayIntersectionColliderPointDistance, out rayIntersectionColliderPoint, out raindIntersectionNormal))
                    {
                        localGravityInfo.nearestPosition = rayIntersectionColliderPoint;
                        if(rayIntersectionColliderPointDistance < localGravityDistance)
                        {
                            localGravityDistance = rayIntersectionColliderPointDistance;
                            groundPosition = localGravityInfo.nearestPosition;
                        }
                    }
                    minIndex = i;
                }
            }

			// The summed pull is averaged over the volumes and capped at gravityForce. Example:
			// two volumes each pulling 30 the same way sum to 60, average to 30 and are capped to
			// 19.62.
			float magnitude = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravity);
			gravityDir = gravity;
			gravity = gravity * Mathf.Min(magnitude / (float)localGravityInfosCount, gravityForce);

            if(minIndex != -1)
            {
                LocalGravityInfo minLocalGravityInfo = localGravityInfos[minIndex];
                // Point volume: the candidate direction points at its nearest surface point.
                if(minLocalGravityInfo.localGravity.gravity == Vector3.zero)
                {
                    groundPosition = minLocalGravityInfo.nearestPosition;

                    Vector2 dir = minLocalGravityInfo.nearestPosition - position;
                    float minDistance = MathHelper.Vector2GetMagnitudeAndNormalize(ref dir);

                    localGravityCandidate = minLocalGravityInfo.localGravity;
                    localGravityCandidateDir = dir;

                    if(localGravityCandidate != localGravityDefault)
                    {
                        // On ground or in water a new volume is adopted at once.
                        if(groundCollider || inWater)
                        {
                            localGravityDefault = localGravityCandidate;     
                            localGravityDefaultDir = localGravityCandidateDir;
                        }
                        else
                        {
                            // In the air a new volume is adopted when a ray along the velocity, up
                            // to half the speed and at most 7 units, hits terrain. Leaving a point
                            // volume this way cuts the jetpack, and heading head-first starts fast
                            // orientation.
                            Vector2 velocity = rigidBody2D.velocity;
                            float magnitudeV = Mathf.Min(0.5f * MathHelper.Vector2GetMagnitudeAndNormalize(ref velocity), 7f);

                            RaycastHit2D coll = PhysicsHelper.Raycast2D(position, velocity, magnitudeV, defaultTerrainLayerMask, false);
                            Debug.DrawRay(position, velocity * magnitudeV, Color.magenta);
                            if(coll)
                            {
                                localGravityDefault = localGravityCandidate;     
                                localGravityDefaultDir = localGravityCandidateDir;
                                if(localGravityDefault != null && localGravityDefault.gravity == Vector3.zero)
                                {
                                    jetPackTime = GameplaySettings.Instance.jetpackkTime; // stop jetpack
                                }
								if(Vector2.Dot(velocity, transform.up) > 0.8f)
                                {
									localGravityFastOrient = true;
                                    canAirControl = false;
                                }
                            }
                            else if(minDistance < 5f && Vector2.Dot(transform.up, localGravityCandidateDir) < -0.8f)
                            {
                                if(localGravityDefault != null && localGravityDefault.gravity == Vector3.zero)
                                {
                                    jetPackTime = GameplaySettings.Instance.jetpackkTime; // stop jetpack
                                }

                                localGravityDefault = localGravityCandidate;     
                                localGravityDefaultDir = localGravityCandidateDir;
                            }
                            else if(localGravityDefault == null || localGravityDefault.gravity != Vector3.zero)
                            {
                                localGravityDefault = localGravityCandidate;     
                                localGravityDefaultDir = localGravityCandidateDir;
                            }
                        }
                    }
					else
					{
						Vector2 velocity = rigidBody2D.velocity;
						float magnitudeV = Mathf.Min(0.5f * MathHelper.Vector2GetMagnitudeAndNormalize(ref velocity), 7f);

						if(Vector2.Dot(velocity, transform.up) > 0.8f)
						{
							if(Vector2.Dot(velocity, localGravityCandidateDir) > 0.8f)
							{
								RaycastHit2D coll = PhysicsHelper.Raycast2D(position, velocity, magnitudeV, defaultTerrainLayerMask, false);
								Debug.DrawRay(position, velocity * magnitudeV, Color.magenta);
								if(coll)
								{
									localGravityFastOrient = true;
									canAirControl = false;
								}
							}
						}

						localGravityDefaultDir = localGravityCandidateDir;

						if(groundCollider || !canJetPack || localGravityFastOrient)
						{
							gravityDir = localGravityDefaultDir;
							gravity = gravityDir * gravityForce;
						}

						// Air control returns once the feet face the surface (body up within about
						// 37 degrees of opposite the pull).
						if(!localGravityFastOrient)
						{
							if(Vector2.Dot(transform.up, localGravityDefaultDir) < -0.8f)
							{
								canAirControl = true;
							}
						}
					}
                }
                else
                {
                    localGravityCandidate = minLocalGravityInfo.localGravity;

                    localGravityCandidateDir = gravityDir;

                    localGravityDefault = localGravityCandidate;
                    localGravityDefaultDir = localGravityCandidateDir;

                    groundOrient = false;

                    Vector2 velocity = rigidBody2D.velocity;
                    float magnitudeV = Mathf.Min(0.5f * MathHelper.Vector2GetMagnitudeAndNormalize(ref velocity), 7f);
                    if(Vector2.Dot(velocity.normalized, transform.up) > 0.8f)
                    {
                        if(Vector2.Dot(velocity, localGravityCandidateDir) > 0.8f)
                        {
                            RaycastHit2D coll = PhysicsHelper.Raycast2D(position, velocity, magnitudeV, defaultTerrainLayerMask, false);
                            Debug.DrawRay(position, velocity * magnitudeV, Color.magenta);
                            if(coll)
                            {
		                        localGravityFastOrient = true;
								canAirControl = false;
                            }
                        }
                    }


                    if(!localGravityFastOrient)
                    {
                        if(Vector2.Dot(transform.up, localGravityDefaultDir) < -0.8f)
                        {
                            canAirControl = true;
                        }
                    }

                    // Mirrors this frame's horizontal input, which UpdateInput has already read.
                    if(localGravityCandidate.flipInput)
                    {
                        inputDirection.x *= -1f;
                    }
                }
            }

            localGravityDefaultTimer.Stop();
            localGravityOrient = true;
        } 
        else if(localGravityDefault != null)
        {
            if(!localGravityDefaultTimer.running)
            {
                localGravityDefaultTimer.Reset();
            }

			if(localGravityDefault.gravity == Vector3.zero)
			{
				Vector2 position = transform.position;

				Collider2D localGravityInfoCollider = localGravityDefault.transform.parent.GetComponent<Collider2D>();
                groundPosition = (Vector2)PhysicsHelper.GetNearestColliderPoint(localGravityInfoCollider, transform.position);
				gravityDir = groundPosition - position;
				float distance = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravityDir);

                float actualSize = Mathf.Min(localGravityInfoCollider.bounds.size.magnitude * 0.5f, 10f);
				actualSize *= actualSize;
                float factor =  actualSize / Mathf.Min(distance * distance, 200f);
				gravity = factor * gravityForce * gravityDir;
				Debug.DrawLine(transform.position, groundPosition, Color.Lerp(Color.blue, Color.cyan, localGravityDefaultTimer.elapsed));
			}
			else
			{
				gravityDir = localGravityDefault.transform.TransformVector(localGravityDefault.gravity);
				gravity = gravityForce * gravityDir;
			}

			localGravityDefaultDir = gravityDir;

			// For a priority-0 volume, other volumes within 50 units add their inverse-square
			// pull, weighted by time since leaving up to 1 s. The sum is averaged over 1 + count
			// and capped at gravityForce. Example: 0.5 s after leaving, a neighbour counts at half
			// weight.
			if(localGravityDefault.priority == 0)
			{
				int count = 0;
				int neighbourCount = WorldManager.Instance.GetNearestLocalGravityWorlds(transform.position, 50f, ref localGravityWorlds);
				for(int i = 0; i < neighbourCount; i++)
				{
					if(localGravityWorlds[i] == localGravityDefault)
					{
						continue;
					}

					Collider2D localGravityInfoCollider = localGravityWorlds[i].transform.parent.GetComponent<Collider2D>();
					Vector3 nearestPosition = PhysicsHelper.GetNearestColliderPoint(localGravityInfoCollider, transform.position);
					gravityDir = nearestPosition - transform.position;
					float distance = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravityDir);

					float actualSize = Mathf.Min(localGravityInfoCollider.bounds.size.magnitude * 0.5f, 10f);
					actualSize *= actualSize;
                    float secondaryFactor =  actualSize / Mathf.Min(distance * distance, 200f);
					float factor = Mathf.Min(localGravityDefaultTimer.elapsed, 1f);
					gravity += factor * secondaryFactor * gravityForce * gravityDir;
					count++;

					Debug.DrawLine(transform.position, nearestPosition, Color.cyan);
				}

				float magnitude = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravity);
				gravityDir = gravity;
				gravity = gravity * Mathf.Min(magnitude / (1f + count), gravityForce);
			}

			// Air control is removed outside volumes, so airControlFactor falls to 0 over 0.5 s.
			canAirControl = false;
			localGravityFastOrient = false;
        } 
		else 
		{
			// Never in a volume: plain gravity along gravityDir, which is zero when global gravity
			// is disabled.
			gravity = gravityDir * gravityForce;
        } 
	}
    #endregion
    /// <summary>
    /// Builds the method name from the enum name (Run gives "RunState"), finds it among private
    /// instance methods and starts the returned enumerator on the scheduler.
    /// </summary>
    void NextState()
    {
        string coroutineName = state + "State";
        MethodInfo methodInfo =  this.GetType().GetMethod(coroutineName, BindingFlags.NonPublic | BindingFlags.Instance);
        coroutineScheduler.StartCoroutine((IEnumerator)methodInfo.Invoke(this, null));
    }

    /// <summary>
    /// Written by Update and OnExternalControl. The running state coroutine checks it every tick
    /// and, when it changes, calls NextState before ending, so only one state coroutine runs at a
    /// time.
    /// </summary>
    public State state;

    /// <summary>
    /// Ticked from Update with the frame count and time, so state coroutines follow frame timing,
    /// not Unity's own coroutine system.
    /// </summary>
    CoroutineScheduler coroutineScheduler = new CoroutineScheduler();

    /// <summary>
    /// Sets animator state 0 and waits one scheduler tick per loop until state changes.
    /// </summary>
    IEnumerator IdleState()
    {
        anim.SetInteger("state", 0);
        while(state == State.Idle)
        {
            yield return 0;
        }
        NextState();
    }

    IEnumerator RunState()
    {
        anim.SetInteger("state", 1);
        while(state == State.Run)
        {
            yield return 0;
        }
        NextState();
    }

    /// <summary>
    /// Plays the jump sound on entry and the landing sound only when leaving to Idle or Run, not to
    /// Swim or ExternalControl.
    /// </summary>
    IEnumerator JumpState()
    {
        anim.SetInteger("state", 2);
        AudioManager.Instance.Play("JUMP", gameObject);
        while(state == State.Jump)
        {
            yield return 0;
        }
        if(state == State.Idle || state == State.Run)
        {
            AudioManager.Instance.Play("JUMPLAND", gameObject);
        }
        NextState();
    }

    /// <summary>
    /// Hides the skinned meshes while riding a LunarLander-tagged parent. Each renderer's enabled
    /// flag is saved and restored when the state ends.
    /// </summary>
    IEnumerator ExternalControlState()
    {
        bool rendererEnabled = true;

        anim.SetInteger("state", 0);

        if(transform.parent != null)
		{
			if(transform.parent.CompareTag("LunarLander"))
			{
				rendererEnabled = false;
			}
		}

		Renderer[] rendererComponents = GetComponentsInChildren<SkinnedMeshRenderer>();
        bool[] rendererEnableds = new bool[rendererComponents.Length];
        for(int i = 0; i < rendererComponents.Length; i++)
        {
            rendererEnableds[i] = rendererComponents[i].enabled;
            if(!rendererEnabled)
            {
                rendererComponents[i].enabled = false;
            }
        }

        while(state == State.ExternalControl)
        {
            yield return 0;
        }

        for(int i = 0; i < rendererComponents.Length; i++)
        {
            rendererComponents[i].enabled = rendererEnableds[i];
        }

        NextState();
    }

    /// <summary>
    /// Animator state 4, with subState 1 while moving, 2 while holding jump and 0 otherwise,
    /// updated every tick.
    /// </summary>
    IEnumerator SwimState()
    {
        anim.SetInteger("state", 4);
        anim.SetInteger("substate", 0);
        while(state == State.Swim)
		{
			if (Mathf.Abs(inputDirection.x) > 0f)
			{
				anim.SetInteger("subState", 1);
			}
			else if (inputJump)
			{
				anim.SetInteger("subState", 2);
			}
			else
			{
				anim.SetInteger("subState", 0);
			}
			yield return 0;
		}
        NextState();
    }

    /// <summary>
    /// Answers the GetLocalGravity message with the current unit gravity direction.
    /// </summary>
    Vector2 OnGetLocalGravity()
    {
		return gravityDir;
    }

    // External Control

    Timer externalForceTimer = new Timer();
    float clampHorizontalVelocityFactor = 1f;

    /// <summary>
    /// canUpdate false stops all input and movement logic in Update and FixedUpdate. canParent
    /// false blocks parenting to ground or controllers. canInputControl false clears input and,
    /// while set by external release, keeps colliders off.
    /// </summary>
    bool canUpdate = true;
    bool canParent = true;
    bool canAirControl = true;
    float airControlFactor = 1f;

	bool canInputControl = true;


    /// <summary>
    /// control true attaches the player to the controller as a passenger: no velocity, kinematic
    /// body, parented at its origin, colliders off and logic stopped. This requires canParent;
    /// otherwise only an error is logged.
    /// </summary>
    void OnExternalControl(GameObject controler, bool control)
    {
		if(control)
		{
			if (canParent)
			{
				rigidBody2D.velocity = Vector2.zero;
				rigidBody2D.isKinematic = true;
				transform.parent = controler.transform;
				transform.localPosition = Vector3.zero;
				transform.localRotation = Quaternion.identity;
				
				Collider2D[] cols = GetComponents<Collider2D>();
				foreach (Collider2D col in cols)
				{
					col.enabled = false;
				}

				canInputControl = false;
				canUpdate = false;

				state = State.ExternalControl;
			}
			else
			{
				Debug.LogError("Can not parent on ExternalControl");
			}
		}
		else
		{
			// Release: detaches, keeps only x and y of the position and makes the body dynamic
			// again.
			transform.parent = null;
			transform.position = transform.position.XY();

			rigidBody2D.isKinematic = false;

			canInputControl = true;

			Collider2D[] cols = GetComponents<Collider2D>();
			Collider2D overlapGround = null;

			// After a Bullet-tagged controller, the non-trigger colliders are tested against
			// terrain, boxes shrunk to 80% of their size and circles at full radius. The loop
			// stops at the first overlap.
			if (controler.CompareTag("Bullet"))
			{
				for (int i = 0; i < cols.Length && overlapGround == null; i++)
				{
					if(cols[i].isTrigger)
					{
						continue;
					}
					BoxCollider2D box = cols[i] as BoxCollider2D;
					if(box != null)
					{
						Vector2 pA = transform.TransformPoint(box.offset - 0.4f * box.size);
						Vector2 pB = transform.TransformPoint(box.offset + 0.4f * box.size);
						overlapGround = Physics2D.OverlapArea(pA, pB, defaultTerrainLayerMask);
					}
					else
					{
						CircleCollider2D circle = cols[i] as CircleCollider2D;
						if(circle != null)
						{
							Vector2 pC = transform.TransformPoint(circle.offset);
							overlapGround = Physics2D.OverlapCircle(pC, circle.radius, defaultTerrainLayerMask);
						}
					}
				}
			}

			// If embedded in terrain, colliders stay off and input stays blocked until
			// WaitNoTerrainCol finds clear space; otherwise colliders turn on at once.
			if (overlapGround != null)
			{
				canInputControl = false;
				coroutineScheduler.StartCoroutine(WaitNoTerrainCol());
			}
			else
			{
				foreach (Collider2D col in cols)
				{
					col.enabled = true;
				}
			}

			externalForce = Vector2.zero;
			externalForceTimer.Stop();
			state = State.Idle;
			canUpdate = true;
		}
    }

    /// <summary>
    /// Each tick retests every box and circle collider, including triggers, against terrain. When
    /// nothing overlaps it enables all colliders and input, which also ends the loop.
    /// </summary>
    IEnumerator WaitNoTerrainCol()
    {
        while(!canInputControl)
        {
            Collider2D[] cols = GetComponents<Collider2D>();
            Collider2D groundOverlap = null;
            for(int i = 0; i < cols.Length && groundOverlap == null; i++)
            {
                BoxCollider2D box = cols[i] as BoxCollider2D;
                if(box != null)
                {
                    Vector2 pA = transform.TransformPoint(box.offset - 0.4f * box.size);
                    Vector2 pB = transform.TransformPoint(box.offset + 0.4f * box.size);
                    groundOverlap = Physics2D.OverlapArea(pA, pB, defaultTerrainLayerMask);
                }
                else
                {
                    CircleCollider2D circle = cols[i] as CircleCollider2D;
                    if(circle != null)
                    {
                        Vector2 pC = transform.TransformPoint(circle.offset);
                        groundOverlap = Physics2D.OverlapCircle(pC, circle.radius, defaultTerrainLayerMask);
                    }
                }
            }

            if(groundOverlap != null)
            {
                yield return 0;
            }
            else
            {
                foreach(Collider2D col in cols)
                {
                    col.enabled = true;
                }
                canInputControl = true;
            }
        }
    }
}
