/*
 * Every spawnTime seconds after an initial spawnDelay, fires a random prefab from projectiles
 * along this object's up direction at speed. No more than spawnLimit spawned projectiles are alive
 * at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileSpawner : MonoBehaviour 
{

	public	Projectile[]		projectiles;
	public	float				spawnTime = 5.0f;
	public	float				spawnDelay = 3.0f;
	public	int					spawnLimit = 10;
	public	float				speed = 20.0f;
	public	LocalGravity		localGravity;
	
	private	List<GameObject>	spawnedProjectiles = new List<GameObject>();
	
	void Start () 
	{
		InvokeRepeating("Spawn", spawnDelay, spawnTime);
	}
	
	void Spawn () 
	{
		// Destroyed objects compare equal to null in Unity, so pruning them keeps the limit
		// counting only live projectiles.
		spawnedProjectiles.RemoveAll(delegate(GameObject spawnedProjectile){
			return (spawnedProjectile == null);
		});
		
		if(spawnedProjectiles.Count < spawnLimit)
		{
			int index = Random.Range(0,projectiles.Length);
			Projectile projectile = Instantiate(projectiles[index], transform.position, transform.rotation) as Projectile;
			spawnedProjectiles.Add(projectile.gameObject);
			projectile.GetComponent<Rigidbody2D>().velocity = transform.up*speed;
			projectile.ownerTag = gameObject.tag;
			// horizontalScale 0 keeps the projectile's stall and reversal check off.
			projectile.Launch(localGravity,0.0f,transform);
		}
	}
}
