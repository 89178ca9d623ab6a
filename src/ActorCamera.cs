/*
 * Holds a camera parameter set that can be blended in and out over time. CameraModifierValue
 * carries target field of view, distance, tracking settings and blend settings. CameraModifier
 * owns one of these and keeps a 0..1 blend factor. Each UpdateModifierValue call advances that
 * factor and lerps a caller-supplied value, passed by reference and changed in place, toward the
 * modifier's targets.
 */
using UnityEngine;

[System.Serializable]
public class CameraModifierValue {
	public float fieldOfView = 15;
	public float distance = 100;						// How far the limits bounds zoom to
	public float trackOffset;
	public float trackVelocity = 10;
	public TrackMode trackMode = TrackMode.Target;
	public Transform trackTarget;
	public Vector3 trackTargetOffset = Vector3.zero;
	public float blendTime;
	public Interpolate.EaseType easeType;
	
	public bool unscaledTime;

	[HideInInspector]
	public float lerpFactor = 0;

	[HideInInspector]
	public float factor = -1;

	public enum TrackMode { 
		None,
		Target,
	};

	/// <summary>
	/// Copies the settings only: lerpFactor and factor are left untouched on the destination.
	/// </summary>
	public void CopyTo(ref CameraModifierValue modifierValue) {
		modifierValue.fieldOfView = fieldOfView;
		modifierValue.distance = distance;
		modifierValue.trackOffset = trackOffset;
		modifierValue.trackVelocity = trackVelocity;
		modifierValue.trackMode = trackMode;
		modifierValue.trackTarget = trackTarget;
		modifierValue.trackTargetOffset = trackTargetOffset;
		modifierValue.blendTime = blendTime;
		modifierValue.easeType = easeType;
		modifierValue.unscaledTime = unscaledTime;
	}
}

public class CameraModifier {
	public bool enabled;
	public float factor;
	public CameraModifierValue modifierValue;
	
	public CameraModifier(CameraModifierValue modifierValue) {
		this.modifierValue = modifierValue;
		this.enabled = true;
		this.factor = 0f;
	}

	public bool UpdateModifierValue(ref CameraModifierValue appliedValue) { 

		float deltaTime = modifierValue.unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime; 

		if (enabled == true) {
			if (modifierValue.factor >= 0) {
				factor = modifierValue.factor;
			} else {
				// Worked example: with blendTime 0.5 and deltaTime 0.1 the factor rises by 0.2 per
				// call and reaches 1 after five calls. With a blendTime of 0 or less it jumps
				// straight to 1, and on disable straight to 0.
				factor = (modifierValue.blendTime > 0) ? Mathf.Clamp01(factor + (deltaTime/modifierValue.blendTime)) : 1;
			}
		} else {
			factor = (modifierValue.blendTime > 0) ? Mathf.Clamp01(factor - (deltaTime/modifierValue.blendTime)) : 0;
		}

		// properties that effect the main camera transform
		appliedValue.lerpFactor = Interpolate.Ease(modifierValue.easeType, factor);
		// A target of zero or less means "leave unchanged", so only fields set positive are
		// blended.
		if (modifierValue.fieldOfView > 0f) {
			appliedValue.fieldOfView = Mathf.Lerp(appliedValue.fieldOfView, modifierValue.fieldOfView, appliedValue.lerpFactor);
		} 
		if (modifierValue.distance > 0f) {
			appliedValue.distance = Mathf.Lerp(appliedValue.distance, modifierValue.distance, appliedValue.lerpFactor);
		} 
		if (modifierValue.trackOffset > 0f) {
			appliedValue.trackOffset = Mathf.Lerp(appliedValue.trackOffset, modifierValue.trackOffset, appliedValue.lerpFactor);
		} 
		if (modifierValue.trackVelocity > 0f) {
			appliedValue.trackVelocity = Mathf.Lerp(appliedValue.trackVelocity, modifierValue.trackVelocity, appliedValue.lerpFactor);
		}

		if (enabled == true) {
			appliedValue.trackMode = modifierValue.trackMode;
		}
		if (modifierValue.trackTarget != null && enabled == true) {
			appliedValue.trackTarget = modifierValue.trackTarget; 
			appliedValue.trackTargetOffset = modifierValue.trackTargetOffset;
		}

		// properties that control how the individual camera property updates
		if (modifierValue.unscaledTime == true) {
			appliedValue.unscaledTime = modifierValue.unscaledTime;
		} 

		if (enabled == false) {
			// While disabled, the eased factor is stored negated, so its sign marks blending out
			// and its magnitude still gives the amount.
			appliedValue.lerpFactor *= -1;
		}

		// Returns false once the modifier is disabled and fully blended out, when it no longer
		// affects the result.
		return enabled || factor > 0;
	}
}
