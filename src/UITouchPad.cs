/*
 * Virtual joystick. A press on the pad records an origin, dragging turns the offset into a
 * direction that reaches length 1 at half the pad width, and GetDirection eases toward that
 * direction.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UITouchPad : UITouchArea, IDragHandler {

	public float smoothing;

	Vector2 origin;
	Vector2 direction;
	Vector2 smoothDirection;
	RectTransform rectTransform;

	void Awake() {
		rectTransform = GetComponent<RectTransform>();
		direction = Vector2.zero;
	}

	public override void OnPointerDown(PointerEventData data) {
		// Zero or a negative frame means no active touch, so a second finger can't steal the pad.
		if (touchedFrame <= 0) {
			touchedFrame = Time.frameCount;
    		pointerID = data.pointerId;
			origin = data.position;
		}
	}

	public void OnDrag(PointerEventData data) {
    	if (data.pointerId == pointerID) {
			Vector2 pos = data.position;
			Vector2 delta = pos - origin;
			float deltaMagnitude = delta.magnitude;
			direction = delta.normalized;
    		// Length is scaled to the pad: with a width of 200, a 50 pixel drag gives 50 / 100 =
    		// 0.5.
    		direction *= Mathf.Min(deltaMagnitude / (0.5f * rectTransform.rect.width), 1f);
		}
	}

	public override void OnPointerUp(PointerEventData data) {
    	if (data.pointerId == pointerID) {
			direction = Vector3.zero;
			// Stores a negative frame so the release frame stays known while OnPointerDown treats
			// the pad as free.
			touchedFrame = -Time.frameCount;
		}
	}

	public override void OnPointerEnter(PointerEventData data) {
		
	}

	public override void OnPointerExit(PointerEventData data) {
		
	}

	public Vector2 GetDirection() {
		// smoothing is the largest change per call, so the easing speed depends on how often this
		// is called.
		smoothDirection = Vector2.MoveTowards(smoothDirection, direction, smoothing);
		return smoothDirection;
	}
}
