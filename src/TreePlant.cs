/*
 * Bends a boned plant away from the player or lander when it enters the trigger, then lets a
 * spring swing it back. It also showers a ring of pooled bubbles, at most once per cooldown. Bone
 * rotations are rebuilt from their rest pose each frame, so bending never accumulates.
 */
using UnityEngine;

class TreePlant : MonoBehaviour
{
    public PhysicsHelper.Spring spring;
    public float[]          bendFactor;
    public Transform[]      bones;

    public float bendForceOnEnter = 30.0f;
    public float spawnTime = 10.0f;
    public float bubbleSpeed = 1.5f;

    bool	            isRebounding = false;

    Vector3[]	        bindPositions;
    Quaternion[]	    bindRotations;

    float               lastSpawnTime = Mathf.NegativeInfinity;

    void Awake()
    {
        bindPositions = new Vector3[ bones.Length ];
        bindRotations = new Quaternion[ bones.Length ];

        for ( int i = 0; i < bones.Length; ++i )
        {
            bindPositions[ i ] = bones[ i ].localPosition;
            bindRotations[ i ] = bones[ i ].localRotation;
        }
    }

	void OnTriggerEnter2D ( Collider2D col )
	{
        if (col.CompareTag("Player"))
        {
            // The player counts only through its box collider and the lander only through its
            // circle collider; other tags pass with any collider.
            if ( !( col is BoxCollider2D ) ) return;
        }
        else if (col.CompareTag("LunarLander"))
        {
            if ( !( col is CircleCollider2D ) ) return;
        }

        // The sign of the entrant's local x picks the bend direction, pushing the spring away from
        // it.
        float offsetDir = Mathf.Sign( transform.InverseTransformPoint( col.transform.position ).x );
        spring.force = bendForceOnEnter * offsetDir;

        // check cool down
        if ( Time.time - lastSpawnTime > spawnTime )
        {
            // lastSpawnTime starts at negative infinity, so the first entry always spawns; after
            // that a new shower needs more than spawnTime seconds.
            SpawnBubbles();
        }

		isRebounding = true;
	}
	
    void LateUpdate()
    {
	    // is bouncing back?
	    if (isRebounding)
	    {
		    spring.Simulate(Time.deltaTime);
		    SetVertHorizontalOffset(spring.pos);
		    // The spring is simulated only until its speed falls below 0.001, and then it stops
		    // updating until the next entry.
		    if (Mathf.Abs(spring.velocity) < 0.001f)
		    {
			    isRebounding = false;
		    }
	    }
    }

    void SetVertHorizontalOffset(float offset)
    {
        for ( int i = 0; i < bones.Length; ++i )
        {
            bones[ i ].localRotation = bindRotations[ i ];
            // bendFactor needs at least one entry per bone.
            bones[ i ].Rotate( 0.0f, 0.0f, offset * bendFactor[ i ] );
        }
    }

    public void SpawnBubbles()
    {
        // build spawn conditions
        Vector2 dirFactor = Vector2.up;
        // Ten steps of -36 degrees make a full circle, so the bubbles start 3 units around a point
        // 8 units up the plant and move outward at bubbleSpeed.
        Quaternion rot = Quaternion.Euler( 0, 0, -36 );

        Vector2 perpDir = Vector2.right;

        float invPerpFactor = 1.0f;

        float maxDist = 3.0f;

        Vector3 pos = transform.position + transform.up * 8.0f;

        // shower bubbles
        for ( int i = 0; i < 10; ++i )
        {
            BubblePickup bubblePickup = ObjectPoolManager.Instance.bubblePickupPool.objectPool.Get( true );
            bubblePickup.transform.parent = transform;

            Vector3 bubblePosition = maxDist * dirFactor;

            bubblePosition += pos;
            bubblePickup.transform.position = bubblePosition;

            bubblePickup.body2D.velocity = dirFactor * bubbleSpeed * invPerpFactor;
            bubblePickup.body2D.drag = 0.7f;

            dirFactor = rot * dirFactor;
        }

        lastSpawnTime = Time.time;
    }
}
