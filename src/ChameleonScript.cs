/*
 * Stretches a chameleon's tongue every physics step. A platform box collider is sized and offset
 * to span from the body to the tongue bone, and a damage collider follows the bone. LateUpdate
 * positions, turns and scales the tongue sprite from the scale and rotation captured in Awake.
 * DestroyTonguePlatform removes all three tongue objects.
 */
using UnityEngine;

public class ChameleonScript : EnemyScript {

	public BoxCollider2D tonguePlatformCollider;
	public CircleCollider2D tongueDamageCollider;
	public Transform tongueDamageSprite;
	public Transform tongueBone;
	Vector3 tongueDamageSpriteScale;
	Quaternion tongueDamageSpriteRotation;

	void Awake()
	{
		tongueDamageSpriteScale = tongueDamageSprite.localScale;
		tongueDamageSpriteRotation =tongueDamageSprite.localRotation;

	}
	void FixedUpdate ()
	{
		if(tonguePlatformCollider == null || tongueDamageCollider == null || tongueBone==null || enemyControl ==null)return;

		float length = Vector3.Distance(tongueBone.position,transform.position);
		Vector2 offset = tonguePlatformCollider.offset;
		if(enemyControl.IsFacingRight())
		{
			// A box centred at half the tongue length, on the side being faced, spans exactly from
			// the body to the tip. For example, a length of 3 gives an offset of 1.5 or -1.5.
			offset.x = length/2f; 

		}
		else
		{
			offset.x = -length/2f; 
		}

		tonguePlatformCollider.offset = offset;
		offset.x *=2f;
		Vector2 size = tonguePlatformCollider.size;
		size.x = length;
		tonguePlatformCollider.size = size;
		// Places the hit area 0.3 units along the bone's up axis, slightly ahead of the tip.
		tongueDamageCollider.transform.position = tongueBone.position + 0.3f * tongueBone.up ;
	}

	void LateUpdate()
	{
		if(tongueDamageSprite!=null)
		{
			tongueDamageSprite.position = tongueBone.position + 0.4f*tongueBone.up;
			// Facing left uses the inverse of the rotation captured in Awake, which mirrors the
			// sprite.
			tongueDamageSprite.localRotation = enemyControl.IsFacingRight() ? tongueDamageSpriteRotation : Quaternion.Inverse(tongueDamageSpriteRotation);
			// Scales the sprite by MathHelper.RangeToRatioClamped of the platform size magnitude
			// over 0 to 3, so the sprite tracks the tongue's extension.
			tongueDamageSprite.localScale = tongueDamageSpriteScale*MathHelper.RangeToRatioClamped(tonguePlatformCollider.size.magnitude,0f,3f);
	
		}
	}
	public void DestroyTonguePlatform()
	{
		if(tonguePlatformCollider !=null)
		{
			// A player riding the platform is unparented first so that destroying the platform
			// does not destroy the player with it. Only the first Player child is released.
			foreach(Transform child in tonguePlatformCollider.transform)
			{
				if(child.CompareTag("Player"))
				{
					
					child.transform.parent = null;
					break;
				}
			}
			DestroyObject(tonguePlatformCollider.gameObject);
		}
		if(tongueDamageCollider!=null)
		{
			DestroyObject(tongueDamageCollider.gameObject);
		}
		if(tongueDamageSprite!=null)
		{
			DestroyObject(tongueDamageSprite.gameObject);
		}
	}

}
