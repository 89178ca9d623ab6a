/*
 * Rocket that removes itself after 2 seconds. Hitting an Enemy sends 10 damage and spawns an
 * explosion. Hitting a BombPickup detonates the bomb and removes its hierarchy without an
 * explosion. Any other non-Player collider just explodes it.
 */
using UnityEngine;

public class Rocket : MonoBehaviour {
	public GameObject explosion;

	void Start () {
		Destroy(gameObject, 2);
	}

	void OnExplode() {
		// Random rotation about z between 0 and 360 degrees.
		Quaternion randomRotation = Quaternion.Euler(0f, 0f, Random.Range(0f, 360f));
		Instantiate(explosion, transform.position, randomRotation);
	}

	void OnTriggerEnter2D (Collider2D col) {
		if(col.CompareTag("Enemy"))
		{
			Messenger.Send<DamageEvent>(col.gameObject, "Damage", new DamageEvent { damageSender = gameObject, damageAmount = 10 });
			OnExplode();
			Destroy(gameObject);
		} 
		else if(col.CompareTag("BombPickup"))
		{
			col.gameObject.GetComponent<Bomb>().Explode();
			Destroy(col.transform.root.gameObject);
			Destroy(gameObject);
		}
		else if(!col.gameObject.CompareTag("Player"))
		{
			OnExplode();
			Destroy(gameObject);
		}
	}
}
