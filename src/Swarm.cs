/*
 * Spawns a swarm of prefab copies as children and steers them every frame. The member closest to
 * the goal heads for the goal, and the rest head for that leader, with random forward bursts and
 * friction. Spawning is gradual through a coroutine, and Update skips empty slots, so a partly
 * spawned swarm already moves.
 */
using UnityEngine;
using System.Collections;

public class Swarm : MonoBehaviour
{
    public Transform[] prefabs;
    public Transform   goal;
    Transform[]        particles;
    Vector3[]          velocities;

    public int   spawn = 10;
    public float spawnDelay = 0.3f;
    public float radius = 10.0f;
    public float speed = 5.0f;
    public float acceleration = 10.0f;
    public float friction = 0.9f;

    void Start()
    {
        particles = new Transform[ spawn ];
        velocities = new Vector3[ spawn ];

        StartCoroutine( Spawn() );
    }

    void Update()
    {
        int closestId = -1;
        float minDistSqr = Mathf.Infinity;
        Vector3 closestPoint = Vector3.zero;
        // When the goal is this object itself the target is the local origin; otherwise the goal's
        // local position is compared with the children's local positions.
        Vector3 goalPos = goal != transform ? goal.localPosition : Vector3.zero;
        for ( int i = 0; i < particles.Length; i++ )
        {
            if ( particles[ i ] == null ) continue;

            Vector3 pos = particles[ i ].localPosition;
            Vector3 goalToParticle = goalPos - pos;
            float distSqr = goalToParticle.sqrMagnitude;
            if ( distSqr < minDistSqr )
            {
                minDistSqr = distSqr;
                closestPoint = pos;
                closestId = i;
            }
        }

        // Friction is applied per second so it doesn't depend on frame rate: with friction 0.9,
        // speed keeps 0.1 of itself per second, about 0.964 per frame at 0.016 s.
        float powFactor = Mathf.Pow( 1.0f - friction, Time.deltaTime );
        for ( int i = 0; i < particles.Length; i++ )
        {
            if ( particles[ i ] == null ) continue;

            Vector3 pos = particles[ i ].localPosition;
            Vector3 vel = velocities[ i ];

            // Position moves with the velocity from before this frame's changes.
            pos += velocities[ i ] * Time.deltaTime;
            vel *= powFactor;

            // On about 70% of frames a member speeds up along its own heading; otherwise it turns
            // toward the leader, or the leader turns toward the goal.
            if ( Random.Range( 0.0f, 1.0f ) < 0.7f )
            {
                vel += vel.normalized * acceleration * Time.deltaTime;
            }
            else
            {
                if ( i == closestId )
                {
                    vel += ( goalPos - pos ).normalized * acceleration * Time.deltaTime;
                }
                else
                {
                    vel += ( closestPoint - pos ).normalized * acceleration * Time.deltaTime;
                }
            }

            particles[ i ].localPosition = pos;
            // Each member faces against its velocity.
            particles[ i ].localRotation = Quaternion.LookRotation( -vel.normalized, Vector3.up );
            velocities[ i ] = vel;
        }
    }

    IEnumerator Spawn()
    {
        // Waits one second before the first spawn; only the first prefab is ever used.
        yield return new WaitForSeconds( 1.0f );

        int spawned = 0;
        while ( spawned < spawn )
        {
            particles[ spawned ] = Instantiate( prefabs[ 0 ], transform.position, transform.rotation ) as Transform;
            particles[ spawned ].parent = transform;
            Vector3 position = Random.insideUnitSphere * radius;
            particles[ spawned ].localPosition = position;
            velocities[ spawned ] = Random.insideUnitSphere * speed;

            spawned += 1;
            yield return new WaitForSeconds( spawnDelay );
        }
    }
}
