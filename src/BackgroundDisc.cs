/*
 * Redraws a disc in the background camera so that it stays over its original place in the main
 * camera's view. Its rest position is taken from the main view and re-projected into the
 * background camera at a depth pushed back by viewportOffset. Its scale is matched by measuring
 * how large one main-camera world unit appears at that depth. A curve on the main camera's
 * distance then adjusts the size.
 */
using UnityEngine;

public class BackgroundDisc : MonoBehaviour {
	public AnimationCurve animationCurve;
	
	Vector3 localPosition;
	private Vector3 localScale = Vector3.one;
	WorldSystem worldSystem;
	public float viewportOffset = 250f;
	public float scaleOffset = 1f;

	// Use this for initialization
	void Awake () {
		localPosition = transform.localPosition;
		localScale = transform.localScale;

		// Expects a SceneController on the root object, and looks up the world system for its
		// scene.
		var sceneController = transform.root.GetComponent<SceneController>();
		worldSystem = UniverseManager.Instance.GetWorldSystem(sceneController.scene);
	}

	void LateUpdate(){
		Camera backgroundCam = GameManager.Instance.backgroundCamera;

		// Uses the stored local position through the parent, so the disc's previous screen
		// placement never feeds back into where it is tracked.
		Vector3 trackObjectPosition = transform.parent.TransformPoint(localPosition);
		// A second point one unit to the right serves to measure scale after projection.
		Vector3 trackObjectPosition1 = trackObjectPosition + Vector3.right;

		Vector3 viewportPosition = Camera.main.WorldToViewportPoint(trackObjectPosition);
		Vector3 viewportPosition1 = Camera.main.WorldToViewportPoint(trackObjectPosition1);

		// Pushes both points the same extra depth into the background camera's space.
		viewportPosition.z += viewportOffset;
		viewportPosition1.z += viewportOffset;

		trackObjectPosition = backgroundCam.ViewportToWorldPoint(viewportPosition);
		trackObjectPosition1 = backgroundCam.ViewportToWorldPoint(viewportPosition1);

		transform.position = trackObjectPosition;

		// This is the background-space length of one main-camera unit; a scaleOffset of 2 halves
		// it.
		float distance = (trackObjectPosition - trackObjectPosition1).magnitude;
		distance = distance/ scaleOffset;

		// The curve input is the main camera's distance from z = 0 divided by 10000, so z = -5000
		// samples the curve at 0.5.
		float animatedValue = this.animationCurve.Evaluate(Mathf.Abs(Camera.main.transform.position.z / 10000));
		transform.localScale = animatedValue * distance * localScale;
	}
}
