/*
 * A bubble that can be collected, can merge with other bubbles and can pop. A trigger from another
 * bubble merges the smaller one into this one; the player, or the lander under external control,
 * collects it and adds health. A contact on layer 28 pops it without collecting it. WaitAndExplode
 * handles popping: it frees the bubble's contents and, if the bubble was collected, shrinks it
 * toward the player before destroying it. FixedUpdate drives a squash-and-stretch scale spring and
 * counts down pickupDelay. Reset restores the starting state so that the object can be used again.
 */
using UnityEngine;
using System.Collections;

public class BubblePickup : MonoBehaviour 
{
	public bool canPickup = true;
	public int healthBonus = 0;

	public float pickupDelay = 0.0f;
	public bool explodeOnAwake = false;
	public float explodeDelay = 5.0f;

	/// <summary>
	/// These spring fields hold the spring's current value, target and velocity. bubbleSpringTarget
	/// is the bubble's radius, set from ComputeBubbleRadius when bubbles merge.
	/// </summary>
	[HideInInspector]
	public float bubbleSpring = 1.0f;
	[HideInInspector]
	public float bubbleSpringTarget = 1.0f;
	[HideInInspector]
	public float bubbleSpringVelocity = 0.0f;
	[HideInInspector]
	public bool bubbleScaleWithSpring = true;

	[HideInInspector]
	public bool canMerge = true;
	[HideInInspector]
	public int bubbleCount = 1;



	bool collected = false;
	Animator anim;

	[HideInInspector]
	public Rigidbody2D body2D;
	Collider2D col2D;
	Coroutine explodeCoroutine = null;

    void Awake()
    {
        anim = transform.GetComponent<Animator>();
		body2D = transform.GetComponent<Rigidbody2D>();
		col2D = transform.GetComponent<Collider2D>();

		if(explodeOnAwake)
		{
			explodeCoroutine = StartCoroutine(WaitAndExplode(explodeDelay));
		}
    }

