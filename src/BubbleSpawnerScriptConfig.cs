/*
 * Sets up each spawned bubble pickup. It stores the bubble count, sizes the spring to the radius
 * for that count and arms the delayed explosion; objects without a bubble pickup are left
 * unchanged.
 */
using UnityEngine;

[CreateAssetMenu( fileName = "BubbleSpawnerScript", menuName = "SpawnerScript/Bubble", order = 1 )]
public class BubbleSpawnerScriptConfig : SpawnerScriptConfig
{
    public int bubbleCount = 2;
    public float explodeDelay = 5.0f;

    override public void OnSpawn( GameObject gameObject )
    {
        BubblePickup bubblePickup = gameObject.GetComponent<BubblePickup>();
        if ( bubblePickup != null )
        {
            bubblePickup.bubbleCount = bubbleCount;
            bubblePickup.bubbleSpring = bubblePickup.ComputeBubbleRadius( bubbleCount );
            // The target equals the current spring value, so the bubble starts at its full size
            // without springing.
            bubblePickup.bubbleSpringTarget = bubblePickup.bubbleSpring;
            bubblePickup.ExplodeOnSpawn( explodeDelay );
        }
    }
}
