/*
 * Spawns a projectile at the gun at speed, along transform.right when the owner faces right or
 * along a mirrored direction otherwise. It then tags it with the owner, launches it with the
 * owner's gravity and facing, and plays the audio event.
 */
using UnityEngine;
using __Core__;

public class Gun : MonoBehaviour 
{
	public Rigidbody2D rocket;
	public float speed = 20f;
	public string audioEvent;

	Animator anim;
	
	void Awake()
	{
		anim = gameObject.transform.root.gameObject.GetComponent<Animator>();
	}

	public void Fire(ICharacterControl characterCtrl)
	{
        Rigidbody2D rocketInstance = null;
		if (characterCtrl.IsFacingRight()) 
		{
			rocketInstance = 
				Instantiate(rocket, transform.position, Quaternion.identity) as Rigidbody2D;

			rocketInstance.velocity = transform.right * speed;
		} 
		else 
		{
			rocketInstance = 
				Instantiate(rocket, transform.position, Quaternion.identity) as Rigidbody2D;

            // The left-facing direction is the negated reflection of transform.right about the
            // parent's up axis.
            Vector2 velocityDir = -MathHelper.Vector2GetReflect(transform.right, transform.parent.up);
			rocketInstance.velocity = velocityDir * speed;
		}

		Projectile projectile = rocketInstance.GetComponent<Projectile>();

		if(projectile != null)
		{
			projectile.ownerTag = characterCtrl.GetMonoBehaviour().gameObject.tag;
			projectile.Launch(characterCtrl.GetLocalGravity(), 
				characterCtrl.IsFacingRight() == true ? 1.0f : -1.0f, 
				characterCtrl.GetMonoBehaviour().transform);
			// Audio plays only for projectiles with a Projectile component and when an event name
			// is set.
			if(audioEvent.Length > 0)
			{
				AudioManager.Instance.Play(audioEvent, gameObject);
			}
		}
	}
}
