using UnityEngine;

/// <summary>
/// Reads the mouse or touches once per frame into one gesture: a click or tap, a double tap, a
/// drag, and a zoom from the scroll wheel or a two-finger pinch. Values hold for the whole frame.
/// </summary>
public class InputManager : MonoBehaviour {

	public enum Tap
	{
		None,
		Single,
		Double,
		Moved,
	}

	public Tap tap;
	// Screen pixels.
	public Vector2 tapPosition;
	public Vector2 tapDeltaPosition;
	// Positive zooms in: pinch spread in pixels this frame, or scroll steps times scrollZoomFactor.
	public float zoomOffset;

	// A second tap this soon after the first (real seconds) is a double tap.
	public float doubleTapTime = 0.3f;
	// Pixels a press must travel from where it started to become a drag.
	public float moveThreshold = 10f;
	public float scrollZoomFactor = 20f;

	bool pressed;
	bool moving;
	Vector2 pressPosition;
	Vector2 lastPosition;
	float lastTapTime = Mathf.NegativeInfinity;

	#region SINGLETON CONSTRUCTOR
	private static InputManager s_Instance = null;
	public static InputManager Instance
	{
		get {
			if(s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(InputManager)) as InputManager;
			}
			return s_Instance;
		}
	}
	#endregion

	void Awake() {
		if(s_Instance == null) { s_Instance = this; }
		else if(s_Instance != this) {
			Debug.LogWarning("More than one InputManager component found in the scene!");
			DestroyImmediate(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
	}

	void OnDestroy() {
		if(s_Instance == this) {
			s_Instance = null;
		}
	}

	void Update() {
		tap = Tap.None;
		tapDeltaPosition = Vector2.zero;
		zoomOffset = 0f;

		if(Input.touchCount >= 2) {
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);
			float distance = (touch0.position - touch1.position).magnitude;
			float lastDistance = ((touch0.position - touch0.deltaPosition) - (touch1.position - touch1.deltaPosition)).magnitude;
			zoomOffset = distance - lastDistance;
			// A pinch is never a tap or a drag, even when one finger stays down afterwards.
			pressed = false;
		}
		else if(Input.touchCount == 1) {
			Touch touch = Input.GetTouch(0);
			bool up = (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
			UpdatePointer(touch.phase == TouchPhase.Began, !up, up, touch.position);
		}
		else {
			zoomOffset = Input.mouseScrollDelta.y * scrollZoomFactor;
			UpdatePointer(Input.GetMouseButtonDown(0), Input.GetMouseButton(0), Input.GetMouseButtonUp(0), Input.mousePosition);
		}
	}

	void UpdatePointer(bool down, bool held, bool up, Vector2 position) {
		if(down) {
			pressed = true;
			moving = false;
			pressPosition = position;
			lastPosition = position;
		}
		if(!pressed || !(held || up)) {
			pressed = false;
			return;
		}

		tapPosition = position;
		if(!moving && (position - pressPosition).magnitude > moveThreshold) {
			moving = true;
		}
		if(moving) {
			tap = Tap.Moved;
			tapDeltaPosition = position - lastPosition;
		}
		lastPosition = position;

		if(up) {
			pressed = false;
			// A release that never moved is a tap; a quick second one is a double tap, after which
			// the next tap starts over.
			if(!moving) {
				if(Time.unscaledTime - lastTapTime < doubleTapTime) {
					tap = Tap.Double;
					lastTapTime = Mathf.NegativeInfinity;
				}
				else {
					tap = Tap.Single;
					lastTapTime = Time.unscaledTime;
				}
			}
		}
	}
}
