/*
 * On touching the player, plays a sound, adds a bomb, resets the jet-pack time and destroys its
 * root object. On ground contact it lands once.
 */
using UnityEngine;

public class BombPickup : MonoBehaviour {

	public AudioClip pickupClip;

	private Animator anim;
	private bool landed;

	void Awake ()
	{
		anim = transform.root.GetComponent<Animator>();
	}
	
	
	void OnTriggerEnter2D (Collider2D other)
	{
		if(other.CompareTag("Player"))
		{
			AudioSource.PlayClipAtPoint(pickupClip, transform.position);
			other.GetComponent<LayBombs>().bombCount++;
			other.GetComponent<PlayerControl>().jetPackTime = 0;
			Destroy(transform.root.gameObject);
		}else if(other.CompareTag("Ground") && !landed)
		{
			anim.SetTrigger("Land");
			transform.parent = null;
			gameObject.AddComponent<Rigidbody2D>();
			// Stops later ground contacts from adding another Rigidbody2D.
			landed = true;
		}
	}
}