    /// <summary>
    /// Turns off the collider, fixes the scale at the target, and releases every child except those
    /// on layers 16 and 22. Released children spin off under gravity and are destroyed after 2
    /// seconds.
    /// </summary>
    IEnumerator WaitAndExplode(float waitTime) 
    {
        yield return new WaitForSeconds(waitTime);

		col2D.enabled = false;

		bubbleScaleWithSpring = false;
		transform.localScale = Vector3.one * bubbleSpringTarget;

		// A collected bubble skips the pop sound and animation.
		if(!collected)
		{
			AudioManager.Instance.Play("POP", gameObject);
        	anim.enabled = true;
		}

		for (int i = 0; i < transform.childCount; i++)
		{
			Transform childTransform = transform.GetChild(i);
			if(childTransform.gameObject.layer == 16 || childTransform.gameObject.layer == 22)
				continue;
			
			// Kinematic
			Rigidbody2D rb = childTransform.GetComponent<Rigidbody2D>();
			if(rb != null)
			{
				rb.isKinematic = false;
				rb.gravityScale = 1;
				float deathSpin = 300.0f;
				if(Random.Range(0, 2) == 0)
				{
					deathSpin *= -1;
				}
				rb.AddTorque(deathSpin);
			}

			childTransform.parent = null;
			Destroy(childTransform.gameObject, 2.0f);
		}

		explodeCoroutine = null;

		if(collected)
		{
			// Shrinks toward zero while moving toward the player, at a rate of 20 per unscaled
			// second. It ends once the x scale reaches 0.1.
			while(transform.localScale.x > 0.1f)
			{
				transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, 20.0f * Time.unscaledDeltaTime);
				Vector3 collectedPos = Vector3.Lerp(transform.position, GameManager.Instance.player.transform.position, 20.0f * Time.unscaledDeltaTime);
				collectedPos.z = transform.position.z;
				transform.position = collectedPos;
				yield return null;
			}

			var destroyer = transform.GetComponent<Destroyer>();

			if(destroyer != null)
			{
				destroyer.DestroyGameObject();
			}else
			{
				Destroy(gameObject);
			}
		}
    }

    void OnTriggerStay2D(Collider2D other)
    {
		if(collected)
			return;

		if(!canPickup)
			return;
		
		// Trigger colliders never collect the bubble; they can only cause a merge.
		if(other.isTrigger)
		{
			if(canMerge)
			{
				BubblePickup bubblePickup = null;
				// Bubbles in this instance use composite collider.
				if(other.gameObject.layer == 16 || other.gameObject.layer == 22)
				{
					if(other.transform.parent != null)
						bubblePickup = other.transform.parent.GetComponent<BubblePickup>();
				}else if(other.gameObject.layer == 11) // Magnet uses an extra collider.
				{
					bubblePickup = other.transform.GetComponent<BubblePickup>();
				}

				// Only the bubble with the larger or equal count absorbs the other. For example, a
				// count of 3 absorbing 1 moves 0.5 × 1/3 ≈ 0.17 of the way toward the other
				// bubble, and the new count 4 gives a radius of 2.
				if(bubblePickup != null && bubblePickup.canMerge && bubbleCount >= bubblePickup.bubbleCount)
				{
					// Move towards bubble we merge with.
					float relativeBubbleCount = bubblePickup.bubbleCount / (1.0f * bubbleCount);
					float interp = 0.5f * relativeBubbleCount;	
					transform.position = Vector3.Lerp(transform.position, bubblePickup.transform.position, interp);

					bubbleCount += bubblePickup.bubbleCount;
					bubbleSpringTarget = ComputeBubbleRadius(bubbleCount);
					Destroy(bubblePickup.gameObject);
				}
			}
			return;
		}

		bool lunderControl = false;
		if(other.CompareTag("LunarLander")) // If it's the lunar lander, only picks it up if it's under control
		{
			LanderControl lander = GameManager.Instance.lander;
			if(lander.GetExternalControled() != null) // The lander is not controled, you can't pick up
				lunderControl = true;
		}

		if(other.CompareTag("Player") || lunderControl)
		{
			PlayerControl player = GameManager.Instance.player;
			
			// Enduring HP bonus
			PlayerHealth playerHealth = player.GetComponent<PlayerHealth>();
			// Reaching 200 or more resets health to 100 and adds a life, capped at 99, then saves.
			// Lower totals are clamped at 0.
			playerHealth.health += healthBonus * bubbleCount;
			if(playerHealth.health >= 200)
			{
				playerHealth.health = 100;
				GameManager.Instance.life = Mathf.Min(GameManager.Instance.life + 1, 99);
				UIManager.Instance.SetLifeCount(GameManager.Instance.life);
				GameManager.Instance.SavePlayer();
			}else
			{
				playerHealth.health = Mathf.Max(playerHealth.health, 0);
			}
			playerHealth.UpdateHealthBar();

            // If the player is colliding with the bubble, make him bounce on it.
            if (other.CompareTag("Player") && Vector2.Dot(body2D.velocity, other.GetComponent<Rigidbody2D>().velocity) < 0.0f)
            {
				// If the bubble contains air, the player can bounce on it.
				bool containsAir = false;
				for(int i = 0; i < transform.childCount; ++i)
				{
					Transform childTransform = transform.GetChild(i);
					if(childTransform.gameObject.layer == 16 || childTransform.gameObject.layer == 22)
						continue;
					containsAir = true;
				}

				if(containsAir)
					player.ExternalJump();
            }

			AudioManager.Instance.Play("COLLECT", gameObject);
            
			collected = true;
			// Setting collected first makes WaitAndExplode take the collected path.
			explodeCoroutine = StartCoroutine(WaitAndExplode(0.0f));
		}else if(other.gameObject.layer == 28)
		{
			explodeCoroutine = StartCoroutine(WaitAndExplode(0.0f));
			// Popping here blocks any later pickup.
			canPickup = false;
		}
    }

	void FixedUpdate()
	{
		// Scale
		if(bubbleScaleWithSpring)
		{
			MathHelper.SpringSemiImplicitEuler(ref bubbleSpring, ref bubbleSpringVelocity, 
				bubbleSpringTarget, 0.1f, 4.0f * 2.0f * Mathf.PI, Time.deltaTime );  

			Vector3 newBubbleScale = Vector3.one;
			newBubbleScale.x *= bubbleSpring;
			// The y scale mirrors the x overshoot around the target. For example, spring 1.2 and
			// target 1 give an x scale of 1.2 and a y scale of 0.8.
			newBubbleScale.y *= bubbleSpringTarget - (bubbleSpring - bubbleSpringTarget);
			transform.localScale = newBubbleScale;
		}

		// Once the delay runs out, canPickup becomes true even if it was false before.
		if(pickupDelay > 0.0f)
		{
			pickupDelay -= Time.deltaTime;
			if(pickupDelay <= 0.0f)
			{
				canPickup = true;
				pickupDelay = 0.0f;
			}
		}

	}

	/// <summary>
	/// Any explode coroutine that is still running is not stopped here. With explodeOnAwake set,
	/// another one is started.
	/// </summary>
	public void Reset()
	{
		// Scale
		transform.localScale = Vector3.one;

		// Collected ?
		collected = false;
		canPickup = true;
		pickupDelay = 0.0f;

		// Animation
		if(anim != null)
		{
			anim.SetTime(0.0);
			anim.Update(0.0f);
			anim.enabled = false;
		}

		// Collider
		if(col2D != null)
		{
			col2D.enabled = true;
		}

		// Explode 
		if(explodeOnAwake)
		{
			explodeCoroutine = StartCoroutine(WaitAndExplode(explodeDelay));
		}

		// Physics
		body2D.drag = 0.3f;

		// Bubble
		bubbleCount = 1;
		bubbleSpring = 1.0f;
		bubbleSpringTarget = 1.0f;
		bubbleSpringVelocity = 0.0f;
		bubbleScaleWithSpring = true;
		canMerge = true;
	}

	/// <summary>
	/// If a timer is running, it is restarted with delay. Otherwise explodeDelay is used and delay
	/// is ignored.
	/// </summary>
	public void ExplodeOnSpawn(float delay)
	{
		if(explodeCoroutine != null)
		{
			StopCoroutine(explodeCoroutine);
			explodeCoroutine = StartCoroutine(WaitAndExplode(delay));
		}else
		{
			explodeCoroutine = StartCoroutine(WaitAndExplode(explodeDelay));
		}
	}

	/// <summary>
	/// Treats each bubble as a unit-radius circle and returns the radius of one circle with their
	/// total area, which is sqrt(count). For example, a count of 4 gives 2.
	/// </summary>
	public float ComputeBubbleRadius(int count)
	{
		const float sphereArea = Mathf.PI;
		float area = sphereArea * count;
		return Mathf.Sqrt(area / Mathf.PI);
	}
}
