/*
 * Flies a 2D lander rigidbody under custom gravity, driven by touch input. Update reads the touch
 * areas into throttle flags, drives the engine trail, sound and camera, and rebuilds `gravity` and
 * `gravityDir`, either from the highest-priority LocalGravity volumes under the lander or from a
 * remembered default volume. FixedUpdate finds the ground with a linecast and two downward rays,
 * then applies the speed cap, thrust, gravity, sideways damping, ground sticking and parenting,
 * and landing-on-enemy damage. Flags, `groundCollider` and several timers are the state the two
 * loops share. Messenger events and the Interact touch area hand control to and from another
 * object, making this body kinematic and frozen while it is controlled itself.
 */
using UnityEngine;

public class LanderControl : MonoBehaviour
{
    /// <summary>
    /// The velocity magnitude is capped at maxSpeedLimit * maxSpeedFactor on every physics step;
    /// maxSpeedFactor also scales every thrust force.
    /// </summary>
    public float maxSpeedLimit = 10f;
    public float inertiaFactor = 1f;
    public float throttleForce = 100f;
    public float maxSpeedFactor = 1f;
    /// <summary>
    /// Restarted when thrust input lifts the lander off the ground. FixedUpdate ignores ground
    /// contact for its first 0.3 s, and Update keeps the ground reference for its first 0.1 s.
    /// </summary>
    public Timer throttleTimer = new Timer();
    [HideInInspector]
    public bool throttle;
    [HideInInspector]
    public bool throttleLeft;
    [HideInInspector]
    public bool throttleRight;
    [HideInInspector]
    public bool orientToGravity;
    public AnimationCurve throttleForceBySpeed;

    /// <summary>
    /// Only element 0 is read, cast to CircleCollider2D, for its radius and offset when resting the
    /// body on sloped ground.
    /// </summary>
    public Collider2D[] bodyColliders;

    /// <summary>
    /// While another object is controlled, Update writes its distance and track offset; it is added
    /// and removed through the camera-modifier broadcasts.
    /// </summary>
    public CameraModifierValue cameraModifier;

    private Rigidbody2D rigidBody2D;

    Vector2 inputDirection = Vector2.zero;

    private UITouchArea[] touchArea;
    private UITouchInteract touchInteract;

    private bool inputThrottle;
    private bool inputThrottleLeft;
    private bool inputThrottleRight;
    private bool inputRequestControl;

    /// <summary>
    /// Grows by the step time while main thrust fires and drops to 0 otherwise, so thrust fades in
    /// over one second of continuous burn.
    /// </summary>
    private float throttleGauge;
    private bool inputOrientToGravity;

    private PlayerHealth playerHealth;

    /// <summary>
    /// Reused for every landing hit: the sender is this object and the amount is 10, and Reset is
    /// called before each send.
    /// </summary>
    private DamageEvent damageEvent = new DamageEvent();

    /// <summary>
    /// When false, Update and FixedUpdate return at once. Only the coroutine scheduler keeps
    /// ticking.
    /// </summary>
    private bool canUpdate = true;
    /// <summary>
    /// False between a level load or edit starting and the level becoming playable. It blocks
    /// parenting to ground and accepting external control.
    /// </summary>
    private bool canParent = true;

    private bool canInputControl = true;
    private float airControlFactor = 1f;

    private Transform groundCheck;
    /// <summary>
    /// Acceleration added as a force each physics step unless thrust is firing. gravityDir is its
    /// unit direction, or zero when no gravity applies.
    /// </summary>
    private Vector2 gravity;
    [HideInInspector]
    public Vector2 gravityDir;
    public float gravityForce = 60f;
    [HideInInspector]
    public Vector2 externalForce;

    Vector2 throttleDir;
    [HideInInspector]
    public World world;
    private ParticleSystem trail;

    AudioEmitter landerAudio;

    private Timer externalForceTimer = new Timer();

    private float clampHorizontalVelocityFactor = 1f;

    /// <summary>
    /// Reusable buffer of five entries, refilled each frame with the overlapping volumes that share
    /// the highest priority. Only the first localGravityInfosCount entries are valid.
    /// </summary>
    private LocalGravityInfo[] localGravityInfos = new LocalGravityInfo[] { new LocalGravityInfo(), new LocalGravityInfo(), new LocalGravityInfo(), new LocalGravityInfo(), new LocalGravityInfo() };
    private int localGravityInfosCount = 0;
    /// <summary>
    /// The nearest volume last seen while inside one. It keeps gravity acting after the lander
    /// leaves every volume.
    /// </summary>
    private LocalGravity localGravityDefault;
    private LocalGravity localGravityCandidate;
    private Vector2 localGravityDefaultDir;
    private Vector2 localGravityCandidateDir;

    /// <summary>
    /// Rewritten by every FixedUpdate. Update sets it to null when thrust starts, so ground checks
    /// until the next physics step treat the lander as airborne.
    /// </summary>
    private Collider2D groundCollider;
    /// <summary>
    /// True when the ground came from the short groundCheck linecast rather than the wider fallback
    /// rays.
    /// </summary>
    private bool groundCheckCollider;
    private Vector2 groundPosition = Vector2.zero;
    private Timer groundTimer = new Timer();
    private bool groundOrient;
    /// <summary>
    /// Set after 0.3 s of ground contact with no side thrust and no recent external force. While
    /// set, the lander follows moving non-kinematic ground.
    /// </summary>
    private bool stickToGround;
    private Timer localGravityDefaultTimer = new Timer();
    private Timer localGravityOrientTimer = new Timer();

    private bool localGravityOrient = false;
    private float localGravityDistance = 0f;

    LocalGravity[] localGravityWorlds = new LocalGravity[5];

    private int defaultTerrainLayerMask;

