/*
 * Camera-style follower of the Player-tagged object. Without margins it sits exactly at player
 * plus offset. With margins each axis lerps toward the player only once the player is farther away
 * than that axis's margin. The result is then clamped to bounds that Start turns into world
 * positions relative to the follower's starting position.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
	public Vector3 offset;
	public bool useMargin;
	public float xMargin = 1f;
	public float yMargin = 1f;
	public float xSmooth = 8f;
	public float ySmooth = 8f;
	public Vector2 maxXAndY;
	public Vector2 minXAndY;

	Transform player;

	void Start()
	{
		GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
		if(playerObj!=null)player = playerObj.transform;
		if(useMargin)
		{
			// The bounds are entered as offsets from the starting position; Start converts them to
			// world coordinates once.
			maxXAndY = maxXAndY + transform.position.XY();
			minXAndY = minXAndY + transform.position.XY();
			Vector3 snapPoint = (player.position + offset);
			float snapX = Mathf.Clamp(snapPoint.x, minXAndY.x, maxXAndY.x);
			float snapY = Mathf.Clamp(snapPoint.y, minXAndY.y, maxXAndY.y);
			transform.position = new Vector3(snapX,snapY,snapPoint.z);
		}
	}
	 void Update()
  	{
		if (player==null){
			return;
		}
		Vector3 targetCenter = (player.position + offset);
		if(useMargin)
		{
			// The current position is passed as the default target, so an axis whose margin is not
			// exceeded stays where it is.
			Vector2 xy = ComputeMargin(transform.position.x,transform.position.y,targetCenter,Time.deltaTime);
			transform.position = new Vector3(xy.x,xy.y,targetCenter.z);
		}
		else
		{
			transform.position = targetCenter;
		}
  	}
	Vector2 ComputeMargin(float targetX, float targetY, Vector3 playerPosition, float deltaTime)
	{
    	if (CheckXMargin())
    	{
			// Moves a fraction xSmooth*deltaTime of the gap each frame. For example, 8*0.02 closes
			// 16% of the gap.
			targetX = Mathf.Lerp (transform.position.x, playerPosition.x, xSmooth * deltaTime);
		}
		if (CheckYMargin())
		{
			targetY = Mathf.Lerp (transform.position.y, playerPosition.y, ySmooth * deltaTime);
		}
		targetX = Mathf.Clamp (targetX, minXAndY.x, maxXAndY.x);
		targetY = Mathf.Clamp(targetY, minXAndY.y, maxXAndY.y);
		return new Vector2(targetX,targetY);
		
	}
	
	bool CheckXMargin()
	{
		// The margin is measured to the player's position without the offset, while the lerp
		// target includes the offset.
		return Mathf.Abs(transform.position.x - player.position.x) > xMargin;
	}
	
	
	bool CheckYMargin()
	{
		return Mathf.Abs(transform.position.y - player.position.y) > yMargin;
	}
}
