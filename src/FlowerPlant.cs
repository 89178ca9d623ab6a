/*
 * Animates a plant that bends and releases bubble pickups when the player brushes it. Entering the
 * trigger kicks the spring toward one side and may spawn bubbles. Update simulates the spring and
 * turns its position into a rotation on AnimateTransform. The animation factor rises while the
 * spring moves and fades once it rests.
 */
using UnityEngine;

class FlowerPlant : MonoBehaviour
{
	public float spawnTime = 5f;
	float lastSpawnTime = float.NegativeInfinity;
	public float bubbleSpeed = 1.5f;
	public PhysicsHelper.Spring spring;
	public Vector3 spawnerPosition;
	public AnimateTransform animateTransform;
	public float bendForceOnEnter = 20f;
	public float bendFactor = 1f;

	void Update()
	{
		spring.Simulate(Time.deltaTime);
		// The blend rises at 5 per second while the spring moves and decays at 1 per second once
		// nearly still, so the bend eases out slowly.
		if(Mathf.Abs(spring.velocity) < 0.1f)
		{
			animateTransform.externalAnimateFactor =Mathf.Max( animateTransform.externalAnimateFactor- 1f*Time.deltaTime,0f);
		}
		else
		{
			animateTransform.externalAnimateFactor = Mathf.Min(animateTransform.externalAnimateFactor+ 5f*Time.deltaTime,1f);
		}
		animateTransform.externalRotateAngle = spring.pos * bendFactor;
	}
	void OnTriggerEnter2D(Collider2D col)
	{ 
		// Only the player's box collider reacts; other colliders, and the player's other collider
		// shapes, leave through the return.
		if(col.CompareTag("Player") && col is BoxCollider2D)
		{
			
		}
		else
		{
			return;
		}
		// The sign of the player's local x picks the bend direction, so the plant is pushed away
		// from the side it was touched on.
		float factor = Mathf.Sign(transform.InverseTransformPoint(col.transform.position).x);
		spring.force = bendForceOnEnter * factor;
		// Cooldown check. Because lastSpawnTime starts at negative infinity, the first contact
		// always spawns.
		if(Time.time - lastSpawnTime > spawnTime)
		{
			SpawnBubbles();
		}
	}
	public void SpawnBubbles()
	{
		Vector3 spawnPoint = transform.TransformPoint(spawnerPosition);

		AudioManager.Instance.Play("SPAWN",this.gameObject);
		// Takes a pickup from the shared pool and parents it to the plant. It is launched along
		// the plant's up axis and blocked from pickup for 0.3 seconds. It is set to two bubbles,
		// with its spring radius set directly to the target radius so it does not grow in.
		var pickupInstance = ObjectPoolManager.Instance.bubblePickupPool.objectPool.Get(true);
		pickupInstance.transform.parent = transform;
		pickupInstance.transform.position = spawnPoint;
		pickupInstance.body2D.velocity = transform.up * bubbleSpeed;
		pickupInstance.body2D.drag = 0.6f;
		pickupInstance.canPickup = false;
		pickupInstance.pickupDelay = 0.3f;
		pickupInstance.bubbleCount = 2;
		pickupInstance.bubbleSpring = pickupInstance.ComputeBubbleRadius(pickupInstance.bubbleCount);
		pickupInstance.bubbleSpringTarget = pickupInstance.bubbleSpring;
		lastSpawnTime = Time.time;
	}
}
