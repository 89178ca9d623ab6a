/*
 * Keeps this object at a target's position plus a local offset rotated and scaled by the target
 * and a world offset, and can hold the rotation it had in Awake.
 */
using UnityEngine;

public class FollowTransform : MonoBehaviour
{
	public Vector3 offset;
    public Vector3 localOffset;
	public Transform target;
	public bool freezeRotation = false;
	Quaternion rotation;
	void Awake()
	{
		rotation = transform.rotation;
	}
	void LateUpdate ()
	{
		if(target!=null)
		{
			transform.position = target.position + target.TransformVector(localOffset) + offset;
		}
		if(freezeRotation)
		{
			transform.rotation = rotation;
		}
	}
}
