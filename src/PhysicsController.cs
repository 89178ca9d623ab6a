/*
 * On Awake, tells 2D physics to ignore collisions between each configured collider pair.
 */
using UnityEngine;

public class PhysicsController : MonoBehaviour {

	public IgnoreCollisionPair[] ignoreCollisionPairs;

	void Awake () 
	{
		foreach (IgnoreCollisionPair pair in ignoreCollisionPairs)
		{
			Physics2D.IgnoreCollision(pair.collider1, pair.collider2);
		}
	}
	
	[System.Serializable]
	public class IgnoreCollisionPair
	{
		public Collider2D collider1;
		public Collider2D collider2;
	}
}