    /// <summary>
    /// Set by OnTriggerStay2D and cleared at the end of each FixedUpdate, so it stays true only
    /// while the trigger callbacks keep reporting water.
    /// </summary>
    private bool inWater;
    private float waterDepth;

    private float cameraDefaultDistance = 100f;
    private float cameraTrackFactor;
    private bool cameraTrackEnabled;

    /// <summary>
    /// Offered by RequestControl and consumed, then cleared, by the next UpdateInput.
    /// </summary>
    private GameObject externalRequested;
    private GameObject externalControled;

    Vector2 postFixedUpdateVelocity = Vector2.zero;

    /// <summary>
    /// The lander's position in the ground collider's local space and in world space, recorded each
    /// grounded step. Their difference on the next step gives how far the ground moved.
    /// </summary>
    Vector3 transformLocalPosition = Vector2.zero;
    Vector3 transformGlobalPosition = Vector2.zero;

    /// <summary>
    /// Ticked from Update even when canUpdate is false.
    /// </summary>
    private CoroutineScheduler coroutineScheduler = new CoroutineScheduler();

    private void Awake()
    {
        // Requires the GameManager player, the UIManager touch areas, and child objects named
        // "groundCheck" and "trail" to exist when the component wakes.
        playerHealth = GameManager.Instance.player.GetComponent<PlayerHealth>();
        rigidBody2D = GetComponent<Rigidbody2D>();
        groundCheck = transform.FindChild("groundCheck");
        trail = transform.Find("trail").GetComponent<ParticleSystem>();
        throttleDir = transform.up;
        // Applied once here, so inertiaFactor changes made after Awake have no effect.
        rigidBody2D.inertia *= inertiaFactor;

        // Builds one mask from five layer bits. It is used by every ground cast; += works because
        // each bit is distinct.
        defaultTerrainLayerMask = 1 << 12;
        defaultTerrainLayerMask += (1 << 14);
        defaultTerrainLayerMask += (1 << 24);
        defaultTerrainLayerMask += (1 << 29);
        defaultTerrainLayerMask += (1 << 28);

        damageEvent.damageSender = gameObject;
        damageEvent.damageAmount = 10;
        touchArea = UIManager.Instance.touchArea;
        touchInteract = touchArea[(int)UITouchArea.UIControl.Interact] as UITouchInteract;
        // The distance set in the inspector becomes the base that the camera zoom blends away
        // from.
        cameraDefaultDistance = cameraModifier.distance;
    }

    void Start()
    {
    }

