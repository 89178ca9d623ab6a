/*
 * Sizes a circle collider to a sphere's cross-section at its parent's depth.
 */
using UnityEngine;

class Boulder : MonoBehaviour
{
	CircleCollider2D circleCollider;
	float boulderRadius;

	void Awake ()
	{
		circleCollider = GetComponent<CircleCollider2D>();
		// Cached because the radius is overwritten each frame.
		boulderRadius = circleCollider.radius;
	}
	
	void Update()
	{
		float z = transform.parent.position.z;

		Vector3 pos = transform.position;
		pos.z = 0.0f;
		transform.position = pos;

		if(Mathf.Abs(z) >= boulderRadius)
		{
			circleCollider.enabled = false;
			return;
		}

		// Equals sqrt(r² − z²). For example, r 1 and z 0.6 give 0.8.
		float radius = Mathf.Sin(Mathf.Acos(z / boulderRadius)) * boulderRadius;
		circleCollider.radius = radius;
		circleCollider.enabled = true;
	}
}
