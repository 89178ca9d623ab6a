/*
 * Drives a 2D enemy with two loops. A state machine built from coroutines sets moveInput and picks
 * the animation, attacks and audio. The physics side works out gravity, ground contact and facing
 * in Update, then turns moveInput and gravity into rigidbody forces in FixedUpdate. NextState
 * finds each state's coroutine by reflection as the state name plus "State" and starts it on a
 * CoroutineScheduler that Update ticks. Each coroutine loops until some code changes state, then
 * calls NextState again. Shared fields such as moveInput, gravityDir, groundCollider,
 * fightTargetLKP and the timers link FightTargetUpdate, the states and physics, while Messenger
 * events carry damage in and out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Its public getters expose health, facing, the remembered zero-gravity volume and the component
/// itself. Everything else runs from Unity callbacks, Messenger events and animation events.
/// </summary>
public class EnemyControl : MonoBehaviour, ICharacterControl
{
    /// <summary>
    /// The integer value goes to the animator's "archetype" parameter in Awake. Update returns
    /// before any movement work for FixedCaterpillar, FixedSpider, FixedChameleon and PiranhaPlant.
    /// Fish and JellyFish steer freely toward pathPosition instead of walking on ground.
    /// </summary>
    public enum Archetype
    {
        Undefined,
        Slug,
        Caterpillar,
        FixedCaterpillar,
        Spider,
        FixedSpider,
        Chameleon,
        FixedChameleon,
        PiranhaPlant,
        Fish,
        JellyFish
    }
    /// <summary>
    /// Each value needs a private instance method named value + "State" that returns IEnumerator,
    /// because NextState looks it up by name. If GetMethod finds no such method it returns null and
    /// Invoke throws. The integer value is also sent to the animator's "state" parameter.
    /// </summary>
    public enum State
    {
        Idle,
        Walk,
        Run,
        Detect,
        Search,
        Attack,
        Dead,
        Climb,
        Stun
    }
    /// <summary>
    /// With Undefined, Awake picks a side at random. Left flips once at start, and Right keeps the
    /// default facingRight of true.
    /// </summary>
    public enum Facing
    {
        Undefined,
        Right,
        Left
    }

    /// <summary>
    /// Scales the drive force in FixedUpdate. With root motion it also caps the size of the
    /// correction force.
    /// </summary>
    public float moveForce = 365f;
    /// <summary>
    /// The walking speed limit. Awake copies it into moveSpeed, and RunState restores it when it
    /// exits.
    /// </summary>
    public float maxSpeed = 2f;
    /// <summary>
    /// When true, FixedUpdate steers the velocity along the ground toward animMoveVelocity, which
    /// comes from the animator's root motion, and ignores moveInput.
    /// </summary>
    public bool useAnimRootMotion = false;

    /// <summary>
    /// OnTakeDamage subtracts each hit's amount. Once health is zero or below, Update calls Death a
    /// single time and FixedUpdate stops applying forces.
    /// </summary>
    public float health = 2f;
    public Sprite deadEnemy;
    public Sprite damagedEnemy;
    public float deathSpinMin = 100f;
    public float deathSpinMax = 200f;
    /// <summary>
    /// Shots per second in the generic Attack branch. At 0 the timed shots are off, while the
    /// "Shoot" animation event still fires.
    /// </summary>
    public float gunFireFrequency = 0f;
    /// <summary>
    /// Minimum number of seconds between two contact hits or stun bumps sent from
    /// OnCollisionStay2D.
    /// </summary>
    public float contactDamageFrequency = .3f;
    /// <summary>
    /// Above zero, hits that land within this many seconds of the last one are ignored and the Slug
    /// stun rules apply. At 0 every hit counts.
    /// </summary>
    public float repeatDamageFrequency = 0f;

    /// <summary>
    /// Optional route. Awake points currentNode and targetNode into it, and UpdatePath follows it
    /// each frame while the enemy is in Walk.
    /// </summary>
    public PathDefinition path;
    /// <summary>
    /// Curve parameter from 0 to 1 on the current Bezier segment. In Awake a start value of 1 or
    /// more skips whole segments: 2.3 skips two and starts the next one at 0.3.
    /// </summary>
    public float pathOffset = 0f;
    /// <summary>
    /// Awake reads index 0, so the array needs at least one element. Only child renderers whose
    /// shared material is materials[0] are kept. Index 1, if present, replaces the material shortly
    /// after death.
    /// </summary>
    public Material[] materials;
    public Facing facing = Facing.Undefined;

    Rigidbody2D rigidBody2D;
    Animator anim;
    /// <summary>
    /// The last root-motion delta divided by deltaTime, in world units per second.
    /// </summary>
    Vector2 animMoveVelocity;
    /// <summary>
    /// Awake stores this rest pose. Turning to face left mirrors it by negating the y angle and the
    /// x position, instead of using a negative scale.
    /// </summary>
    Vector3 animLocalEulerAngles;
    Vector3 animLocalPosition;
    /// <summary>
    /// 0 shows the rest pose (facing right) and 1 shows the mirrored pose (facing left). Update
    /// eases between them, and an immediate Flip jumps straight to the end value.
    /// </summary>
    float animFlipTime;
    /// <summary>
    /// Awake looks up a child named "frontCheck". If it is missing, Find returns null and the
    /// .transform access throws. Its x position is mirrored on each flip, and it is the center of
    /// the melee overlap.
    /// </summary>
    Transform frontCheck;
    bool facingRight = true;
    /// <summary>
    /// Makes Death run only once. It also decides whether releasing external control drops the
    /// body.
    /// </summary>
    bool dead;
    Gun gun;
    /// <summary>
    /// Time since the last shot. Both the timed fire and the "Shoot" animation event reset it.
    /// </summary>
    Timer gunFireTimer = new Timer();
    Timer contactDamageTimer = new Timer();
    Timer lastHitTimer = new Timer();
    Score score;
    /// <summary>
    /// The limit in force now: maxSpeed, or runSpeed during Run. FixedUpdate uses it both in the
    /// force ratio and in the speed cap.
    /// </summary>
    float moveSpeed;

    /// <summary>
    /// The gravity force added every physics step. Its direction is recomputed in Update, while
    /// gravityForce fixes its length.
    /// </summary>
    Vector2 gravity;
    Vector2 gravityDir = -Vector2.up;
    float gravityForce;
    /// <summary>
    /// The collider the enemy stands on or is pulled toward. Update parents the enemy to it, and
    /// while it is null the fall timer runs.
    /// </summary>
    Collider2D groundCollider;
    /// <summary>
    /// Target angle taken from the terrain rays. raycastRotationTime is how many more seconds
    /// FixedUpdate keeps turning toward that angle before it switches to aligning with gravity.
    /// </summary>
    float raycastRotation;
    float raycastRotationTime;
    /// <summary>
    /// Runs while there is no ground. After 10 seconds the enemy is destroyed.
    /// </summary>
    Timer fallTimer = new Timer();
    /// <summary>
    /// While it runs and reads under 1 second, FixedUpdate sets input to zero and damps the
    /// sideways velocity by 10% each step. It stops itself after 1 second.
    /// </summary>
    Timer waitTimer = new Timer();
    bool inWater;

    /// <summary>
    /// Path and point indices from the last nearest-point search on groundCollider. -1 means no
    /// search yet: Update then scans the whole collider, and the spine IK stays off.
    /// </summary>
    int colliderPathId = -1;
    int colliderPointId = -1;
    /// <summary>
    /// The last overlapped volume whose gravity vector is zero, meaning it pulls toward its
    /// parent's collider surface. Update falls back to it when no volume overlaps, and
    /// GetLocalGravity returns it.
    /// </summary>
    LocalGravity localGravityDefault;
    LocalGravity localGravityCurrent;

    /// <summary>
    /// Terrain layers hit by the ground rays and by the line-of-sight rays.
    /// </summary>
    int defaultTerrainLayerMask;
    /// <summary>
    /// Bit 0 (the Default layer) plus the Player layer. The melee overlap in AttackState uses it.
    /// </summary>
    int frontCheckMask = 1;

    /// <summary>
    /// One event object is reused for every outgoing hit, and Reset runs before each send.
    /// </summary>
    DamageEvent damageEvent = new DamageEvent();
    /// <summary>
    /// The sender of the last hit taken. Death checks whether it has the Bullet tag, and taking
    /// external control parents the enemy to it.
    /// </summary>
    GameObject damageSender;

    /// <summary>
    /// The Player collider currently inside this enemy's trigger, which is the candidate for sight
    /// checks. Only one is tracked at a time.
    /// </summary>
    GameObject fightTargetInSightCheck;
    /// <summary>
    /// The last player seen and its last known position (LKP). The LKP timer runs from the moment
    /// sight is lost; Run and Attack treat a position older than 5 seconds as stale.
    /// </summary>
    GameObject fightTargetLKGO;
    Vector2? fightTargetLKP;
    Timer fightTargetLKPTimer = new Timer();
    /// <summary>
    /// Cosine limit of the front view cone. At 0.5 the player must be within about 60 degrees of
    /// forward. RunState lowers it to -1, which accepts nearly every direction.
    /// </summary>
    float fightTargetSightDot = .5f;

    Renderer[] renderers;

    /// <summary>
    /// Update ticks this scheduler once per frame, and it runs only the current state coroutine.
    /// targetNode is the enumerator for the next waypoint, and currentNode is the last one reached.
    /// </summary>
    CoroutineScheduler coroutineScheduler = new CoroutineScheduler();
    Transform currentNode;
    IEnumerator<Transform> targetNode;

    /// <summary>
    /// The point the enemy steers toward. It defaults to the current position, which gives no
    /// direction. Fish and JellyFish use it as their direction of travel.
    /// </summary>
    Vector3 pathPosition;
    /// <summary>
    /// The state coroutines set it every frame: 1 means move forward, 0 means stand. FixedUpdate
    /// gives it a sign from the facing, and Update sets it to zero while the turn animation is
    /// still blending.
    /// </summary>
    float moveInput;
    public State state;
    public Archetype archetype;
    public float idleTime = 2f;
    public float runSpeed = 2f;
    public float attackDistance = 2f;
    public float attackTime = 2f;
    /// <summary>
    /// Extra delay added once to the first idle of the fixed archetypes, then set to zero.
    /// </summary>
    public float synchroTime;
    /// <summary>
    /// Every state coroutine resets it on entry, so it measures time spent in the current state.
    /// </summary>
    Timer stateTimer = new Timer();

    /// <summary>
    /// Index 0 is treated as the tail bone and the last index as the head bone in UpdateSpineIK.
    /// </summary>
    public Transform[] spineIK;
    public SnapSpineIK[] snapSpineIK;
    /// <summary>
    /// The current head-turn rotation. Every frame it eases 20% toward nextOrientationIK, which is
    /// only recomputed on the 10-frame tick.
    /// </summary>
    Quaternion orientationIK;
    Quaternion nextOrientationIK;

    void Awake()
    {
        rigidBody2D = transform.GetComponent<Rigidbody2D>();
        frontCheck = transform.Find("frontCheck").transform;

        anim = GetComponentInChildren<Animator>();
        if (anim != null)
        {
            AnimEventListener animEventListener = anim.GetComponent<AnimEventListener>();
            if (animEventListener != null)
            {
                // The animator's child object forwards root motion and animation events here.
                // Without that listener, useAnimRootMotion and the "Shoot" event have no effect.
                animEventListener.animMoveMethod += OnAnimMove;
                animEventListener.animEventMethod += OnAnimEvent;
            }

            anim.SetInteger("archetype", (int)archetype);

            if (anim != null)
            {
                animLocalEulerAngles = anim.transform.localEulerAngles;
                animLocalPosition = anim.transform.localPosition;
            }
        }

        // Filters the list in place. The index advances only when nothing was removed, so no
        // element is skipped after a RemoveAt.
        List<Renderer> renderersTemp = new List<Renderer>(GetComponentsInChildren<Renderer>());
        for (int rt = 0; rt < renderersTemp.Count; )
        {
            if (renderersTemp[rt].sharedMaterial != materials[0]) { renderersTemp.RemoveAt(rt); } else { rt++; }
        }
        renderers = renderersTemp.ToArray();

        gun = transform.GetComponentInChildren<Gun>();
        if (gun != null)
        {
            gunFireTimer.Reset();
        }

        // Melee and contact hits send this event: 20 damage, with this enemy as the sender.
        damageEvent.damageSender = gameObject;
        damageEvent.damageAmount = 20;

        // Enemies fall at twice scene gravity. gravityForce keeps that length when Update later
        // changes the direction.
        gravity = Physics2D.gravity * 2;
        gravityForce = gravity.magnitude;

        // check collisions with this layers
        defaultTerrainLayerMask = 1 << 12;
        defaultTerrainLayerMask += 1 << 14;
        defaultTerrainLayerMask += 1 << 28;

        // LayerMask.NameToLayer looks up the Player layer by name, and the shift turns it into a
        // bit next to bit 0.
        frontCheckMask = 1 + (1 << LayerMask.NameToLayer("Player"));

        // && binds tighter than ||. This flips when facing is Undefined and Random.Range(0, 2),
        // which returns 0 or 1, gives 1, or whenever facing is Left. The flip is immediate, so the
        // model starts out mirrored.
        if (facing == Facing.Undefined && UnityEngine.Random.Range(0, 2) != 0 || facing == Facing.Left)
        {
            Flip(true);
        }

        if(path != null)
        {
            if (pathOffset != 0)
            {
                // With a nonzero offset the enumerator is walked forward by hand. For Bezier
                // paths, currentNode and targetNode end up as consecutive nodes, and each whole
                // unit of pathOffset moves one segment further, leaving the fraction as the start
                // parameter.
                targetNode = path.GetPathEnumerator(null, true, 1);
                currentNode = targetNode.Current;
                targetNode.MoveNext();
                if (path.pathType == PathDefinition.ePathType.Bezier)
                {
                    currentNode = targetNode.Current;
                    targetNode.MoveNext();
                    while (pathOffset >= 1)
                    {
                        currentNode = targetNode.Current;
                        targetNode.MoveNext();
                        pathOffset--;
                    }
                }
            }
            else
            {
                // With zero offset the enumerator is given the current position. After one
                // MoveNext, currentNode and targetNode.Current are the same node, so UpdatePath
                // first heads for that node.
                targetNode = path.GetPathEnumerator(transform.position, true, 1);
                targetNode.MoveNext();
                currentNode = targetNode.Current;
            }
        }
        pathPosition = transform.position;

        moveSpeed = maxSpeed;
    }

    void Start ()
	{
        // Starts the chain of states from the state set in the inspector. Each state coroutine
        // ends by calling NextState, so this is the only call from outside the states.
        NextState();
    }

    void OnEnable()
    {
        // The listeners are tied to this GameObject and removed in OnDisable, so a disabled enemy
        // ignores damage and external control.
        Messenger.AddListener<DamageEvent>(gameObject, "Damage", OnTakeDamage);
        Messenger.AddListener<GameObject, bool>(gameObject, "ExternalControl", OnExternalControl);
    }
    void OnDisable()
    {
        Messenger.RemoveListener<DamageEvent>(gameObject, "Damage", OnTakeDamage);
        Messenger.RemoveListener<GameObject, bool>(gameObject, "ExternalControl", OnExternalControl);
    }

    void Update()
    {
        bool tickready = true;
        // The heavy work runs once every 30 frames per enemy, spread out by instance id. The uint
        // casts stop a negative id from giving a negative remainder: id -100 becomes 4294967196,
        // whose remainder is 6, so that enemy ticks on frames 6, 36, 66 and so on.
        if ((uint)transform.GetInstanceID() % 30 != (uint)Time.frameCount % 30)
        {
            tickready = false;
        }
        else
        {
            if (health > 0)
            {
                FightTargetUpdate();
            }
        }

        if (fightTargetLKP.HasValue)
        {
            Debug.DrawLine(transform.position, new Vector3(fightTargetLKP.Value.x, fightTargetLKP.Value.y), Color.gray);
        }

        // The states advance before the death check. A dead enemy's DeadState keeps running its
        // material swap while Update returns below.
        coroutineScheduler.UpdateAllCoroutines(Time.frameCount, Time.time);

        // Death runs once. After that Update stops here, and the rigidbody alone moves the body.
        if (health <= 0)
        {
            if (!dead)
            {
                Death();
            }
            return;
        }

        // Stationary archetypes skip gravity, ground parenting and the turn blend, so their
        // animator pose only changes through an immediate Flip.
        if (archetype == Archetype.FixedCaterpillar ||
            archetype == Archetype.FixedSpider ||
            archetype == Archetype.FixedChameleon    ||
            archetype == Archetype.PiranhaPlant)
            return;



        Vector3 colPt = Vector3.zero;
        // The volume lookup runs on ticks, and on every frame while no volume or fallback is known
        // yet.
        if (tickready || localGravityCurrent == null)
        {
            // get the local gravity
            int localGravityPrior = -1;
            localGravityCurrent = null;
            Collider2D[] localGravityColliders = Physics2D.OverlapPointAll(transform.position, 1 << LayerMask.NameToLayer("LocalGravity"));
            foreach (Collider2D gravityCollider in localGravityColliders)
            {
                LocalGravity localGravity = gravityCollider.GetComponent<LocalGravity>();
                if (localGravity != null)
                {
                    if (localGravity.priority > localGravityPrior)
                    {
                        localGravityCurrent = localGravity;
                        localGravityPrior = localGravity.priority;
                    }
                    else if (localGravity.priority == localGravityPrior)
                    {
                        if (localGravity.transform.parent == transform.parent)
                        {
                            localGravityCurrent = localGravity;
                        }
                    }
                }
            }
            // With no overlap the enemy falls back to the last zero-gravity volume, which is still
            // null if none has been seen.
            if (localGravityCurrent == null)
            {
                localGravityCurrent = localGravityDefault;
            }
            else if (localGravityCurrent.gravity == Vector3.zero)
            {
                localGravityDefault = localGravityCurrent;
            }
            // Swimmers skip the terrain ray block below. Their gravity is refreshed by the
            // per-frame block instead.
            if (archetype == Archetype.Fish || archetype == Archetype.JellyFish)
            {
                tickready = false;
            }
        }

        if (tickready && localGravityCurrent != null)
        {
            // doublecast raycast to determine different incline angles
            RaycastHit2D hit;
            RaycastHit2D hit2;
            // Two downward rays 3 units long, half a unit apart, measure the slope under the body.
            // Both must hit to update the rotation target.
            PhysicsHelper.DoubleRaycastDown(transform.position, -transform.up, 3F, 0.5f * Vector2.one, defaultTerrainLayerMask, out hit, out hit2);
            if (hit && hit2)
            {
                // A plain slope gets a short turning window. If a wall is found ahead, the window
                // grows to 0.7 seconds.
                raycastRotationTime = .01f;

                // A ray starting 0.3 below the pivot and perpendicular to the stored gravity
                // searches up to 2 units for a wall. A hit replaces hit2 when facing right and hit
                // when facing left before the terrain angle is computed.
                float radius = 2;
                Vector2 perp = gravity.normalized;
                if (facingRight)
                {
                    RaycastHit2D hit3;
                    Ray2D ray = new Ray2D(transform.position - .3f * transform.up, MathHelper.Vector2GetLeftPerp(perp));
                    hit3 = PhysicsHelper.Raycast2D(ray.origin, ray.direction, radius, defaultTerrainLayerMask, false);
                    if (hit3.collider != null)
                    {
                        hit2 = hit3;
                        raycastRotationTime = .7f;
                    }
                    Debug.DrawRay(ray.origin, ray.direction * radius, Color.magenta);
                }
                else
                {
                    RaycastHit2D hit3;
                    Ray2D ray = new Ray2D(transform.position - .3f * transform.up, MathHelper.Vector2GetRightPerp(perp));
                    hit3 = PhysicsHelper.Raycast2D(ray.origin, ray.direction, radius, defaultTerrainLayerMask, false);
                    if (hit3.collider != null)
                    {
                        hit = hit3;
                        raycastRotationTime = .7f;
                    }
                    Debug.DrawRay(ray.origin, ray.direction * radius, Color.green);
                }


                Vector3 hitPos;
                float hitRot;
                // PositionOnTerrain derives the target angle from the two hits. The first hit's
                // collider becomes the ground.
                PhysicsHelper.PositionOnTerrain(transform, hit, hit2, 1f, 1f, out hitPos, out hitRot);
                raycastRotation = hitRot;
                groundCollider = hit.collider;
            }
            else
            {
                // Without both ground hits, the volume's parent collider counts as ground. This
                // requires the volume object to have a parent.
                groundCollider = localGravityCurrent.transform.parent.GetComponent<Collider2D>();
            }
            // In a zero-gravity volume the pull points at the nearest surface point. The search
            // also caches path and point indices, so later frames can search starting from them.
            if(localGravityCurrent.gravity == Vector3.zero)
            {
                colPt = PhysicsHelper.GetNearestColliderPoint(groundCollider, transform.position, out colliderPathId, out colliderPointId);
                gravityDir = colPt - transform.position;
                gravityDir.Normalize();
                gravity = gravityDir * gravityForce;
            }
            else
            {
                // gravityDir becomes the volume's gravity vector in world space, including the
                // volume transform's rotation and scale.
                gravityDir = localGravityCurrent.transform.TransformVector(localGravityCurrent.gravity);
                gravity = gravityForce * gravityDir;

                gravity = -Vector3.up * gravityForce;
            }
        }

        // Between ticks, and on every frame for swimmers, gravity is refreshed cheaply. With
        // cached indices the nearest-point search continues from the last path and point; without
        // them it does a full search and fills the cache.
        if (!tickready && localGravityCurrent != null)
        {
            if(groundCollider == null)
            {
                groundCollider = localGravityCurrent.transform.parent.GetComponent<Collider2D>();
            }
            if(localGravityCurrent.gravity == Vector3.zero)
            {
                if(colliderPathId != -1 && colliderPointId != -1)
                    colPt = PhysicsHelper.GetNearestColliderPointFromPath(groundCollider, transform.position, ref colliderPathId, ref colliderPointId);
                else
                    colPt = PhysicsHelper.GetNearestColliderPoint(groundCollider, transform.position, out colliderPathId, out colliderPointId);
                gravityDir = colPt - transform.position;
                gravityDir.Normalize();
                gravity = gravityDir * gravityForce;
            }
            else
            {
                gravityDir = localGravityCurrent.transform.TransformVector(localGravityCurrent.gravity);
                gravity = gravityDir * gravityForce;
            }
        }

        // Having ground parents the enemy to it and stops the fall timer. With no ground it is
        // unparented, and after 10 unbroken seconds it is destroyed.
        if (groundCollider != null)
        {
            transform.parent = groundCollider.transform;
            fallTimer.Stop();
        }
        else
        {
            transform.parent = null;
            if (!fallTimer.running)
            {
                fallTimer.Reset();
            }
            else if (fallTimer.elapsed > 10f)
            {
                Destroy(gameObject);
            }
        }

        if (anim != null)
        {
            // Blends only while animFlipTime is away from its target, which is 0 facing right and
            // 1 facing left. Run turns three times faster: a full turn takes 1 second walking and
            // about 0.33 seconds running.
            if (facingRight && animFlipTime > 0 || !facingRight && animFlipTime < 1)
            {
                Vector3 animLocalEulerAnglesOpp = animLocalEulerAngles;
                Vector3 animLocalPositionOpp = animLocalPosition;
                animLocalEulerAnglesOpp.y *= -1;
                animLocalPositionOpp.x *= -1;
                float flipTimeRate = state == State.Run ? 3f : 1f;
                if (facingRight)
                {
                    animFlipTime = Mathf.Max(animFlipTime - flipTimeRate * Time.deltaTime, 0);
                }
                else
                {
                    animFlipTime = Mathf.Min(animFlipTime + flipTimeRate * Time.deltaTime, 1);
                }
                Quaternion q1 = Quaternion.Euler(animLocalEulerAngles);
                Quaternion q2 = Quaternion.Euler(animLocalEulerAnglesOpp);
                // Sine easing in and out softens the start and end of the turn.
                float ease = Interpolate.Ease(Interpolate.EaseType.InOutSine, animFlipTime);
                anim.transform.localRotation = Quaternion.Slerp(q1, q2, ease);
                anim.transform.localPosition = Vector3.Lerp(animLocalPosition, animLocalPositionOpp, ease);

                // The state coroutine has already set moveInput earlier in this Update, so this
                // zero is what FixedUpdate sees. The result is no drive force until the turn
                // finishes.
                moveInput = 0;
            }
        }
    }
	
    void FixedUpdate()
    {
        if (health <= 0)
            return;

        Vector2 transformRight = transform.right;
        // Input gets a sign from the facing, so input 1 while facing left pushes along
        // -transform.right.
        float moveInput = facingRight ? this.moveInput : -this.moveInput;
        // Swimmers turn so that their up axis is the left perpendicular of the travel direction.
        // When travel is within about 37 degrees of gravity (|dot| > 0.8), the up axis is set
        // against gravity instead. An up that points along gravity is reversed. Turning is limited
        // to 200 degrees per second.
        if (archetype == Archetype.Fish || archetype == Archetype.JellyFish)
        {
            Vector2 dir = pathPosition - transform.position;
            if (dir.sqrMagnitude > 0)
            {
                dir.Normalize();
                Vector2 perp = MathHelper.Vector2GetLeftPerp(dir);
                // reduce perpendicular influence to avoid overlap with gravity
                if (Mathf.Abs(Vector2.Dot(dir, gravityDir)) > .8f)
                {
                    perp = -gravityDir;
                }
                if (Vector2.Dot(perp, gravityDir) > 0)
                {
                    perp = -perp;
                }
                Quaternion targetRotation = Quaternion.FromToRotation(Vector3.up, perp);
                Quaternion newRotation = Quaternion.RotateTowards(transform.rotation, targetRotation, 200 * Time.deltaTime);
                rigidBody2D.rotation = newRotation.eulerAngles.z;
            }
            // Swimmers push along the raw direction with unsigned input, because the direction
            // already says where to go.
            transformRight = dir;
            moveInput = this.moveInput;
        }
        else
        {
            // Walkers first turn toward the terrain angle at 12 times deltaTime per step while the
            // ray window lasts. After that they face away from a zero-gravity body at 300 degrees
            // per second, or return to upright at 200 degrees per second in a directional volume.
            if (raycastRotationTime > 0)
            {
                rigidBody2D.rotation = Mathf.LerpAngle(rigidBody2D.rotation, raycastRotation, 12 * Time.deltaTime);
                raycastRotationTime -= Time.deltaTime;
                transformRight = transform.right;
                Debug.DrawRay(transform.position, 4 * transform.up, Color.green);
            }
            else if (localGravityCurrent != null)
            {
                if (localGravityCurrent.gravity == Vector3.zero)
                {
                    Quaternion targetRotation = Quaternion.FromToRotation(Vector3.up, -gravityDir);
                    Quaternion newRotation = Quaternion.RotateTowards(transform.rotation, targetRotation, 300 * Time.deltaTime);
                    rigidBody2D.rotation = newRotation.eulerAngles.z;
                }
                else
                {
                    Quaternion newRotation = Quaternion.RotateTowards(transform.rotation, Quaternion.identity, 200 * Time.deltaTime);
                    rigidBody2D.rotation = newRotation.eulerAngles.z;
                }
                transformRight = transform.right;
            }
        }

        Vector2 localVelocity = transform.InverseTransformDirection(rigidBody2D.velocity); // ignore rotation when calculating velocity limit
        if (waitTimer.running)
        {
            if (waitTimer.elapsed < 1)
            {
                moveInput = 0;
                Vector2 newVelocity = localVelocity;
                newVelocity.x *= .9f;
                newVelocity = transform.TransformDirection(newVelocity);
                rigidBody2D.velocity = newVelocity;
            }
            else
            {
                waitTimer.Stop();
            }
        }

        Vector2 force = Vector2.zero;

        // add force in direction of movement
        float velocityAbs = Mathf.Abs(localVelocity.x);
        // Swimmers measure their full speed; walkers measure only speed along their own right
        // axis.
        if (archetype == Archetype.Fish || archetype == Archetype.JellyFish)
        {
            velocityAbs = localVelocity.magnitude;
        }

        float moveRatio = 1f;
        // smoothstep move ratio
        moveRatio = Mathf.Min(velocityAbs / moveSpeed, 1);
        // The ratio falls from 1 at rest to 0.5 at moveSpeed: 0.5 + 0.5 × (1 − r²), where r =
        // min(v / moveSpeed, 1). For example, v = 1 and moveSpeed = 2 give r = 0.5, r² = 0.25 and
        // a ratio of 0.875.
        moveRatio = moveRatio * moveRatio;
        moveRatio = 1 - moveRatio;
        moveRatio = .5f + .5f * moveRatio;
        if (useAnimRootMotion)
        {
            if(Time.deltaTime > 0)
            {
                // The force is the velocity change along the ground needed in one step to match
                // the animator's velocity, capped at moveForce. For example, animator speed 1.0,
                // drift 0.5 and deltaTime 0.02 give 25, well under the default cap of 365.
                Vector2 perp = MathHelper.Vector2GetLeftPerp(gravityDir);
                Vector2 drift = Vector2.Dot(perp, rigidBody2D.velocity) * perp;
                Vector2 driftDecelVelocity = (animMoveVelocity - drift)/Time.deltaTime;

                if (driftDecelVelocity.sqrMagnitude > moveForce * moveForce)
                {
                    driftDecelVelocity = driftDecelVelocity.normalized * moveForce;
                }
                force += driftDecelVelocity;
                Debug.DrawRay(transform.position, driftDecelVelocity * 0.1f, Color.cyan);
            }
        }
        else
        {
            // The force is the facing axis × signed input × moveForce × ratio. For example, 365 ×
            // 0.875 ≈ 319 at half the speed limit.
            force += transformRight * moveInput * moveForce * moveRatio;
            Debug.DrawRay(transform.position, transformRight * moveInput * moveForce * moveRatio * 0.1f, Color.cyan);
        }

        // limit velocity in direction of movement
        if (velocityAbs > moveSpeed)
        {
            // Overspeed is removed straight from velocity rather than by force. For example, speed
            // 3 with moveSpeed 2 adds −1 along the direction of travel.
            Vector2 moveVelocityDecel = localVelocity.x > 0 ? transform.right : -transform.right;
            if (archetype == Archetype.Fish || archetype == Archetype.JellyFish)
            {
                moveVelocityDecel = rigidBody2D.velocity.normalized;
            }
            moveVelocityDecel *= moveSpeed - velocityAbs;
            rigidBody2D.velocity += moveVelocityDecel;
        }

        // add gravity
        force += gravity;

        // add friction
        Vector2 perpendicular = new Vector2(gravityDir.y, -gravityDir.x);
        // The perpendicular of gravityDir runs along the ground, so drag starts as the negated
        // velocity along the ground.
        float drag = -Vector2.Dot(rigidBody2D.velocity, perpendicular);
        // In water, velocity loses 4% every step. Swimmers also cancel the gravity force added
        // above, so they float.
        if (inWater)
        {
            if (archetype == Archetype.Fish || archetype == Archetype.JellyFish)
            {
                force -= gravity;
            }
            Vector2 decel = -rigidBody2D.velocity;
            decel = 0.04f * decel;
            rigidBody2D.velocity += decel;
        }
        else if (groundCollider)
        {
            // friction
            if (Mathf.Abs(drag) < .5f)
            {
                // Below 0.5 units per second, the friction factor comes from RatioToRange of the
                // squared ratio.
                float dragRatio = drag / .5f;
                dragRatio *= dragRatio;
                drag = MathHelper.RatioToRange(dragRatio, 1, .2f) * drag;
            }
            else
            {
                // Above that speed, 20% of the sliding speed is removed per step when idle and 10%
                // at full input. For example, idle at 2 units per second gives drag −0.4, which
                // leaves 1.6.
                drag = (.2f - .1f * Mathf.Abs(moveInput)) * drag;
            }
            rigidBody2D.velocity += drag * perpendicular;
        }

        // Drive force and gravity pass through AddForce, so mass affects them. The speed cap,
        // water damping and friction change velocity directly.
        rigidBody2D.AddForce(force);
        Debug.DrawLine(transform.position, transform.position + new Vector3(force.x, force.y), Color.yellow);
    }

    void LateUpdate()
    {
        // Runs after the animator has posed the bones, so the IK correction lands on top of the
        // animated pose.
        UpdateSpineIK();
    }

    /// <summary>
    /// WalkState calls this every frame. It sets pathPosition as the steering point and flips the
    /// enemy when that point is behind it. Because pathPosition is first reset to the current
    /// position, it gives no direction when there is no target.
    /// </summary>
    void UpdatePath(float deltaTime)
    {
        Vector3 lastPathPosition = pathPosition;
        pathPosition = transform.position;

        // targetNode is null without a path or after a Bezier path ends. This return therefore
        // keeps path from being read when no route exists.
        if (targetNode == null || targetNode.Current == null)
            return;

        switch (path.pathType)
        {
            case PathDefinition.ePathType.Line:
            case PathDefinition.ePathType.Polygon:
                // For Line and Polygon paths the enemy aims at the target node. Walkers drop the
                // part of the offset along gravity, so only distance along the ground counts.
                Vector3 relPathPosLinear = targetNode.Current.position - transform.position;
                if (archetype != Archetype.Fish && archetype != Archetype.JellyFish)
                {
                    relPathPosLinear = Vector3.ProjectOnPlane(relPathPosLinear, gravityDir);
                }
                relPathPosLinear.z = 0;

                pathPosition = transform.position + relPathPosLinear;

                // Within about 0.71 units (squared distance under 0.5) the node counts as reached
                // and the enumerator moves on.
                if (relPathPosLinear.sqrMagnitude < .5f)
                {
                    currentNode = targetNode.Current;
                    targetNode.MoveNext();
                }
                else
                {
                    float sign = facingRight ? 1f : -1f;
                    // isolate front direction
                    if (Vector3.Dot(sign * transform.right, (pathPosition - transform.position)) < 0)
                    {
                        Flip(false);
                    }
                }
                Debug.DrawLine(transform.position, pathPosition, Color.gray);
                break;
            case PathDefinition.ePathType.Bezier:
                // Control points sit along each node's up axis. Their distance is bezierCPOffset
                // times the node gap, with the gap clamped to 0.1–15.
                float distance = Mathf.Clamp(Vector3.Distance(targetNode.Current.position, currentNode.position), 0.1f, 15f);

                Vector3 p0 = currentNode.position;
                Vector3 cp0 = currentNode.position + currentNode.up * path.bezierCPOffset * distance;
                Vector3 cp1 = targetNode.Current.position - targetNode.Current.up * path.bezierCPOffset * distance;
                Vector3 p1 = targetNode.Current.position;

                float movespeed = moveSpeed;
                // The point slows when the body lags behind the previous point: no lag gives full
                // speed, 1 unit gives half, and 2 or more stops it. For example, a lag of 0.5
                // gives a factor of 0.75.
                float distFromPath = Mathf.Min((lastPathPosition - transform.position).magnitude, 2) / 2;
                movespeed *= (1-distFromPath);

                // MoveOnBezierCurve updates pathOffset by reference. Once it reaches 1, the next
                // segment starts from 0, with any overshoot dropped. If no node follows,
                // targetNode is cleared.
                pathPosition = MathHelper.MoveOnBezierCurve(p0, cp0, cp1, p1, ref pathOffset, movespeed * deltaTime);
                if (pathOffset >= 1)
                {
                    currentNode = targetNode.Current;
                    if (!targetNode.MoveNext())
                    {
                        targetNode = null;
                    }
                    else
                    {
                        pathOffset = 0f;
                    }
                }
                else
                {
                    float sign = facingRight ? 1f : -1f;
                    // isolate front direction
                    if (Vector3.Dot(sign * transform.right, (pathPosition - transform.position)) < 0)
                    {
                        Flip(false);
                    }
                }
                Debug.DrawLine(transform.position, pathPosition, Color.gray);
                break;
        }
    }

    public void OnTriggerEnter2D(Collider2D col)
    {
        // Only one player candidate is kept. A second Player entering replaces the first, and an
        // exit clears it only if it is the same object.
        if (col.CompareTag("Player"))
        {
            if (col.gameObject != fightTargetInSightCheck)
            {
                fightTargetInSightCheck = col.gameObject;
            }
        }
        else if (col.CompareTag("Water"))
        {
            inWater = true;
        }
    }

    public void OnTriggerExit2D(Collider2D col)
    {
        if (col.CompareTag("Player"))
        {
            if (col.gameObject == fightTargetInSightCheck)
            {
                fightTargetInSightCheck = null;
            }
        }
        else if (col.CompareTag("Water"))
        {
            inWater = false;
        }
    }

    /// <summary>
    /// Acts at most once per contactDamageFrequency seconds and checks only the first contact. A
    /// stunned enemy bumps the player along the reversed contact normal with strength 800;
    /// otherwise it sends the shared damage event. While the timer is not running, a contact always
    /// passes.
    /// </summary>
    public void OnCollisionStay2D(Collision2D col)
    {
        if (health <= 0)
            return;

        if (contactDamageTimer.running && contactDamageTimer.elapsed < contactDamageFrequency)
            return;

        if (col.contacts[0].collider.CompareTag("Player"))
        {
            if (state == State.Stun)
            {
                Vector2 kickForce = col.contacts[0].normal * -1 * 800;
                Messenger.Send<Vector2>(col.contacts[0].collider.gameObject, "Bump", kickForce);
            }
            else
            {
                damageEvent.Reset();
                Messenger.Send<DamageEvent>(col.contacts[0].collider.gameObject, "Damage", damageEvent);
            }
            contactDamageTimer.Reset();
        }
    }

    /// <summary>
    /// Converts the animator's per-frame delta into a velocity for FixedUpdate. It is skipped when
    /// deltaTime is 0, which avoids a division by zero while paused.
    /// </summary>
    void OnAnimMove(Vector3 deltaPosition, Quaternion deltaRotation)
    {
        if(Time.deltaTime > 0)
        {
            animMoveVelocity = deltaPosition / Time.deltaTime;
        }
    }

    /// <summary>
    /// The "Shoot" event fires the gun and restarts the shot timer. An animation that carries this
    /// event needs a Gun under the enemy.
    /// </summary>
    void OnAnimEvent( int stateHash, string val )
    {
        if ( val == "Shoot" )
        {
            if (archetype == Archetype.Caterpillar || archetype == Archetype.FixedCaterpillar)
            {
                AudioManager.Instance.Play(AudioManager.MakeEvent("CATERPILLAR", "ATTACK"), gameObject);
            }
            gun.Fire( this );

            gunFireTimer.Reset();
        }
    }

    public float GetHealth()
    {
        return health;
    }
    public bool IsFacingRight()
    {
        return facingRight;
    }
    /// <summary>
    /// Returns the remembered zero-gravity volume, not the volume currently in effect.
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
    /// With repeatDamageFrequency above zero, hits inside that window are dropped. A Slug then
    /// ignores Bubble damage, and a hit that leaves it alive stuns it; further such hits are
    /// ignored while stunned. For example, health 2 and amount 1 give Stun with health 1. Setting
    /// Stun ends the current state coroutine, and NextState starts StunState.
    /// </summary>
    void OnTakeDamage(DamageEvent damageEvent)
    {
        if (repeatDamageFrequency > 0)
        {
            if (lastHitTimer.running && lastHitTimer.elapsed < repeatDamageFrequency)
                return;

            if (archetype == Archetype.Slug)
            {
                if(damageEvent.damageType == DamageEvent.DamageType.Bubble)
                {
                    return;
                }
                if (health > damageEvent.damageAmount)
                {
                    if (state == State.Stun)
                    {
                        return;
                    }
                    state = State.Stun;
                }
            }
        }

        health -= damageEvent.damageAmount;

        // Stores the sender for Death and external control. Marking the incoming event handled
        // lets its sender see that the hit landed.
        damageSender = damageEvent.damageSender;
        damageEvent.damageHandled = true;

        lastHitTimer.Reset();
    }

    /// <summary>
    /// When control is taken, physics is frozen, the enemy is snapped onto the last damage sender
    /// and its colliders are switched off; damageSender must be set by an earlier hit. When control
    /// is released, it only acts if the enemy is dead: the body drops with gravity, spins at ±300
    /// and is destroyed after 2 seconds.
    /// </summary>
    void OnExternalControl(GameObject controler, bool control)
    {
        if (control)
        {
            rigidBody2D.velocity = Vector2.zero;
            rigidBody2D.isKinematic = true;
            transform.parent = damageSender.transform;
            transform.localPosition = Vector3.zero;
            Collider2D[] cols = GetComponents<Collider2D>();
            foreach (Collider2D col in cols)
            {
                col.enabled = false;
            }
        }
        else if (dead)
        {
            rigidBody2D.isKinematic = false;
            rigidBody2D.gravityScale = 1;
            float spinVel = 300;
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                spinVel *= -1;
            }
            rigidBody2D.AddTorque(spinVel);

            transform.parent = null;
            Destroy(gameObject, 2.0f);
        }
    }

    void Death()
    {
        // turn off untagged sprite renderers
        SpriteRenderer[] spriteRendererChildren = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer spriteRenderer in spriteRendererChildren)
        {
            if (spriteRenderer.CompareTag("Untagged"))
            {
                spriteRenderer.enabled = false;
            }
        }

        // Setting Dead makes the running state coroutine exit on its next step, so DeadState
        // follows.
        dead = true;
        state = State.Dead;

        // A kill by a Bullet keeps the body's parent and kinematic setting and schedules no
        // destroy here. Any other kill launches the body against gravity with a force of −10 ×
        // gravity, restores normal gravity scale and destroys it after 2 seconds.
        if (damageSender != null && damageSender.CompareTag("Bullet"))
        {
        }
        else
        {
            transform.parent = null;
            rigidBody2D.isKinematic = false;
            rigidBody2D.AddForce(-10 * gravity);
            rigidBody2D.gravityScale = 1;
            Destroy(gameObject, 2.0f);
        }
        rigidBody2D.freezeRotation = false;
        // The spin size is random between deathSpinMin and deathSpinMax, with a random sign.
        float spinVel = UnityEngine.Random.Range(deathSpinMin, deathSpinMax);
        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            spinVel *= -1;
        }
        rigidBody2D.AddTorque(spinVel);

        // With its colliders off, the body stops dealing contact damage and cannot be hit again.
        Collider2D[] cols = GetComponents<Collider2D>();
        foreach (Collider2D col in cols)
        {
            col.enabled = false;
        }

        AudioManager.Instance.Play("DEATH", gameObject);
    }

    /// <summary>
    /// Toggles the facing and mirrors frontCheck and the gun across local x, so two calls restore
    /// them. With immediate, the animator pose and animFlipTime jump to their end values; otherwise
    /// Update eases the pose over time.
    /// </summary>
    public void Flip( bool immediate )
    {
        facingRight = !facingRight;

        if (frontCheck != null)
        {
            Vector3 oppSideFrontCheck = frontCheck.localPosition;
            oppSideFrontCheck.x *= -1;
            frontCheck.localPosition = oppSideFrontCheck;
        }

        if (gun != null)
        {
            Vector3 loc = gun.transform.localPosition;
            loc.x *= -1;
            gun.transform.localPosition = loc;
        }

        if (anim != null && immediate)
        {
            Vector3 animLocalEulerAnglesOpp = animLocalEulerAngles;
            Vector3 animLocalPositionOpp = animLocalPosition;
            if (facingRight)
            {
                animFlipTime = 0;
            }
            else
            {
                animFlipTime = 1;
                animLocalEulerAnglesOpp.y *= -1;
                animLocalPositionOpp.x *= -1;
            }
            anim.transform.localEulerAngles = animLocalEulerAnglesOpp;
            anim.transform.localPosition = animLocalPositionOpp;
        }

    }

    /// <summary>
    /// Runs on each enemy's 30-frame tick. It refreshes the last known position when the player in
    /// the trigger is inside the view cone with no terrain in between. Failing that, it follows a
    /// player seen before if within 10 units and in clear view. If both fail, the lost-sight timer
    /// starts once and keeps running until sight returns.
    /// </summary>
    void FightTargetUpdate()
    {
        if (archetype == Archetype.FixedCaterpillar ||
            archetype == Archetype.FixedSpider ||
            archetype == Archetype.FixedChameleon ||
            archetype == Archetype.Fish ||
            archetype == Archetype.JellyFish)
            return;

        bool updateLKP = false;

        Vector2 origin = transform.position;
        if (archetype == Archetype.PiranhaPlant)
        {
            // The piranha plant looks from 4 units up its body axis and skips the view cone.
            origin += (Vector2)transform.up * 4;
        }

        if (fightTargetInSightCheck != null)
        {
            Vector2 dir = (Vector2)fightTargetInSightCheck.transform.position - origin;
            float magnitude = MathHelper.Vector2GetMagnitudeAndNormalize(ref dir);

            bool sightcheck = true;
            if (archetype == Archetype.PiranhaPlant)
            {
                sightcheck = false;
            }
            float rightSign = facingRight ? 1f : -1f;
            if (sightcheck == false || Vector2.Dot(transform.right * rightSign, dir) > fightTargetSightDot)
            {
                Debug.DrawRay(origin, dir * magnitude, Color.white);
                // Any terrain hit between the eye and the player blocks the view, and the sighting
                // is not updated.
                RaycastHit2D hit2D = Physics2D.Raycast(origin, dir, magnitude, defaultTerrainLayerMask);
                if (hit2D == false)
                {
                    fightTargetLKGO = fightTargetInSightCheck;
                    fightTargetLKP = fightTargetLKGO.transform.position;
                    fightTargetLKPTimer.Stop();
                    updateLKP = true;
                }
            }
        }
        if (updateLKP == false && fightTargetLKGO != null)
        {
            Vector2 dir = (Vector2)fightTargetLKGO.transform.position - origin;
            float magnitude = MathHelper.Vector2GetMagnitudeAndNormalize(ref dir);
            if (magnitude < 10)
            {
                Debug.DrawRay(origin, dir * magnitude, Color.yellow);
                RaycastHit2D hit2D = Physics2D.Raycast(origin, dir, magnitude, defaultTerrainLayerMask);
                if (hit2D == false)
                {
                    fightTargetLKP = fightTargetLKGO.transform.position;
                    fightTargetLKPTimer.Stop();
                    updateLKP = true;
                }
            }
        }

        // The check against null on a Nullable tests HasValue, so the timer only starts once a
        // position has been recorded.
        if (updateLKP == false && fightTargetLKP != null && !fightTargetLKPTimer.running)
        {
            fightTargetLKPTimer.Reset();
        }
    }

    /// <summary>
    /// Starts the coroutine that matches the current state by name; for example, Run starts
    /// RunState. Each state coroutine ends by calling this, so the states run one after another.
    /// The NonPublic and Instance flags find private instance methods.
    /// </summary>
    void NextState()
    {
        string methodName = state.ToString() + "State";
        System.Reflection.MethodInfo info =
            GetType().GetMethod(methodName,
                                BindingFlags.NonPublic | BindingFlags.Instance);
        coroutineScheduler.StartCoroutine((IEnumerator)info.Invoke(this, null));
    }

    /// <summary>
    /// Stands still. Fixed caterpillar and fixed chameleon attack after idleTime plus synchroTime,
    /// fixed spider climbs after synchroTime alone, and piranha plant attacks once a position is
    /// known. The rest walk once they have ground. For example, idleTime 2 and synchroTime 0.5 put
    /// the first attack at 2.5 seconds and later ones at 2.
    /// </summary>
    IEnumerator IdleState()
    {
        stateTimer.Reset();

        if (anim != null)
        {
            anim.SetInteger("state", (int)State.Idle);
        }

        while (state == State.Idle)
        {
            moveInput = 0;

            switch (archetype)
            {
                case Archetype.FixedCaterpillar:
                    if (stateTimer.elapsed > idleTime + synchroTime)
                    {
                        synchroTime = 0;
                        state = State.Attack;
                    }
                    break;
                case Archetype.FixedChameleon:
                    if (stateTimer.elapsed > idleTime + synchroTime)
                    {
                        synchroTime = 0;
                        state = State.Attack;
                    }
                    break;
                case Archetype.FixedSpider:
                    if (stateTimer.elapsed > synchroTime)
                    {
                        synchroTime = 0;
                        state = State.Climb;
                    }
                    break;
                case Archetype.PiranhaPlant:
                    if (fightTargetLKP != null)
                    {
                        state = State.Attack;
                    }
                    break;
                default:
                    if(groundCollider != null)
                    {
                        state = State.Walk;
                    }
                    break;
            }

            yield return 0;
        }

        NextState();
    }

    /// <summary>
    /// Moves forward and follows the path at moveSpeed. Any known player position switches the
    /// state to Detect.
    /// </summary>
    IEnumerator WalkState()
    {
        stateTimer.Reset();

        if (anim != null)
        {
            anim.SetInteger("state", (int)State.Walk);
        }

        while (state == State.Walk)
        {
            moveInput = 1;

            UpdatePath(Time.deltaTime);

            if (fightTargetLKP != null)
            {
                state = State.Detect;
            }

            yield return 0;
        }

        NextState();
    }

    /// <summary>
    /// Chases the last known position at runSpeed with an all-around view cone. It gives up and
    /// searches once sight has been lost for 5 seconds or no position remains, and it attacks
    /// inside attackDistance. On exit it restores speed, cone and audio.
    /// </summary>
    IEnumerator RunState()
    {
        stateTimer.Reset();

        moveSpeed = runSpeed;

        fightTargetSightDot = -1f;

        // animate run
        if (anim != null)
        {
            anim.SetInteger("state", (int)State.Run);
        }

        AudioEmitter audioEmitter = null;
        if (archetype == Archetype.Slug)
        {
            audioEmitter = AudioManager.Instance.Play(AudioManager.MakeEvent("SLUG", "MOVE"), gameObject);
        }

        while (state == State.Run)
        {
            moveInput = 1;

            if (fightTargetLKP != null)
            {
                // turn towards fightTarget LKP
                Vector2 fightTargetDir = transform.position;
                fightTargetDir = fightTargetLKP.Value - fightTargetDir;
                float fightTargetDist = MathHelper.Vector2GetMagnitudeAndNormalize(ref fightTargetDir);
                // Turns only on a fresh sighting more than 0.1 away, and only when the target lies
                // clearly behind (dot < −0.1).
                if (fightTargetDist > .1f && !fightTargetLKPTimer.running)
                {
                    float rightSign = facingRight ? 1f : -1f;
                    if (Vector2.Dot(fightTargetDir, transform.right * rightSign) < -.1f)
                    {
                        Flip(false);
                    }
                }

                // if short range then attack
                if (fightTargetLKPTimer.running)
                {
                    if (fightTargetLKPTimer.elapsed > 5f)
                    {
                        fightTargetLKGO = null;
                        fightTargetLKPTimer.Stop();
                        fightTargetLKP = null;
                        state = State.Search;
                    }
                }
                else if (fightTargetDist < attackDistance)
                {
                    state = State.Attack;
                }
            }
            else
            {
                state = State.Search;
            }

            yield return 0;
        }

        moveSpeed = maxSpeed;

        fightTargetSightDot = .5f;

        AudioManager.Instance.Stop(audioEmitter);
        NextState();
    }

    /// <summary>
    /// Stands still until the Detect clip reaches 80%, then runs. The loop reads the animator every
    /// frame.
    /// </summary>
    IEnumerator DetectState()
    {
        stateTimer.Reset();

        if (anim != null)
        {
            anim.SetInteger("state", (int)State.Detect);
        }

        while (state == State.Detect)
        {
            moveInput = 0;

            AnimatorStateInfo animatorStateInfo = anim.GetCurrentAnimatorStateInfo(0);
            if (animatorStateInfo.IsName("Detect") && animatorStateInfo.normalizedTime >= 0.8f)
            {
                state = State.Run;
            }

            yield return 0;
        }

        NextState();
    }

    /// <summary>
    /// Stands still until the Search clip reaches 80%, then walks. A new sighting before that goes
    /// back to Detect; on the same frame, the finished clip wins.
    /// </summary>
    IEnumerator SearchState()
    {
        stateTimer.Reset();

        // animate search
        if (anim != null)
        {
            anim.SetInteger("state", (int)State.Search);
        }

        while (state == State.Search)
        {
            moveInput = 0;

            AnimatorStateInfo animatorStateInfo = anim.GetCurrentAnimatorStateInfo(0);
            if (animatorStateInfo.IsName("Search") && animatorStateInfo.normalizedTime >= 0.8f)
            {
                state = State.Walk;
            }
            else if (fightTargetLKP != null)
            {
                state = State.Detect;
            }

            yield return 0;
        }

        NextState();
    }

    /// <summary>
    /// Each archetype leaves this state differently. The fixed kinds idle after attackTime. Piranha
    /// plant aims, then repeats the attack or idles. The rest hit, then repeat, or run. sendDamage
    /// allows at most one landed melee hit per entry into Attack, even while the clip loops through
    /// transitionToSelf.
    /// </summary>
    IEnumerator AttackState()
    {
        stateTimer.Reset();

        if (anim != null)
        {
            anim.SetInteger("state", (int)State.Attack);
        }

        PlayAttackAudio();

        bool sendDamage = true;

        while (state == State.Attack)
        {
            moveInput = 0;

            AnimatorStateInfo animatorStateInfo = anim.GetCurrentAnimatorStateInfo(0);

            if (archetype == Archetype.FixedCaterpillar)
            {
                if (stateTimer.elapsed > attackTime)
                {
                    state = State.Idle;
                }
            }
            else if (archetype == Archetype.FixedChameleon)
            {
                if (stateTimer.elapsed > attackTime)
                {
                    AudioManager.Instance.Play(AudioManager.MakeEvent("CHAMELEON", "IDLE"), gameObject);
                    state = State.Idle;
                }
            }
            else if (archetype == Archetype.PiranhaPlant)
            {
                // resend attack when stateTimer has restarted and when animator is transitioning to self
                bool beginState = stateTimer.elapsed < Time.deltaTime;
                // The piranha plant decides at 70% of its Attack clip, once no transition is under
                // way.
                bool endAnim = (!anim.IsInTransition(0) && animatorStateInfo.IsName("Attack") && animatorStateInfo.normalizedTime >= 0.7f);
                if (beginState || endAnim)
                {
                    Vector2 fightTargetDir = Vector2.zero;
                    float fightTargetDist = float.PositiveInfinity;
                    if (fightTargetLKP != null)
                    {
                        if (fightTargetLKPTimer.running == false || fightTargetLKPTimer.elapsed < 5)
                        {
                            // Aims from 4 units up the stalk, scaled by local y, in local space,
                            // divided by 5 for the blend. For example, a target 5 units straight
                            // up gives attackDirY 1.
                            fightTargetDir = transform.position + (Vector3)transform.up * 4 * transform.localScale.y;
                            fightTargetDir = fightTargetLKP.Value - fightTargetDir;
                            fightTargetDir = transform.InverseTransformDirection(fightTargetDir);
                            fightTargetDist = MathHelper.Vector2GetMagnitudeAndNormalize(ref fightTargetDir);
                            anim.SetFloat("attackDirX", fightTargetDir.x * fightTargetDist / 5f);
                            anim.SetFloat("attackDirY", fightTargetDir.y * fightTargetDist / 5f);
                        }
                    }

                    // The attack repeats while the target is within attackDistance. Otherwise the
                    // target is forgotten and the plant idles. A missing or stale position leaves
                    // the distance infinite, which also leads to idle.
                    if (endAnim)
                    {
                        if (fightTargetDist < attackDistance)
                        {
                            anim.SetTrigger("transitionToSelf");
                            PlayAttackAudio();
                        }
                        else
                        {
                            fightTargetLKGO = null;
                            fightTargetLKPTimer.Stop();
                            fightTargetLKP = null;
                            state = State.Idle;
                        }
                    }
                }
            }
            else
            {
                // At 80% of the clip the enemy attacks again or runs. Between 25% and 50% it looks
                // for a non-trigger Player collider in a circle of radius 1 at frontCheck.
                if (!anim.IsInTransition(0) && animatorStateInfo.IsName("Attack"))
                {
                    if (animatorStateInfo.normalizedTime >= 0.8f)
                    {
                        float fightTargetDist = float.PositiveInfinity;
                        if (fightTargetLKP != null)
                        {
                            if (fightTargetLKPTimer.running == false || fightTargetLKPTimer.elapsed < 5)
                            {
                                Vector2 fightTargetDir = transform.position;
                                fightTargetDir = fightTargetLKP.Value - fightTargetDir;
                                fightTargetDist = MathHelper.Vector2GetMagnitudeAndNormalize(ref fightTargetDir);
                                float rightSign = facingRight ? 1f : -1f;
                                if (Vector2.Dot(fightTargetDir, transform.right * rightSign) < -.1f)
                                {
                                    // A target behind the enemy counts as out of range, so the
                                    // enemy runs, which turns it around.
                                    fightTargetDist = float.PositiveInfinity;
                                }
                            }
                        }
                        if (fightTargetDist < attackDistance)
                        {
                            anim.SetTrigger("transitionToSelf");
                            PlayAttackAudio();
                        }
                        else
                        {
                            state = State.Run;
                        }
                    }
                    else if (sendDamage &&
                        animatorStateInfo.normalizedTime > 0.25f &&
                        animatorStateInfo.normalizedTime < 0.5f)
                    {
                        Collider2D[] frontHits = Physics2D.OverlapCircleAll(frontCheck.position, 1, frontCheckMask);
                        foreach (Collider2D c in frontHits)
                        {
                            if (c.CompareTag("Player"))
                            {
                                if (c.isTrigger)
                                    continue;
                                damageEvent.Reset();
                                Messenger.Send<DamageEvent>(c.gameObject, "Damage", damageEvent);
                                // Once a receiver marks the hit handled, melee is off for the rest
                                // of this state. An unhandled hit is tried again on later frames
                                // of the window.
                                if (damageEvent.damageHandled)
                                {
                                    sendDamage = false;
                                }
                                break;
                            }
                        }
                    }
                }
                // Timed fire shares its timer with the Shoot event. For example, frequency 2 fires
                // once more than 0.5 seconds have passed since the last shot.
                if (gun != null && gunFireFrequency > 0 && gunFireTimer.elapsed > (1f / gunFireFrequency))
                {
                    gun.Fire(this);
                    gunFireTimer.Reset();
                }
            }

            yield return 0;
        }

        NextState();
    }

    /// <summary>
    /// For FixedSpider, copies SpiderScript's climb sub-step to the animator and changes audio when
    /// it changes: 1 plays the move sound, 2 the fall sound, anything else silence. A start value
    /// of -1 makes the first step always apply.
    /// </summary>
    IEnumerator ClimbState()
    {
        stateTimer.Reset();

        if (anim != null)
        {
            anim.SetInteger("state", (int)State.Climb);
        }

        SpiderScript spiderScript = GetComponent<SpiderScript>();
        AudioEmitter spiderAudio = null;
        int subState = -1;

        while (state == State.Climb)
        {
            moveInput = 0;

            if(archetype == Archetype.FixedSpider)
            {
                int climbSubState = spiderScript.GetClimbSubStep();
                if (subState != climbSubState)
                {
                    anim.SetInteger("subState", climbSubState);
                    AudioManager.Instance.Stop(spiderAudio);
                    if (climbSubState == 1) // climb vertical
                    {
                        spiderAudio = AudioManager.Instance.Play(AudioManager.MakeEvent("SPIDER", "MOVE"), gameObject);
                    }
                    else if (climbSubState == 2) // fall
                    {
                        spiderAudio = AudioManager.Instance.Play(AudioManager.MakeEvent("SPIDER", "FALL"), gameObject);
                    }
                    subState = climbSubState;
                }
            }

            yield return 0;
        }

        AudioManager.Instance.Stop(spiderAudio);
        NextState();
    }

    /// <summary>
    /// Waits for 90% of the Stun clip, then goes to Detect. Meanwhile OnCollisionStay2D bumps the
    /// player instead of hurting it.
    /// </summary>
    IEnumerator StunState()
    {
        stateTimer.Reset();

        // play stunned audio
        AudioManager.Instance.Play("DEATH", gameObject);

        if (anim != null)
        {
            anim.SetInteger("state", (int)State.Stun);
        }

        while (state == State.Stun)
        {
            moveInput = 0;

            AnimatorStateInfo animatorStateInfo = anim.GetCurrentAnimatorStateInfo(0);
            if (animatorStateInfo.IsName("Stun") && animatorStateInfo.normalizedTime >= 0.9f)
            {
                state = State.Detect;
            }

            yield return 0;
        }

        NextState();
    }

    /// <summary>
    /// Detaches the fixed spider's anchor or the fixed chameleon's tongue platform. After 0.3
    /// seconds it swaps the kept renderers to materials[1], once. Assigning .material gives each
    /// renderer its own copy, so other enemies keep materials[0].
    /// </summary>
    IEnumerator DeadState()
    {
        stateTimer.Reset();

        anim.SetInteger("state", (int)State.Dead);

        bool swapMaterials = true;

        // Detach anchor or platform if fixed archetype
        if (archetype == Archetype.FixedSpider)
        {
            GetComponent<SpiderScript>().DestroyAnchor();
        }
        else if (archetype == Archetype.FixedChameleon)
        {
            GetComponent<ChameleonScript>().DestroyTonguePlatform();
        }

        while (state == State.Dead)
        {
            moveInput = 0;

            if (swapMaterials)
            {
                if (stateTimer.elapsed > 0.3f)
                {
                    if (materials.Length > 1)
                    {
                        for (int r = 0; r < renderers.Length; r++)
                        {
                            renderers[r].material = materials[1];
                        }
                    }
                    swapMaterials = false;
                }
            }

            yield return 0;
        }

        NextState();
    }

    /// <summary>
    /// Only Slug, PiranhaPlant and FixedChameleon play a sound here. Caterpillars play theirs on
    /// the "Shoot" event.
    /// </summary>
    void PlayAttackAudio()
    {
        switch (archetype)
        {
            case Archetype.Slug:
                AudioManager.Instance.Play(AudioManager.MakeEvent("SLUG", "ATTACK"), gameObject);
                break;
            case Archetype.PiranhaPlant:
                AudioManager.Instance.Play(AudioManager.MakeEvent("PIRANHAPLANT", "ATTACK"), gameObject);
                break;
            case Archetype.FixedChameleon:
                AudioManager.Instance.Play(AudioManager.MakeEvent("CHAMELEON", "ATTACK"), gameObject);
                break;
        }
    }

    /// <summary>
    /// Moves colliders and transforms to follow the bones. Each offset is rotated by its bone,
    /// added to the bone position and converted into this enemy's local space, then written as a
    /// collider offset or a localPosition.
    /// </summary>
    void UpdateSnapSpineIK()
    {
        if (snapSpineIK.Length == 0)
        {
            return;
        }

        foreach (SnapSpineIK n in snapSpineIK)
        {
            Vector3 global = spineIK[n.spineIndex].rotation * n.offset;
            Vector2 local = transform.InverseTransformPoint(spineIK[n.spineIndex].position + global);

            if (n.collider != null)
            {
                n.collider.offset = local;
            }
            if (n.transform != null)
            {
                n.transform.localPosition = local;
            }
        }
    }

    /// <summary>
    /// Turns the head bone toward the ground under the tail. It is skipped for piranha plant and
    /// until Update has cached nearest-point indices. It runs every frame with smoothing, while the
    /// target is recomputed every 10 frames per enemy.
    /// </summary>
    void UpdateSpineIK()
    {
        if (spineIK.Length == 0)
        {
            return;
        }

        if (archetype == Archetype.PiranhaPlant)
        { // rotation updated with animation clip

        }
        else if (colliderPathId != -1 && colliderPointId != -1)
        {
            // update spine IK 10 frame modulo this instanceID
            bool tickready = true;
            if ((uint)transform.GetInstanceID() % 10 != (uint)Time.frameCount % 10)
            {
                tickready = false;
            }
            if (tickready)
            {
                // Copies keep this search from moving Update's cached indices.
                int tempColliderPathId = colliderPathId;
                int tempColliderPointId = colliderPointId;
                Vector2 tail = transform.InverseTransformPoint(spineIK[0].position);
                // Places the tail probe 0.6 below the body's origin in local space, keeping the
                // tail's local x.
                tail.y = -.6f;
                tail = transform.TransformPoint(tail);
                Debug.DrawLine(spineIK[0].position, tail, Color.yellow);
                Vector2 colPt = PhysicsHelper.GetNearestColliderPointFromPath(groundCollider, tail, ref tempColliderPathId, ref tempColliderPointId);
                Debug.DrawLine(spineIK[0].position, colPt, Color.red);
                Vector2 headBase = (tail - spineIK[spineIK.Length - 1].position.XY());
                Vector2 headTurn = (colPt - spineIK[spineIK.Length - 1].position.XY());
                // The angle, seen from the head, between the tail probe and the ground point under
                // it, clamped to ±45 degrees.
                float headTurnAngle = MathHelper.Vector2GetAngle(headBase.normalized, headTurn.normalized);

                headTurnAngle = Mathf.Clamp(headTurnAngle, -45, 45);
                nextOrientationIK = Quaternion.AngleAxis(headTurnAngle, Vector3.forward);
            }

            orientationIK = Quaternion.Slerp(orientationIK, nextOrientationIK, .2f);

            // Combines the first bone's pose with the inverse of the head's pose. The head's
            // orientation is rotated by the IK turn, and the combination is applied again to
            // reposition the first bone. The head itself turns halfway toward the new orientation.
            PosQuatScale spineIKTransformPQS = PosQuatScale.CreateFromTransform(spineIK[spineIK.Length - 1], false);
            PosQuatScale tempTransformPQS = PosQuatScale.CreateFromTransform(spineIK[0], false);
            tempTransformPQS *= (PosQuatScale.Invert(spineIKTransformPQS));
            spineIKTransformPQS.Orientation = orientationIK * spineIKTransformPQS.Orientation;
            tempTransformPQS *= spineIKTransformPQS;

            spineIK[0].position = tempTransformPQS.Position;
            spineIK[0].rotation = tempTransformPQS.Orientation;
            spineIK[spineIK.Length - 1].rotation = Quaternion.Slerp(spineIK[spineIK.Length - 1].rotation, spineIKTransformPQS.Orientation, .5f);
        }

        UpdateSnapSpineIK();
    }
}
