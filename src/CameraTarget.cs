/*
 * When enabled, broadcasts this transform with its radius as an extra camera target and/or its
 * camera modifier, each only if its flag is set, and broadcasts the matching removals when
 * disabled.
 */
using UnityEngine;

class CameraTarget : MonoBehaviour
{
	// tracking target
	public bool addCameraTarget;
	public float radius;

	// universe zoom factor
	public bool addCameraModifier;
	public CameraModifierValue cameraModifier;

	void OnEnable()
	{
		if(addCameraTarget)
		{
			Messenger.Broadcast<Transform, float>("AddCameraTarget", transform, radius);
		}

		if(addCameraModifier)
		{
			Messenger.Broadcast("AddCameraModifier", cameraModifier);
		}
	}
	
	void OnDisable()
	{
		if(addCameraTarget)
		{
			Messenger.Broadcast("RemoveCameraTarget", transform);
		}
		
		if(addCameraModifier)
		{
			Messenger.Broadcast("RemoveCameraModifier", cameraModifier);
		}
	}
	
}
