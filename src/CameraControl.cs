/*
 * Moves the camera in X/Y toward a tracked point using a mass-spring-damper, and sets its Z
 * distance and field of view from a stack of camera modifiers plus the user's zoom. Messenger
 * events add and remove modifiers and an extra target. Each Update merges the modifier stack into
 * appliedModifier and may switch which transform is followed. TrackTarget normally runs from
 * FixedUpdate; while time is frozen and the modifier asks for unscaled time, Update runs it
 * instead in 0.02 s steps. LateUpdate carries the camera along with any "Ground"-tagged ancestor
 * of the target, and Teleport clears the accumulated motion state.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraControl : MonoBehaviour
{
	public float xMargin = 1f;
	public float yMargin = 1f;
	public float xSmooth = 8f;
	public float ySmooth = 8f;
	public float damping = 3.9f;
	public float springStiffness = 30f;
	public float mass = 0.5f;
	public float inputZoomSpeed = 0.5f;
	public float inputZoomDistance = 5f;

	/// <summary>
	/// Added to the target's position when building trackPosition; taken from the active modifier's
	/// trackTargetOffset and zero while following the player.
	/// </summary>
	Vector3 targetOffset = Vector3.zero;
	/// <summary>
	/// Spring velocity carried between TrackTarget steps; it stays in the X/Y plane because
	/// deltaDiff.z is zeroed before it feeds the spring.
	/// </summary>
	Vector3 velocity = Vector3.zero;
	/// <summary>
	/// Difference between the old and new aim points, captured when the followed transform changes;
	/// TrackTarget scales it by targetSwitchOffsetFactor so the goal does not jump.
	/// </summary>
	Vector3 targetSwitchOffset = Vector3.zero;	
	/// <summary>
	/// Active modifier wrappers in insertion order; re-adding a value moves its entry to the end.
	/// </summary>
	List<CameraModifier> cameraModifiers = new List<CameraModifier>();

	/// <summary>
	/// Merge of defaultModifier and all live modifiers, rebuilt at the start of every Update and
	/// read by tracking and zoom.
	/// </summary>
	CameraModifierValue appliedModifier = new CameraModifierValue();

	[HideInInspector]
	public float inputZoom;

	// hack for storing custom fov for secondary camera
	public CameraModifierValue defaultModifier;
	public Camera backgroundCamera;
	/// <summary>
	/// Base field of view of the background camera, read in Awake; inputZoom is added to it every
	/// Update.
	/// </summary>
	float bgCamFieldOfView = 15f;

	Transform target;
	Transform player;
	Rigidbody2D playerRigidBody2D;
	Rigidbody2D targetRigidBody2D;
	/// <summary>
	/// Point the spring pulls toward; left unchanged while there is no target, so the camera
	/// settles on the last tracked spot.
	/// </summary>
	Vector3 trackPosition;
	float targetSwitchOffsetFactor;
	Transform supportTransform;
	Vector3 supportPosition;

	Camera controlledCamera;

	/// <summary>
	/// Frame of the last FixedUpdate that tracked, so Update does not add unscaled steps in the
	/// same frame.
	/// </summary>
	int fixedUpdateFrame;
	/// <summary>
	/// Unscaled time not yet used up in 0.02 s steps while time is frozen.
	/// </summary>
	float internalTime = 0f;

	bool inputZoomReset;
	/// <summary>
	/// Orientation offset currently folded into inputZoom: 5 in portrait, 0 in landscape.
	/// </summary>
	float inputZoomOffset;

	void Awake()
	{
		// Needs an object tagged "Player" at wake time; it becomes the first target and its rigid
		// body the first look-ahead source.
		controlledCamera = GetComponent<Camera>();
		player = GameObject.FindGameObjectWithTag("Player").transform;
		playerRigidBody2D = player.GetComponent<Rigidbody2D>();
		trackPosition = player.position;
		target = player;
		targetRigidBody2D = playerRigidBody2D;

		// Applies the default field of view and distance at once, so the first frame already has
		// the default framing.
		if (defaultModifier != null)
		{
			controlledCamera.fieldOfView = defaultModifier.fieldOfView;
			Vector3 pos = transform.position;
			pos.z = -defaultModifier.distance;
			transform.position = pos;
		}

		if (backgroundCamera != null)
		{
			bgCamFieldOfView = backgroundCamera.fieldOfView;
		}
	}

	void OnEnable()
	{
		// Listeners are bound to this gameObject; OnDisable removes the same seven, so a disabled
		// camera stops reacting.
		Messenger.AddListener(gameObject,"Death", new Callback(OnPlayerDeath));
		Messenger.AddListener(gameObject,"Resurect", new Callback(OnPlayerResurect));
		Messenger.AddListener<Vector3>(gameObject,"UniverseOffset", OnUniverseOffset);
		Messenger.AddListener<CameraModifierValue>(gameObject,"AddCameraModifier", OnAddCameraModifier);
		Messenger.AddListener<CameraModifierValue>(gameObject,"RemoveCameraModifier", OnRemoveCameraModifier);
		Messenger.AddListener<Transform, float>(gameObject,"AddCameraTarget", OnAddCameraTarget);
		Messenger.AddListener<Transform>(gameObject,"RemoveCameraTarget", OnRemoveCameraTarget);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(gameObject,"Death", new Callback(OnPlayerDeath));
		Messenger.RemoveListener(gameObject,"Resurect", new Callback(OnPlayerResurect));
		Messenger.RemoveListener<Vector3>(gameObject,"UniverseOffset", OnUniverseOffset);
		Messenger.RemoveListener<CameraModifierValue>(gameObject,"AddCameraModifier", OnAddCameraModifier);
		Messenger.RemoveListener<CameraModifierValue>(gameObject,"RemoveCameraModifier", OnRemoveCameraModifier);
		Messenger.RemoveListener<Transform, float>(gameObject,"AddCameraTarget", OnAddCameraTarget);
		Messenger.RemoveListener<Transform>(gameObject,"RemoveCameraTarget", OnRemoveCameraTarget);
	}

	bool CheckXMargin()
	{
		// True when the target is more than xMargin away horizontally; needs a non-null target.
		return Mathf.Abs(transform.position.x - target.position.x) > xMargin;
	}

	bool CheckYMargin()
	{
		return Mathf.Abs(transform.position.y - target.position.y) > yMargin;
	}
	
	void Update()
	{
		// Allow camera updates for unscaled ticks
		if(Time.timeScale == 0 && appliedModifier.unscaledTime && fixedUpdateFrame != Time.frameCount)
		{
			// Real time is used up in fixed 0.02 s steps, matching FixedUpdate-style stepping:
			// 0.05 s gives two steps and leaves 0.01 for the next frame.
			internalTime += Time.unscaledDeltaTime;

			while (internalTime > 0.02f)
			{
				internalTime -= 0.02f;
				TrackTarget(0.02f);
			}
		}

		// update for camera modifier changes
		UpdateCameraModifierValues();

		// Portrait screens get 5 extra degrees of field of view on top of the user's zoom.
		float screenOffset = (Screen.height > Screen.width)?5f:0f;
		if(screenOffset != inputZoomOffset)
		{
			// Swaps the old orientation offset for the new one so the user's zoom survives
			// rotation: 1 in landscape becomes 6 in portrait.
			inputZoom -= inputZoomOffset;
			inputZoomOffset = screenOffset;
			inputZoom += inputZoomOffset;
		}

		// use input for dynamic zoom
		if(InputManager.Instance.zoomOffset != 0f)
		{
			inputZoom -= InputManager.Instance.zoomOffset * inputZoomSpeed *  Time.unscaledDeltaTime;
			// Keeps the zoom in a 7-wide band around the orientation offset: -2..5 in landscape,
			// 3..10 in portrait.
			inputZoom = Mathf.Clamp(inputZoom, -2f + screenOffset, 5f + screenOffset);
			inputZoomReset = false;
		}
		// reset back to default if double tap

		else
		{
			if(InputManager.Instance.tap == InputManager.Tap.Double)
			{
				// Once set, the reset keeps easing the zoom back every frame until a zoom input
				// clears it.
				inputZoomReset = true;
			}
			
			if(inputZoomReset)
			{
				// Eases toward the orientation offset, which is zero user zoom; the rate follows
				// frame time.
				inputZoom = Mathf.Lerp(inputZoom, screenOffset, 5f * Time.unscaledDeltaTime);	
			}
		}

		// final
		controlledCamera.fieldOfView = appliedModifier.fieldOfView + inputZoom;

		if(backgroundCamera != null)
		{
			backgroundCamera.fieldOfView = bgCamFieldOfView + inputZoom;
		}
	}

	void FixedUpdate()
	{
		// ignore fixed updates while time is frozen
		if(Time.timeScale == 0) return;

		// Inside FixedUpdate, Time.deltaTime is the fixed timestep.
		TrackTarget(Time.deltaTime);
		fixedUpdateFrame = Time.frameCount;
	}

	void LateUpdate()
	{
		// Ignore processing when no basic tracking...

		if(appliedModifier.trackMode == CameraModifierValue.TrackMode.None)
			return;

		// Support Transform
		// -- Find a parent with Ground tag
		// -- Attach as support child
		// -- Follow parent ground
		// -- Exceptions for acceleration and non-parent support transform changes

		if(target != null)
		{
			Transform supportParent = target.parent;
			// Walks up the hierarchy to the nearest ancestor tagged "Ground"; ends at null when
			// there is none.
			while(supportParent != null && !supportParent.CompareTag("Ground"))
			{
				supportParent = supportParent.parent;
			}
			if(supportParent != null)
			{
				// Shifts the camera by how far the ground moved since its position was last
				// recorded, keeping the camera's own Z.
				Vector3 translation = transform.position + supportParent.position - supportPosition;
				supportPosition = supportParent.position;
				translation.z = transform.position.z;
				// The shift applies only when the same ground was found last frame; on the first
				// frame on a new ground, supportPosition still holds the old ground, so the
				// position is only recorded.
				if(supportTransform == supportParent)
				{
					transform.position = translation;
				}
			}
			supportTransform = supportParent;
		}
	}

	void TrackTarget(float deltaTime)
	{
		
		if(appliedModifier.trackMode == CameraModifierValue.TrackMode.None)
			return;
		
		Vector3 predict = Vector3.zero;
		
		// Camera track target or a out of screen point if no target...

		if(target != null)
		{	
			// Predict and add rigidbody velocity to target position. This will smooth/dampen
			// overall camera motion and make the camera look ahead in the direction traveling.

			if(targetRigidBody2D != null)
			{
				// Look-ahead equals velocity times deltaTime times trackOffset: velocity (10,0),
				// dt 0.02 and trackOffset 5 give a 1-unit lead.
				predict = (Vector3)targetRigidBody2D.velocity * deltaTime * appliedModifier.trackOffset;				
			}
			
			// Decalred current offset of player from camera center...
			
			predict = controlledCamera.WorldToViewportPoint(target.position + predict);
			targetOffset = appliedModifier.trackTargetOffset;
		}
		else
		{
			predict = controlledCamera.WorldToViewportPoint(trackPosition);
		}

		// Normalize offset...
		
		predict.x -= 0.5f;
		predict.y -= 0.5f;
		predict.z = 0f;
		
		// Determine damped velocity by current offset...
		
		float trackSpeed = appliedModifier.trackVelocity * predict.magnitude;

		// Track target if set...
		
		if(target)
		{
			// Target offset if lerping...
			
			targetSwitchOffsetFactor = appliedModifier.lerpFactor > 0f?(1f-appliedModifier.lerpFactor):-appliedModifier.lerpFactor;
		

			// Resulting target is current location...
			
			trackPosition = targetSwitchOffset * targetSwitchOffsetFactor;
				
			// The goal is built from the switch offset scaled by targetSwitchOffsetFactor
			// (lerpFactor 0.25 gives 0.75, -0.25 gives 0.25), then velocity times dt times
			// trackSpeed, then the target position and targetOffset. trackSpeed grows as the
			// predicted point nears the screen edge.
			if(targetRigidBody2D != null)
			{
				Vector3 velocityOffset = (Vector3)targetRigidBody2D.velocity * deltaTime * trackSpeed;
				trackPosition += velocityOffset;
			}

			trackPosition += target.position;
			trackPosition += targetOffset;
			
		} // tracking to target

		// Additional target tracking behavior...
		if(additionalTarget != null)
		{
			// A negative timer left over from blending back restarts at zero, so the blend-in
			// always ramps up from nothing.
			if(additionalTargetTimer < 0f)
			{	
				additionalTargetTimer = 0f;
			}
		
			additionalTargetPosition = additionalTarget.position;
			Vector2 deltaTotarget = (Vector2)(additionalTargetPosition - trackPosition);
			// The blend ramps from 0 to 1 over the first second, moving the goal up to halfway
			// toward the additional target.
			float lerpFactor = Mathf.Min(additionalTargetTimer, 1f);
			Vector2 newPosition = trackPosition.XY() + deltaTotarget * 0.5f * lerpFactor;

			float aspect = Screen.width / (1f * Screen.height);
			// Mathf.PI / 360 * fieldOfView is half the vertical field of view in radians.
			float tangentFOV = Mathf.Tan(Mathf.PI / 360f * controlledCamera.fieldOfView);
			float worldUnitsOnScreen = Mathf.Max(20f + deltaTotarget.magnitude, additionalTargetRadius) * lerpFactor;
			// Distance at which worldUnitsOnScreen fits the screen width: 40 units, aspect 16/9
			// and FOV 60 give 40/2/1.778/0.577, about 19.5.
			float cameraDistance = worldUnitsOnScreen / 2f / aspect / tangentFOV;

			// Keeps only the distance beyond the modifier's own, never negative.
			cameraDistance = Mathf.Max(cameraDistance - appliedModifier.distance,0f);

			additionalTargetDistance = Mathf.Lerp(additionalTargetDistance, cameraDistance, 3f * deltaTime);
			trackPosition = newPosition;
			additionalTargetTimer += deltaTime;
		}
		// Not additional track, but lerping back...
		else
		{
			// Additional target timer positive means time backwards for lerping to normal position
			
			if(additionalTargetTimer  > 0f)
			{	
				// Flips a positive timer negative, capped at -1, so blending back lasts at most
				// one second: 2.5 s of tracking becomes -1.
				additionalTargetTimer = Mathf.Max(-additionalTargetTimer,-1f);
			}
		
			Vector3 deltaTotarget = additionalTargetPosition - trackPosition;
			// The pull toward the last additional-target position shrinks from at most 1 to 0 as
			// the timer climbs back to 0.
			deltaTotarget *= Mathf.Max(-additionalTargetTimer,0f);
			Vector3 newPosition = trackPosition + 0.5f * deltaTotarget;

			// The extra distance eases back to 0 more slowly than it grew (rate 1 instead of 3).
			additionalTargetDistance = Mathf.Lerp(additionalTargetDistance, 0f, 1f * deltaTime);
			trackPosition = newPosition;
			additionalTargetTimer = Mathf.Min(additionalTargetTimer + deltaTime, 0f);
		}

		// calculate x and y displacement from current position to target position...
		
		Vector3 deltaDiff = transform.position - trackPosition;
		// Z is left out so the spring acts only in the plane; Z is set directly below.
		deltaDiff.z = 0;

		// Use euler integration to derive a damped velocity... 

		Vector3 spring = -springStiffness * deltaDiff - damping * velocity;
		// Spring pull minus damping, divided by mass: with k 30 and mass 0.5, a 1-unit offset at
		// rest gives acceleration -60, so one 0.02 s step adds -1.2 to velocity and moves 0.024.
		Vector3 acceleration = spring / mass;
		  	
		// Velocity is updated before position, so the position step uses the new velocity.
		velocity += acceleration * deltaTime;
		
		// Derive position by velocity and time...
		  	
		Vector3 newPos = transform.position + velocity * deltaTime;
		float distanceOffset = appliedModifier.distance + additionalTargetDistance;

		// Z is minus (modifier distance + extra-target distance + inputZoomDistance × inputZoom):
		// 10 + 0 + 5 × 1 puts the camera at -15.
		newPos.z = -(distanceOffset + inputZoomDistance*inputZoom);
		transform.position = newPos;
	}

	public void Teleport(Vector2 position)
	{
		// Keeps the current Z and clears spring velocity, the switch offset and the additional
		// target, so the camera does not spring back after the jump.
		Vector3 newPosition = position;
		newPosition.z = transform.position.z;
		trackPosition = position;
		targetSwitchOffset = Vector3.zero;
		targetSwitchOffsetFactor = 0f;
		
		transform.position = newPosition;		
		
		velocity = Vector2.zero;
		additionalTarget = null;
		additionalTargetRadius = 0f;
		additionalTargetDistance = 0f;
		additionalTargetTimer = 0f;
	}

	void OnPlayerDeath()
	{		
		// With no target, TrackTarget keeps pulling toward the last trackPosition.
		player = null;
		target = null;		
	}

	void OnPlayerResurect()
	{
		// Finds the player again by tag and follows it.
		player = GameObject.FindGameObjectWithTag("Player").transform;
		target = player;
	}

	void OnUniverseOffset(Vector3 offset)
	{
		// Moves with the world's recentring so the view does not jump.
		transform.position += offset;
	}

	public float GetDefaultDistanceWithZoom()
	{
		float defaultDist;

		// With more than one modifier, uses the second-to-last entry's distance (three entries
		// give index 1); otherwise uses the default.
		if(cameraModifiers.Count > 1)
		{
			defaultDist	 = cameraModifiers[cameraModifiers.Count-2].modifierValue.distance;
		}
		else
		{
			defaultDist = defaultModifier.distance;
		}

		return defaultDist + inputZoomDistance * inputZoom;
	}

	//
	//  Camera Modifiers Start
	//
	
	void UpdateCameraModifierValues()
	{
		// find last camera modifier or use defaults
		
		defaultModifier.CopyTo(ref appliedModifier);
		
		// iterate over current modifiers and copy their values to the applied modifier
		// cleanup dead modifiers

		appliedModifier.trackTarget = null;
		
		// The index advances only when an entry is kept, because RemoveAt shifts the next entry
		// into slot i.
		for(int i = 0; i< cameraModifiers.Count; )
		{
			if(cameraModifiers[i].UpdateModifierValue(ref appliedModifier))
			{
				i++;
			}
			else
			{
				cameraModifiers.RemoveAt(i);
			}
		} // for each camera modifier

		// determine target behaviour
		
		if(appliedModifier.trackTarget != null)
		{
			// Switch from current target to applied modifier target...
			if(target != appliedModifier.trackTarget)
			{
				if(target != null)
				{
					// The new offset is the old aim point (position, offset and remaining switch
					// offset) minus the new aim point, so the goal starts where the old one was.
					targetSwitchOffset = target.transform.position + targetOffset + targetSwitchOffset * targetSwitchOffsetFactor - (appliedModifier.trackTarget.transform.position + appliedModifier.trackTargetOffset);
				}
				else
				{
					targetSwitchOffset = Vector3.zero;						
				}
	
				target = appliedModifier.trackTarget;
				targetOffset = appliedModifier.trackTargetOffset;
				targetRigidBody2D = target.GetComponent<Rigidbody2D>();
				// Taking a modifier's target also drops any additional target.
				additionalTarget = null;
			}
		}
		// Reset to default tracking...
		else
		{
			if(target != player)
			{
				if(target != null && player != null)
				{
					// Same continuity offset when returning to the player, whose target offset is
					// zero.
					targetSwitchOffset = target.transform.position + targetOffset + targetSwitchOffset * targetSwitchOffsetFactor - player.transform.position;
				}
				else
				{
					targetSwitchOffset = Vector3.zero;					
				}
					
				target = player;
				targetOffset = Vector3.zero;
				targetRigidBody2D = playerRigidBody2D;
			}
		}
	}
	
	void OnAddCameraModifier(CameraModifierValue cameraModifierValue)
	{
		AddCameraModifier(cameraModifierValue);
	}
	
	void OnRemoveCameraModifier(CameraModifierValue cameraModifierValue)
	{	
		RemoveCameraModifier(cameraModifierValue);
	}
	
	void AddCameraModifier( CameraModifierValue cameraModifierValue)
	{
		// Drops any entry for the same value before appending, so each value has one entry and the
		// newest sits last.
		cameraModifiers.RemoveAll((CameraModifier modifier)=> {return modifier.modifierValue == cameraModifierValue;});
		cameraModifiers.Add(new CameraModifier(cameraModifierValue));
	}
	
	void RemoveCameraModifier( CameraModifierValue cameraModifierValue )
	{
		for(int i = 0; i<cameraModifiers.Count; i++)
		{
			if(cameraModifiers[i].modifierValue == cameraModifierValue)
			{
				// Marks the entry disabled instead of removing it; UpdateCameraModifierValues
				// removes an entry when its UpdateModifierValue returns false.
				cameraModifiers[i].enabled = false;
			}
		}
	}	
	//
	//  Camera Modifiers End
	//
	
	//
	//  Double tracking Start
	//

	Transform additionalTarget;
	/// <summary>
	/// Last seen position of the additional target; still used while blending back after it is
	/// removed.
	/// </summary>
	Vector3 additionalTargetPosition;
	float additionalTargetRadius;
	/// <summary>
	/// Extra Z distance, eased toward what is needed to fit both targets on screen.
	/// </summary>
	float additionalTargetDistance;
	float additionalTargetTimer; // all ready when target added !

	void OnAddCameraTarget(Transform addTarget, float radius)
	{
		// Replaces any previous additional target; the timer keeps its current value.
		additionalTarget = addTarget;
		additionalTargetRadius = radius;
	}	
	
	void OnRemoveCameraTarget(Transform removeTarget)
	{
		// Ignores removal of any transform other than the current additional target.
		if(additionalTarget == removeTarget)
			additionalTarget = null;
	}


	//
	//  Double tracking End
	//
}
