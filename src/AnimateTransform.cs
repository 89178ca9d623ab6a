/*
 * Applies curve-driven scale and rotation, or a constant spin, relative to the rest transform
 * captured in Awake.
 */
using UnityEngine;

class AnimateTransform : MonoBehaviour {
	public AnimationCurve scaleAnimation;
	public AnimationCurve rotateAnimation;
	public float rotationSpeed;
	public Vector3 rotationAxis;
	/// <summary>
	/// Weight from 0 to 1 that blends the curve angle toward externalRotateAngle and slows the
	/// constant spin toward zero.
	/// </summary>
	[HideInInspector]public float externalAnimateFactor;
	[HideInInspector]public float externalRotateAngle;
	private Vector3 localScale;
	private Quaternion localRotation;

	void Awake() {
		localScale = transform.localScale;
		localRotation = transform.localRotation;
	}
	
	void Update() {
		if (scaleAnimation.length > 0)
		{
			// The curve is sampled at absolute unscaled game time rather than time since Awake.
			transform.localScale = scaleAnimation.Evaluate(GameManager.Instance.unscaledGameTime) * localScale;
		}
		if (rotateAnimation.length > 0)
		{
			// The blended angle is applied on top of the rest rotation, so the pose is recomputed
			// each frame rather than accumulated.
			transform.localRotation = Quaternion.AngleAxis( Mathf.Lerp(rotateAnimation.Evaluate(GameManager.Instance.unscaledGameTime), externalRotateAngle, externalAnimateFactor), rotationAxis ) * localRotation;
		} else if (rotationSpeed != 0.0f)	{
			// With a factor of 0.5 and a speed of 90, the spin is 45 degrees per second about a
			// world-space axis.
			transform.Rotate( rotationAxis, Mathf.Lerp(rotationSpeed * Time.unscaledDeltaTime, 0, externalAnimateFactor), Space.World );
		}
	}
}
