/*
 * Moves the background camera with the main camera's reference point and applies universe-offset
 * shifts while enabled.
 */
using UnityEngine;

public class BackgroundCamera : MonoBehaviour {

	void Start () {
	}
	
	void OnEnable(){
		// Registered only while enabled, so a disabled camera ignores offsets.
		Messenger.AddListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
	}

	void OnDisable(){
		Messenger.RemoveListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
	}
	

	/// <summary>
	/// Runs in LateUpdate, after other scripts have moved the main camera this frame.
	/// </summary>
	void LateUpdate () {
		//Match camera movement with screen ref movement
		Vector3 position = GameManager.Instance.cameraRefPosition;
		// Projects the reference point onto the z = 0 plane and takes its main-camera viewport
		// position.
		position.z = 0;
		position = Camera.main.WorldToViewportPoint(position);

		position.z = 500.0f;
		// Finds the point at depth 500 along the same viewport ray, and uses its flattened offset
		// from the main camera to place this camera relative to the reference.
		position = Camera.main.transform.position - Camera.main.ViewportToWorldPoint(position);
		position.z = 0;

		transform.position = GameManager.Instance.cameraRefPosition + position;
	}

	void OnUniverseOffset(Vector3 offset){
		transform.position += offset;
	}
}
