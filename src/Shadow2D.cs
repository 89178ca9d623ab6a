/*
 * Projects a sprite shadow for ownerObject each frame onto Ground-layer colliders along the
 * owner's local gravity, fading and shrinking it with distance.
 */
using UnityEngine;
using System.Linq;

public class Shadow2D : MonoBehaviour
{
    public Transform ownerObject;

    public float maxShadowDistance = 20F;

    private SpriteRenderer shadowSprite;
    private Vector3 startingLocation;
    private float startingAlpha;
    private Vector3 originalScale;
    private int defaultTerrainLayerMask;

    // Use this for initialization
    void Start()
    {
        shadowSprite = GetComponent<SpriteRenderer>();
        // Keeps the shadow's initial offset from its owner as the ray's starting point.
        startingLocation = transform.position - ownerObject.position;
        startingAlpha = shadowSprite.color.a;
        originalScale = transform.localScale;
        defaultTerrainLayerMask = 1 << LayerMask.NameToLayer("Ground");
    }
    
    // Update is called once per frame
    void Update()
    {
        Vector3 gravityDirection = (Vector3)Messenger.Send<Vector2>(ownerObject.gameObject, "GetLocalGravity");

        float castDistance = maxShadowDistance;

        // Project the shadow: Test from the starting location to the gravity direction to see if 
        // it collides with anything
        Vector3 startRayCast = ownerObject.position + startingLocation;
        // The ray's length is maxShadowDistance times the length of the gravity vector.
        Vector3 endRayCast = startRayCast + castDistance * gravityDirection;

        var hit = PhysicsHelper.Linecast2D(startRayCast, endRayCast, defaultTerrainLayerMask, false);
        if (hit)
        {
            endRayCast = hit.point;
            // Moves the shadow 0.1 past the hit point along gravity.
            endRayCast += gravityDirection * 0.1f;

            // Calculate the alpha
            float alpha = (1F - hit.fraction);
            // fraction is how far along the ray the hit lies. A hit a quarter of the way gives
            // alpha 0.75, so the sprite gets 0.75 × startingAlpha and its scale becomes 0.75 ×
            // originalScale.
            shadowSprite.color = new Color(255, 255, 255, startingAlpha * alpha);

            // Set the scale
            transform.localScale = originalScale * alpha;

            // Orient the shadow against the direction of gravity
            transform.rotation = Quaternion.LookRotation(Vector3.forward, -gravityDirection);
        }
        else
        {
            // If the ray hasn't hit anything, make the shadow disappear
            shadowSprite.color = Color.clear;
        }

        // Place shadow at determined location
        transform.position = endRayCast;
    }
}
