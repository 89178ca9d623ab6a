/*
 * Explode spawns the explosion prefab, unrotated, at the bomb's position.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {
	public GameObject explosion;

	public void Explode() {
		Instantiate(explosion, transform.position, Quaternion.identity);
	}
}
