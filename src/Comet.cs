/*
 * Moves a comet around the lander, choosing at random each frame between coasting along its
 * velocity and accelerating toward a point `distance` away from the lander. After its time runs
 * out it only coasts, and it is destroyed once more than 300 units away. A coroutine checks every
 * bubbleTime seconds whether the trail touches the lander and grants health.
 */
using UnityEngine;
using System.Collections;

public class Comet : MonoBehaviour
{
	// health bubble trail
	public TrailMeshRenderer trail;

	// Settings
	public float distance = 20f;
	public float acceleration = 10f;
	public float friction = 0.9f;
	public float time = 10f;
	public float bubbleTime = 1f;

	Vector3 velocity = Vector3.zero;


	void Awake()
	{
		StartCoroutine(CheckBubble());
	}

	void OnEnable()
	{
		Messenger.AddListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);	
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);	
	}
	
	void Update()
	{
		LanderControl lander = GameManager.Instance.lander;

		Vector3 landerPosition = lander.transform.position;

		Vector3 targetPosition = landerPosition + lander.transform.up * distance;
		PointOfInterest targetPOI = UIManager.Instance.radarPOI;

		if(targetPOI != null)
		{
			float scaleFactor = UniverseManager.Instance.scaleFactor;
			Vector2 localPosition = transform.position;
			localPosition *= scaleFactor;
			Vector2 systemPosition = UniverseManager.Instance.GetCurrentWorldSystemScaledPosition();

			Vector3 direction = targetPOI.universePosition - (systemPosition + localPosition);
			
			if(Random.Range(0f,1f) < 0.7f)
			{
				// On 70% of frames it aims along the direction to the radar point of interest,
				// computed in scaled universe coordinates; otherwise it aims at the midpoint of
				// that point and the point ahead of the lander.
				targetPosition = landerPosition + direction.normalized * distance;
			}
			else
			{
				targetPosition = 0.5f * (targetPosition + landerPosition + direction.normalized * distance);
			}
		}

		float deltaLander = (landerPosition - transform.position).magnitude;
		
		// The lifetime counts down only while the comet is within 1.5 × distance of the lander.
		if(deltaLander < 1.5f * distance)
		{
			time -= Time.deltaTime;
		}
		
		Vector3 position = transform.position;
		position += velocity * Time.deltaTime;
		
		// friction is the fraction of velocity lost per second: with 0.9, one second leaves 0.1 of
		// the velocity at any frame rate.
		float damping = Mathf.Pow(1f - friction, Time.deltaTime);
		velocity *= damping;

		// Once time is below zero this branch always runs; before that it runs on 70% of frames.
		if(time < 0f || Random.Range(0f,1f) < 0.7f)
		{
			velocity += velocity.normalized * acceleration * Time.deltaTime;

			if(deltaLander > 300f)
			{
				Destroy(gameObject);
			}
		}
		else
		{
			Vector3 deltaTarget = targetPosition - position;
			deltaTarget.z = 0;
			velocity += deltaTarget.normalized * acceleration * Time.deltaTime;
		}
		
		Vector3 velocityDirection = velocity;

		if(velocityDirection.sqrMagnitude > Mathf.Epsilon)
		{
			// Points the comet's forward opposite its travel, with world Z as up.
			transform.rotation = Quaternion.LookRotation(-velocityDirection.normalized, Vector3.forward);
		}
		
		transform.position = position;
	} // Update


	IEnumerator CheckBubble()
	{
		while(true)
		{
			Vector3 landerPosition = GameManager.Instance.lander.transform.position;

			if(trail.TrailIntersect(landerPosition, 1f)){

				PlayerControl player = GameManager.Instance.player;
				
				PlayerHealth health = player.GetComponent<PlayerHealth>();
				
				// Each hit adds 1 health; reaching 200 turns into an extra life, capped at 99,
				// resets health to 100 and saves the player.
				health.health ++;
				
				if(health.health >= 200)
				{
					health.health = 100;
					GameManager.Instance.life = Mathf.Min(GameManager.Instance.life +1,99);
					UIManager.Instance.SetLifeCount(GameManager.Instance.life);
					GameManager.Instance.SavePlayer();
				}
				else{ health.health = Mathf.Max(health.health, 0); }
				
				health.UpdateHealthBar();
				
				AudioManager.Instance.Play("COLLECT", gameObject);
			}

			yield return new WaitForSeconds(bubbleTime);
		}
	}

	void OnUniverseOffset(Vector3 offset)
	{
		transform.position += offset;
	}
}