    private void OnEnable()
    {
        // Every listener added here is removed with the same signature in OnDisable.
        Messenger.AddListener(gameObject, "LoadLevel", OnLoadLevel);
        Messenger.AddListener(gameObject, "AdditiveLevelWasLoaded", OnAdditiveLevelWasLoaded);
        Messenger.AddListener(gameObject, "EditLevel", OnEditLevel);
        Messenger.AddListener(gameObject, "PlayTestLevel", OnPlayTestLevel);
        Messenger.AddListener<GameObject, bool>(gameObject, "ExternalControl", OnExternalControl);
        Messenger.AddListener(gameObject, "Resurect", OnResurect);
        Messenger.AddListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
        Messenger.AddListener<Vector2>(gameObject, "GetLocalGravity", OnGetLocalGravity);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "LoadLevel", OnLoadLevel);
        Messenger.RemoveListener(gameObject, "AdditiveLevelWasLoaded", OnAdditiveLevelWasLoaded);
        Messenger.RemoveListener(gameObject, "EditLevel", OnEditLevel);
        Messenger.RemoveListener(gameObject, "PlayTestLevel", OnPlayTestLevel);
        Messenger.RemoveListener<GameObject, bool>(gameObject, "ExternalControl", OnExternalControl);
        Messenger.RemoveListener(gameObject, "Resurect", OnResurect);
        Messenger.RemoveListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
        Messenger.RemoveListener<Vector2>(gameObject, "GetLocalGravity", OnGetLocalGravity);
    }

    private void OnLoadLevel()
    {
        // Detaches from any parent so the lander is not left attached to an object of the level
        // being replaced. Parenting stays blocked until a load-complete or play-test event.
        transform.parent = null;
        canParent = false;
        if (externalControled != null)
        {
            // The controlled object is released unless the load is additive.
            if (GameManager.Instance == null || !GameManager.Instance.isLoadedLevelAdditive)
                ResetExternalControled();
        }
    }

    private void OnLevelWasLoaded(int level)
    {
        canParent = true;
    }

    private void OnAdditiveLevelWasLoaded()
    {
        canParent = true;
    }

    private void OnEditLevel()
    {
        transform.parent = null;
        canParent = false;
    }

    private void OnPlayTestLevel()
    {
        canParent = true;
    }

    private void Update()
    {
        // Ticked before the canUpdate check, so scheduled coroutines run even while the lander is
        // frozen.
        coroutineScheduler.UpdateAllCoroutines(Time.frameCount, Time.time);
 
        if (!canUpdate)
        {
            return;
        }

        UpdateInput();
        UpdateGravity();

        // True while thrust is running and the velocity points against gravity, that is while the
        // lander is climbing. The grounded branch is then skipped.
        bool throttlePhase = false;
        if (throttleTimer.running && Vector2.Dot(gravityDir, rigidBody2D.velocity) < 0f)
        {
            throttlePhase = true;
        }
        // A grounded lander that is not climbing turns each thrust input into a take-off. The
        // timer starts only if it is idle, and the ground reference is dropped.
        if (groundCollider && (groundCheckCollider || stickToGround) && !throttlePhase)
        {
            if (inputThrottle)
            {
                if (!throttleTimer.running)
                {
                    throttleTimer.Reset();
                }
                throttle = true;
                groundCollider = null;
            }
            if (inputThrottleLeft)
            {
                if (!throttleTimer.running)
                {
                    throttleTimer.Reset();
                }
                throttleLeft = true;
                groundCollider = null;
            }
            if (inputThrottleRight)
            {
                if (!throttleTimer.running)
                {
                    throttleTimer.Reset();
                }
                throttleRight = true;
                groundCollider = null;
            }
        }
        else
        {
            if (inputThrottle || inputThrottleLeft || inputThrottleRight)
            {
                // In the air, the ground reference is dropped once thrust has run longer than 0.1
                // s; inside the first 0.1 s it is kept.
                if ((!throttleTimer.running && groundCollider == null) ||
                    (throttleTimer.running && throttleTimer.elapsed > 0.1f))
                {
                    groundCollider = null;
                }
                throttle = inputThrottle;
                throttleLeft = inputThrottleLeft;
                throttleRight = inputThrottleRight;
            }

            // Orientation is only honoured outside the grounded branch; UpdateInput also sets it
            // only when no ground is found.
            if (inputOrientToGravity)
            {
                orientToGravity = true;
            }
        }

        if (inputThrottle || inputThrottleLeft || inputThrottleRight || orientToGravity)
        {
            // The trail and engine sound change only when the emission state flips. The old
            // emitter is stopped before playing so only one engine sound runs.
            if (!trail.enableEmission)
            {
                AudioManager.Instance.Stop(landerAudio);
                landerAudio = AudioManager.Instance.Play("LANDER", gameObject);
                trail.enableEmission = true;
            }
        }
        else
        {
            if (trail.enableEmission)
            {
                AudioManager.Instance.Stop(landerAudio);
                trail.enableEmission = false;
            }
        }

        if (externalControled != null)
        {
            if (cameraTrackEnabled)
            {
                // Tracking turns on the first time the lander is beyond 100 units from the origin
                // (squared 10000). After that the factor rises at 0.6 per second while within 100
                // units and falls while beyond, so a full blend takes about 1.7 s.
                if (transform.position.sqrMagnitude < 10000f)
                {
                    cameraTrackFactor = Mathf.Min(cameraTrackFactor + 0.6f * Time.deltaTime, 1f);
                }
                else
                {
                    cameraTrackFactor = Mathf.Max(cameraTrackFactor - 0.6f * Time.deltaTime, 0f);
                }
            }
            else
            {
                cameraTrackFactor = Mathf.Max(cameraTrackFactor - 0.6f * Time.deltaTime, 0f);
                if (transform.position.sqrMagnitude > 10000f)
                {
                    cameraTrackEnabled = true;
                }
            }

            cameraModifier.distance = Mathf.Lerp(cameraDefaultDistance, 150f, cameraTrackFactor);

            // The camera target is blended in WorldManager's local space. Beyond sqrt(1000) ≈ 31.6
            // units it is pulled 31.6 units back toward the centre. For a local position of
            // (50,0,0), containedOffset is (18.4,0,0), so at factor 1 the offset is -31.6 along x.
            // Within 31.6 units containedOffset is zero and the camera centres on the world.
            Vector3 localWorldCameraPosition = WorldManager.Instance.transform.InverseTransformPoint(transform.position);
            Vector3 containedOffset = Vector3.zero;
            if (localWorldCameraPosition.sqrMagnitude > 1000f)
            {
                containedOffset = localWorldCameraPosition;
                float localLength = MathHelper.Vector3GetMagnitudeAndNormalize(ref containedOffset);
                containedOffset = (localLength - Mathf.Sqrt(1000f)) * containedOffset;
            }
            Vector3 currentWorldCameraPosition = WorldManager.Instance.transform.TransformPoint(Vector3.Lerp(localWorldCameraPosition, containedOffset, cameraTrackFactor));
            cameraModifier.trackTargetOffset = currentWorldCameraPosition - transform.position;
        }
        else
        {
            // Not controlling anything resets tracking, so the next control session starts from
            // the default view.
            cameraTrackFactor = 0f;
            cameraTrackEnabled = false;
        }
    }

    private void FixedUpdate()
    {
        if (!canUpdate)
        {
            return;
        }

        groundPosition = Vector2.zero;

        Vector2 position = transform.position;
        Collider2D oldGroundCollider = groundCollider;

        // Direct contact test from the centre to the groundCheck child. A hit here is the
        // preferred ground.
        RaycastHit2D hit = PhysicsHelper.Linecast2D(transform.position, groundCheck.position, defaultTerrainLayerMask);
        groundCollider = hit.collider;

        RaycastHit2D doubleHit1, doubleHit2;
        Vector2 hitNormal = Vector2.zero;
        Vector2 hitPoint = Vector2.zero;
        Vector3 castDir = -transform.up;
        // Casts along the lander's down, switching to gravity's direction when the two are within
        // about 45° (dot above 0.7).
        if (Vector3.Dot(castDir, gravityDir) > 0.7f)
        {
            castDir = gravityDir;
        }
        Vector2 castOffset = 0.5f * Vector2.one;
        PhysicsHelper.DoubleRaycastDown(transform.position, castDir, 3f, castOffset, defaultTerrainLayerMask, out doubleHit1, out doubleHit2);
        // Fallback when the linecast misses. The first ray counts only within 2 units; the second
        // counts if it is closer than whatever was accepted. For example, hit1 at 2.5 is rejected
        // but hit2 at 2.5 is then taken, and hit1 at 1.5 beats hit2 at 2.5.
        if (!groundCollider)
        {
            float groundDistance = float.PositiveInfinity;
            if (doubleHit1 && doubleHit1.distance < 2f)
            {
                groundCollider = doubleHit1.collider;
                groundDistance = doubleHit1.distance;
                hitNormal = doubleHit1.normal;
                hitPoint = doubleHit1.point;
            }
            if (doubleHit2 && doubleHit2.distance < groundDistance)
            {
                groundCollider = doubleHit2.collider;
                groundDistance = doubleHit2.distance;
                hitNormal = doubleHit2.normal;
                hitPoint = doubleHit2.point;
            }

            if (groundCollider != null)
            {
                // Ground position is where the surface line (through the hit, perpendicular to the
                // normal) crosses the cast line from the centre. If they do not meet, it is the
                // centre moved along the cast by the distance minus 0.5.
                if (!(MathHelper.Vector2GetLineIntersectionPoint(hitPoint, hitPoint + MathHelper.Vector2GetLeftPerp(hitNormal), transform.position, transform.position + castDir, out groundPosition)))
                {
                    groundPosition = transform.position + castDir * (groundDistance - castOffset.y);
                }
            }
            groundCheckCollider = false;
        }
        else
        {
            groundCheckCollider = true;
            groundPosition = hit.point;
        }

        bool colliderChanged = groundCollider != oldGroundCollider;

        localGravityOrientTimer.Stop();
        if (orientToGravity)
        {
            Vector3 gravityUp = -gravityDir;
            rigidBody2D.AddTorque(300f * Mathf.Clamp(MathHelper.Vector3GetAngle(transform.up, gravityUp, Vector3.forward), -2f, 2f));
        }

        bool throttleTime = false;
        // In the first 0.3 s of thrust, ground and water are ignored so the lander can leave the
        // surface without being re-attached.
        if (throttleTimer.running && throttleTimer.elapsed < 0.3f)
        {
            throttleTime = true;
        }
        if ((inWater || groundCollider) && !throttleTime)
        {
            throttleTimer.Stop();

            if (groundCollider)
            {
                if (!groundTimer.running)
                {
                    groundTimer.Reset();
                }

                // Non-kinematic ground is followed by moving the transform by how far the recorded
                // anchor moved, and only when the collider is unchanged. Static or kinematic
                // ground is followed by parenting instead.
                Rigidbody2D groundRigidbody2D = groundCollider.GetComponent<Rigidbody2D>();
                if (groundRigidbody2D != null && !groundRigidbody2D.isKinematic)
                {
                    if (!colliderChanged)
                    {
                        if (stickToGround)
                        {
                            Vector3 transformMove = groundCollider.transform.TransformPoint(transformLocalPosition) - transformGlobalPosition;
                            Debug.DrawRay(transform.position - transform.right, transformMove * 20f, Color.yellow);
                            transform.position += transformMove;
                        }
                    }
                }
                else
                {
                    if (canParent && transform.parent != groundCollider.transform)
                    {
                        transform.parent = groundCollider.transform;
                    }
                }
                // Records the anchor after any move so the next step measures only the ground's
                // own motion.
                transformGlobalPosition = transform.position;
                transformLocalPosition = groundCollider.transform.InverseTransformPoint(transformGlobalPosition);
            }
            else
            {
                colliderChanged = true;
            }
        }
        else
        {
            groundTimer.Stop();
            // Airborne or thrusting, the lander is always unparented.
            transform.parent = null;

            // When falling along gravity faster than 0.5, the first enemy under the feet with
            // health above zero takes damage. The break limits hits to one enemy per step.
            if (Vector2.Dot(gravityDir, rigidBody2D.velocity) > 0.5f)
            {
                Collider2D[] enemyColliders = Physics2D.OverlapCircleAll(groundCheck.position + transform.up * 0.3f, 0.5f, LayerMask.GetMask("Enemies"));
                foreach (Collider2D enemyCollider in enemyColliders)
                {
                    if (enemyCollider.CompareTag("Enemy"))
                    {
                        ICharacterControl enemyHealth = enemyCollider.gameObject.GetComponent<ICharacterControl>();
                        if (enemyHealth.GetHealth() > 0)
                        {
                            damageEvent.Reset();
                            Messenger.Send<DamageEvent>(enemyCollider.gameObject, "Damage", damageEvent);
                            break;
                        }
                    }
                }
            }
        }

        Vector2 force = Vector2.zero;

        // The normalized velocity is reused as the capped velocity. Example: cap 10 and velocity
        // (12,16), magnitude 20, gives (6,8).
        Vector2 velocity = rigidBody2D.velocity;
        float magnitude = MathHelper.Vector2GetMagnitudeAndNormalize(ref velocity);
        if (magnitude > maxSpeedLimit * maxSpeedFactor)
        {
            rigidBody2D.velocity = velocity * maxSpeedLimit * maxSpeedFactor;
        }

        throttleDir = transform.up;

        bool orientThrottle = false;
        // While orienting and falling faster than 5 units/s along gravity, main thrust fires by
        // itself to brake the fall.
        if (orientToGravity && Vector2.Dot(rigidBody2D.velocity, gravityDir) > 5f)
        {
            orientThrottle = true;
        }

        if (throttle || orientThrottle)
        {
            float localThrottleForce = throttleForce * maxSpeedFactor;
            // Main thrust is bounded by half and full localThrottleForce, chosen from the ratio of
            // the current gravity strength to gravityForce.
            float gravityThrottleForce = MathHelper.RatioToRange(gravity.magnitude / gravityForce, 0.5f * localThrottleForce, localThrottleForce);

            throttleGauge = Mathf.Min(throttleGauge + Time.deltaTime, 1f);

            // Side thrust is 70% of thrust, pushed at a point one unit beside the centre so it
            // also turns the lander. The main thrust loses the same amount, never going below
            // zero. Example: 100 thrust gives side 70 and at most 30 main.
            float sideThrottleForce = localThrottleForce * 0.7f;
            if (throttleLeft)
            {
                rigidBody2D.AddForceAtPosition(sideThrottleForce * throttleDir, position + MathHelper.Vector2GetRightPerp(throttleDir));
                gravityThrottleForce = Mathf.Max(gravityThrottleForce - sideThrottleForce, 0f);
            }
            else if (throttleRight)
            {
                rigidBody2D.AddForceAtPosition(sideThrottleForce * throttleDir, position - MathHelper.Vector2GetRightPerp(throttleDir));
                gravityThrottleForce = Mathf.Max(gravityThrottleForce - sideThrottleForce, 0f);
            }

            rigidBody2D.AddForce(throttleGauge * gravityThrottleForce * throttleDir);
        }
        else
        {
            throttleGauge = 0f;

            if (throttleLeft || throttleRight)
            {
                // Without main thrust, side input only rotates the lander by a fixed ±200 torque.
                rigidBody2D.AddTorque(throttleLeft ? 200f : -200f);
            }
        }

        // Gravity is left out while thrusting, so thrust replaces gravity instead of fighting it.
        if (!throttle && !orientThrottle)
        {
            force += gravity;
        }

        if (externalForce.sqrMagnitude > 0f)
        {
            force += externalForce;
            externalForce = Vector2.zero;
            externalForceTimer.Reset();
        }

        bool externalForceTime = externalForceTimer.running && externalForceTimer.elapsed < 0.2f;

        // Sticking is cancelled at once by leaving the ground, side thrust or a recent external
        // force, but only set after 0.3 s of steady contact.
        if (!groundCollider || throttleLeft || throttleRight || externalForceTime)
        {
            stickToGround = false;
        }
        else
        {
            if (groundTimer.running && groundTimer.elapsed > 0.3f)
            {
                stickToGround = true;
            }
        }

        // perpValue is the negated sideways speed across gravity, so adding a fraction of it along
        // perpDir removes that fraction of the slide. At and above 0.5 units/s, 20% is removed per
        // step: a slide of 2 becomes 1.6. Below 0.5, the fraction comes from the squared ratio
        // with bounds 1 and 0.2, meeting the flat 0.2 at the threshold.
        Vector2 perpDir = new Vector2(gravityDir.y, -gravityDir.x);
        float perpValue = -Vector2.Dot(rigidBody2D.velocity, perpDir);
        if (groundCollider)
        {
            if (Mathf.Abs(perpValue) < 0.5f)
            {
                float lerpFactor = perpValue / 0.5f;
                lerpFactor *= lerpFactor;
                perpValue = MathHelper.RatioToRange(lerpFactor, 1f, 0.2f) * perpValue;
            }
            else
            {
                perpValue = 0.2f * perpValue;
            }
            rigidBody2D.velocity = rigidBody2D.velocity + perpValue * perpDir;

            if (canInputControl && playerHealth.health > 0)
            {
                float dotWithGravity = Vector2.Dot(rigidBody2D.velocity, gravityDir);
                // Only when moving with gravity or still, and only for a live, controllable
                // lander, is gravity cancelled so it rests.
                if (dotWithGravity >= 0f)
                {
                    float compensateFactor = 1f;
                    if (groundCheckCollider)
                    {
                        force -= gravity * compensateFactor;
                    }
                    else
                    {
                        // On the fallback rays, the body only settles on slopes whose normal is
                        // within about 49° of up (dot above 0.65).
                        float groundNormalDot = Vector2.Dot(hitNormal, -gravityDir);
                        if (groundNormalDot > 0.65f)
                        {
                            CircleCollider2D circleCollider = bodyColliders[0] as CircleCollider2D;
                            // The resting centre is one circle radius above the ground along the
                            // normal, projected onto the vertical through groundPosition. d is how
                            // far the current centre is from it along gravity.
                            Vector2 besideCenterPosition = groundPosition + hitNormal * (circleCollider.radius);
                            Vector2 besideCenterLine = MathHelper.Vector2GetLeftPerp(hitNormal);
                            if (MathHelper.Vector2GetLineIntersectionPoint(groundPosition, groundPosition + gravityDir, besideCenterPosition, besideCenterPosition + besideCenterLine, out besideCenterPosition))
                            {
                                float d = Vector2.Dot((besideCenterPosition - position), gravityDir);
                                d += circleCollider.offset.y;
                                // If this step's travel along gravity would pass the resting
                                // point, gravity is cancelled, the falling speed is reduced by the
                                // slope factor and the body is moved halfway there. Example: speed
                                // 3, step 0.02 and flat ground give travel 0.06 > d 0.04, so the
                                // speed goes to zero and the body moves 0.02.
                                if ((dotWithGravity * Time.deltaTime) > d)
                                {
                                    force -= gravity * compensateFactor;
                                    rigidBody2D.velocity = rigidBody2D.velocity - (groundNormalDot * dotWithGravity) * gravityDir;
                                    rigidBody2D.position = rigidBody2D.position + 0.5f * (groundNormalDot * d) * gravityDir;
                                }
                                else if (Mathf.Abs(d) < 0.01f)
                                {
                                    force -= gravity * compensateFactor;
                                }
                            }
                        }
                    }
                }
            }
        }

        // All remaining forces are applied together once per step.
        rigidBody2D.AddForce(force);
        postFixedUpdateVelocity = rigidBody2D.velocity + force * Time.deltaTime;

        // Cleared after use so the next trigger callbacks must report water again.
        inWater = false;
    }

    void OnTriggerStay2D(Collider2D other)
    {
        // Runs for each overlapping trigger during the physics step. Only objects tagged Water set
        // the flag, and depth is read only when a Wave component is present.
        if (other.transform.tag == "Water")
        {
            inWater = true;
            waterDepth = 0f;
            Wave wave = other.GetComponent<Wave>();
            if (wave != null)
            {
                waterDepth = wave.getWaveDepth(transform.position);
            }
        }
    }

    void UpdateInput()
    {
        // Every flag starts false each frame, so a dead or non-controllable lander produces no
        // thrust.
        throttle = false;
        throttleLeft = false;
        throttleRight = false;
        orientToGravity = false;
        inputThrottle = false;
        inputThrottleLeft = false;
        inputThrottleRight = false;
        inputOrientToGravity = false;
        if (canInputControl && playerHealth.health > 0)
        {

            inputDirection = Vector2.zero;

            if (touchArea[(int)UITouchArea.UIControl.MoveLeft].Touched())
            {
                inputDirection.x += -1f;
            }
            if (touchArea[(int)UITouchArea.UIControl.MoveRight].Touched())
            {
                inputDirection.x += 1f;
            }

            inputRequestControl = false;
            // Enter and exit are only offered on the ground or in water. While controlling, the
            // Interact area offers ExitLander; releasing that action resets the spawn world system
            // and releases control.
            if (groundCollider || inWater)
            {
                if (externalControled != null)
                {
                    touchInteract.RequestAction(UITouchAction.TouchActionId.ExitLander);
                }

                if (touchInteract.TouchedUp())
                {
                    if (externalControled != null)
                    {
                        if (touchInteract.TouchActionId == UITouchAction.TouchActionId.ExitLander)
                        {
                            UniverseManager.Instance.ResetSpawnWorldSystem();
                            ResetExternalControled();
                        }
                    }
                    else if (touchInteract.TouchActionId == UITouchAction.TouchActionId.EnterLander)
                    {
                        inputRequestControl = true;
                    }
                }
            }

            if (externalControled != null)
            {
                // Thrust inputs exist only while controlling something. Orientation maps to the
                // ThrowBubble area and is ignored on the ground.
                inputThrottle = touchArea[(int)UITouchArea.UIControl.Jump].Touched();
                inputThrottleLeft = touchArea[(int)UITouchArea.UIControl.MoveLeft].Touched();
                inputThrottleRight = touchArea[(int)UITouchArea.UIControl.MoveRight].Touched();
                inputOrientToGravity = (groundCollider == null) && touchArea[(int)UITouchArea.UIControl.ThrowBubble].Touched();
            }

            // RequestControl must set this again before each UpdateInput to keep the offer alive.
            // A release on EnterLander takes control, otherwise the action is offered.
            // SetExternalControled must run before the field is cleared because it sends to this
            // field.
            if (externalRequested != null)
            {
                if (inputRequestControl)
                {
                    SetExternalControled(externalRequested);
                }
                else
                {
                    touchInteract.RequestAction(UITouchAction.TouchActionId.EnterLander);
                }
                externalRequested = null;
            }
        }
        else
        {
            inputDirection = Vector2.zero;
        }
    }

    void UpdateGravity()
    {
        localGravityInfosCount = 0;
        int maxPriority = -1;

        // Keeps only the highest-priority volumes covering the centre, with ties appended. Order
        // matters: priorities 2, 2, 1 keep two entries, and 1 followed by 2 discards the 1.
        Collider2D[] gravityColliders = Physics2D.OverlapPointAll(transform.position, 1 << LayerMask.NameToLayer("LocalGravity"));
        foreach (Collider2D collider in gravityColliders)
        {
            LocalGravity localGravity = collider.GetComponent<LocalGravity>();
            if (localGravity != null)
            {
                if (localGravity.priority > maxPriority)
                {
                    localGravityInfosCount = 0;
                    localGravityInfos[localGravityInfosCount].localGravity = localGravity;
                    ++localGravityInfosCount;

                    maxPriority = localGravity.priority;
                }
                else if (localGravity.priority == maxPriority)
                {
                    localGravityInfos[localGravityInfosCount].localGravity = localGravity;
                    ++localGravityInfosCount;
                }
            }
        }

        groundOrient = true;
        localGravityOrient = false;
        // Zero direction is the fallback when nothing below sets it; with no default volume it
        // leaves gravity at zero.
        gravityDir = Vector2.zero;
        if (localGravityInfosCount > 0)
        {
            gravity = Vector2.zero;
            Vector2 position = transform.position;

            int nearestLocalGravityIndex = -1;
            localGravityDistance = Mathf.Infinity;

            for (int i = 0; i < localGravityInfosCount; i++)
            {
                LocalGravityInfo localGravityInfo = localGravityInfos[i];

                // A zero gravity vector marks a radial volume that pulls toward the nearest point
                // of its parent collider. Strength is min(half bounds diagonal, 10)² /
                // min(0.1·distance², 200). Example: a diagonal of 30 gives 100; at distance 10 the
                // factor is 10, and at 50 it is 0.5.
                if (localGravityInfo.localGravity.gravity == Vector3.zero)
                {
                    Collider2D collider = localGravityInfo.localGravity.transform.parent.GetComponent<Collider2D>();
                    localGravityInfo.nearestPosition = PhysicsHelper.GetNearestColliderPoint(collider, transform.position);
                    gravityDir = localGravityInfo.nearestPosition - position;
                    float gravityDistance = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravityDir);

                    float gravityFactor = Mathf.Min(collider.bounds.size.magnitude * 0.5f, 10f);
                    gravityFactor *= gravityFactor;
                    float planetMassFactor = gravityFactor / Mathf.Min(0.1f * gravityDistance * gravityDistance, 200f);
                    gravity += planetMassFactor * gravityForce * gravityDir;

                    if (gravityDistance < localGravityDistance)
                    {
                        localGravityDistance = gravityDistance;
                        groundPosition = localGravityInfo.nearestPosition;
                        nearestLocalGravityIndex = i;
                    }
                }
                else
                {
                    // A directional volume has a fixed world-space pull. Its index becomes the
                    // nearest one whatever its distance, so a later directional entry replaces an
                    // earlier one.
                    gravityDir = localGravityInfo.localGravity.transform.TransformVector(localGravityInfo.localGravity.gravity);
                    gravity += gravityForce * gravityDir;

                    Collider2D collider = localGravityInfo.localGravity.transform.parent.GetComponent<Collider2D>();
                    float currentLocalGravityDistance;
                    Vector2 currentNormal;
                    Vector2 currentPosition;
                    if (PhysicsHelper.GetRayIntersectionColliderPoint(collider, transform.position, gravityDir, out currentLocalGravityDistance, out currentPosition, out currentNormal))
                    {
                        localGravityInfo.nearestPosition = currentPosition;
                        if (currentLocalGravityDistance < localGravityDistance)
                        {
                            localGravityDistance = currentLocalGravityDistance;
                            groundPosition = localGravityInfo.nearestPosition;
                        }
                    }
                    nearestLocalGravityIndex = i;
                }
            }

            // The summed pull is normalized, then its strength is averaged over the volume count
            // and clamped between 30% and 100% of gravityForce. Example: two radial pulls of 60
            // along one direction, with gravityForce 60, stay at 60.
            float finalGravity = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravity);
            gravityDir = gravity;
            finalGravity = Mathf.Clamp(finalGravity / localGravityInfosCount, 0.3f * gravityForce, gravityForce);
            gravity *= finalGravity;

            // The nearest volume becomes the default used after leaving all volumes.
            if (nearestLocalGravityIndex != -1)
            {
                LocalGravityInfo localGravityInfo = localGravityInfos[nearestLocalGravityIndex];
                if (localGravityInfo.localGravity.gravity == Vector3.zero)
                {
                    groundPosition = localGravityInfo.nearestPosition;

                    Vector2 localGravityDefaultCandidateDir = localGravityInfo.nearestPosition - position;

                    localGravityCandidate = localGravityInfo.localGravity;
                    localGravityCandidateDir = localGravityDefaultCandidateDir;
                    if (localGravityCandidate != localGravityDefault)
                    {
                        localGravityDefault = localGravityCandidate;
                        localGravityDefaultDir = localGravityCandidateDir;
                    }
                    else
                    {
                        localGravityDefaultDir = localGravityCandidateDir;
                    }
                }
                else
                {
                    localGravityCandidate = localGravityInfo.localGravity;
                    localGravityCandidateDir = gravityDir;

                    localGravityDefault = localGravityCandidate;
                    localGravityDefaultDir = localGravityCandidateDir;

                    groundOrient = false;
                }
            }

            // Stopped so the blend timer starts again from zero the next time the lander leaves
            // every volume.
            localGravityDefaultTimer.Stop();
            localGravityOrient = true;
        }
        else
        {
            if (localGravityDefault != null)
            {
                if (!localGravityDefaultTimer.running)
                {
                    localGravityDefaultTimer.Reset();
                }

                // A radial default keeps pulling at no less than 30% of gravityForce, with no
                // upper clamp unless the priority-0 blend below applies.
                if (localGravityDefault.gravity == Vector3.zero)
                {
                    Collider2D parentCollider = localGravityDefault.transform.parent.GetComponent<Collider2D>();
                    groundPosition = PhysicsHelper.GetNearestColliderPoint(parentCollider, transform.position);

                    Vector2 position = transform.position;
                    gravityDir = groundPosition - position;
                    float gravityDistance = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravityDir);

                    float gravityFactor = Mathf.Min(parentCollider.bounds.size.magnitude * 0.5f, 10f);
                    gravityFactor *= gravityFactor;
                    float planetMassFactor = gravityFactor / Mathf.Min(0.1f * gravityDistance * gravityDistance, 200f);
                    gravity = Mathf.Max(planetMassFactor, 0.3f) * gravityForce * gravityDir;

                    Debug.DrawLine(transform.position, groundPosition, Color.Lerp(Color.blue, Color.cyan, localGravityDefaultTimer.elapsed));
                }
                else
                {
                    gravityDir = localGravityDefault.transform.TransformVector(localGravityDefault.gravity);
                    gravity = gravityForce * gravityDir;
                }

                localGravityDefaultDir = gravityDir;

                // For a priority-0 default, other gravity worlds within 50 units are faded in over
                // the first second outside, then the sum is averaged over 1 + their count and
                // clamped like above.
                if (localGravityDefault.priority == 0)
                {
                    int localGravityCount = 0;
                    int worldsCount = WorldManager.Instance.GetNearestLocalGravityWorlds(transform.position, 50f, ref localGravityWorlds);
                    for (int i = 0; i < worldsCount; i++)
                    {
                        if(localGravityWorlds[i] == localGravityDefault)
                        {
                            continue;
                        }

                        Collider2D parentCollider = localGravityWorlds[i].transform.parent.GetComponent<Collider2D>();
                        Vector3 nearestPosition = PhysicsHelper.GetNearestColliderPoint(parentCollider, transform.position);
                        gravityDir = (Vector2)(nearestPosition - transform.position);
                        float gravityDistance = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravityDir);

                        float gravityFactor = Mathf.Min(parentCollider.bounds.size.magnitude * 0.5f, 10f);
                        gravityFactor *= gravityFactor;
                        float planetMassFactor = gravityFactor / Mathf.Min(0.1f * gravityDistance * gravityDistance, 200f);

                        float lerpFactor=Mathf.Min(localGravityDefaultTimer.elapsed, 1f);
                        gravity += lerpFactor * planetMassFactor * gravityForce * gravityDir;
                        ++localGravityCount;

                        Debug.DrawLine(transform.position, nearestPosition, Color.cyan);
                    }

                    float finalGravity = MathHelper.Vector2GetMagnitudeAndNormalize(ref gravity);
                    gravityDir = gravity;
                    finalGravity = Mathf.Clamp(finalGravity / (1 + localGravityCount), 0.3f * gravityForce, gravityForce);
                    gravity *= finalGravity;
                }

                // Beyond 100 units from the default's transform, gravity fades by the squared
                // remaining fraction. At 150 units it is scaled by 0.25, and from 200 units it is
                // zero.
                float defaultGravityDistance = Vector3.Distance(localGravityDefault.transform.position, transform.position);
                const float minGravityDistance = 100f;
                const float maxGravityDistance = 200f;
                if (defaultGravityDistance > minGravityDistance)
                {
                    float ratio = 1 - Mathf.Min((defaultGravityDistance - minGravityDistance) / (maxGravityDistance - minGravityDistance), 1);
                    ratio *= ratio;
                    gravity *= ratio;
                }
            }
            else
            {
                // gravityDir is zero here, so gravity is zero. The first world found within 5000
                // units becomes the default for the next frame.
                gravity = gravityDir * gravityForce;
                int lastWorldsCount = WorldManager.Instance.GetNearestLocalGravityWorlds(transform.position, 5000f, ref localGravityWorlds);
                if (lastWorldsCount > 0)
                {
                    localGravityDefault = localGravityWorlds[0];
                }
            }
        }
    }

    /// <summary>
    /// Only stores the candidate; the next UpdateInput decides whether to take control or offer the
    /// Enter action.
    /// </summary>
    public void RequestControl(Collider2D col)
    {
        externalRequested = col.gameObject;
    }

    public GameObject GetExternalControled()
    {
        return externalControled;
    }

    /// <summary>
    /// Answers the GetLocalGravity message with this frame's gravity direction, which is zero when
    /// none applies.
    /// </summary>
    private Vector2 OnGetLocalGravity()
    {
        return gravityDir;
    }

    public void OnAllowedInScene(bool allowed)
    {
        // Re-enabling restores physics, colliders and input, and drops any pending external force
        // so it is not applied on resume.
        if (allowed)
        {
            rigidBody2D.isKinematic = false;
            canInputControl = true;
            Collider2D[] colliders = GetComponents<Collider2D>();
            foreach (Collider2D collider in colliders)
            {
                collider.enabled = true;
            }
            externalForce = Vector2.zero;
            externalForceTimer.Stop();
            canUpdate = true;
        }
        else
        {
            // Velocity is zeroed before the body turns kinematic, so it does not resume with stale
            // motion.
            rigidBody2D.velocity = Vector2.zero;
            rigidBody2D.isKinematic = true;
            Collider2D[] colliders = GetComponents<Collider2D>();
            foreach (Collider2D collider in colliders)
            {
                collider.enabled = false;
            }
            canInputControl = false;
            canUpdate = false;
        }
    }

    private void OnExternalControl(GameObject controler, bool control)
    {
        if (control)
        {
            // Control is accepted only while parenting is allowed. The lander then sits at the
            // controller's origin, with physics, colliders and updates off.
            if (canParent)
            {
                rigidBody2D.velocity = Vector2.zero;
                rigidBody2D.isKinematic = true;
                transform.parent = controler.transform;
                transform.localPosition = Vector3.zero;
                Collider2D[] colliders = GetComponents<Collider2D>();
                foreach (Collider2D collider in colliders)
                {
                    collider.enabled = false;
                }
                canInputControl = false;
                canUpdate = false;
            }
        }
        else
        {
            // Releasing restores physics without restoring any earlier velocity.
            transform.parent = null;
            rigidBody2D.isKinematic = false;
            canInputControl = true;
            Collider2D[] colliders = GetComponents<Collider2D>();
            foreach (Collider2D collider in colliders)
            {
                collider.enabled = true;
            }
            externalForce = Vector2.zero;
            externalForceTimer.Stop();
            canUpdate = true;
        }
    }

    private void ResetExternalControled()
    {
        // Notifies the controlled object before clearing the reference, because the send needs it.
        Messenger.Broadcast<CameraModifierValue>("RemoveCameraModifier", cameraModifier);
        Messenger.Send<GameObject, bool>(externalControled, "ExternalControl", gameObject, false);
        Messenger.Broadcast<bool>("LanderControl", false);
        externalControled = null;
    }

    private void SetExternalControled(GameObject controled)
    {
        Messenger.Broadcast<CameraModifierValue>("AddCameraModifier", cameraModifier);
        Messenger.Send<GameObject, bool>(externalRequested, "ExternalControl", gameObject, true);
        Messenger.Broadcast<bool>("LanderControl", true);
        externalControled = controled;
    }

    /// <summary>
    /// Brings the lander back as a free, motionless body. gravityScale 0 disables the engine's own
    /// gravity, so only the gravity computed here acts.
    /// </summary>
    private void OnResurect()
    {
        transform.parent = null;
        rigidBody2D.isKinematic = false;
        rigidBody2D.velocity = Vector2.zero;
        rigidBody2D.angularVelocity = 0f;
        rigidBody2D.gravityScale = 0f;
        Collider2D[] colliders = GetComponents<Collider2D>();
        foreach (Collider2D collider in colliders)
        {
            collider.enabled = true;
        }
        externalForce = Vector2.zero;
        externalForceTimer.Stop();
        canUpdate = true;
        canInputControl = true;
    }

    private void OnUniverseOffset(Vector3 offset)
    {
        // Moves with the universe when its origin is shifted, keeping the lander's relative
        // position.
        transform.position += offset;
    }
}
