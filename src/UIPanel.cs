/*
 * Slides a UI panel between its authored position and a position just past one canvas edge. Start
 * records the authored anchored position as the inside position and computes the outside one from
 * side. It then either parks the panel outside and deactivates it, or leaves it shown. Activate
 * fires OnShow or OnHide and changes State, which restarts an unscaled timer. Update then bounces
 * the panel in over activateDuration or moves it out linearly over desactivateDuration,
 * deactivating the GameObject once it is out.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// A UI component to move the panel in on screen or off screen.
/// </summary>
public class UIPanel : MonoBehaviour {

	public enum UIState
	{
		Inactive,
		Active
	}

	public enum UISide
	{
		Left,
		Right,
		Top,
		Bottom
	}

	public float activateDuration = 1.2f;
	public float desactivateDuration = 0.6f;

	private UIState _state;
	public UIState State
	{
		get { return _state; }
		// Only a real change restarts the timer; assigning the current state leaves a running
		// slide alone.
		set { if (value != _state) {
			_state = value;
			displaytimer.Reset();
		}}
	}

	public UIState stateAtStart;
	public UISide side;

	public UIPanelEvent OnShow;
	public UIPanelEvent OnHide;

	private Canvas canvas;
	private RectTransform rectTransform;
	private Vector2 insidePosition;
	private Vector2 outsidePosition;

	private UnscaledTimer displaytimer = new UnscaledTimer();

	void Start() {
		canvas = GetComponentInParent<Canvas>();
		rectTransform = GetComponent<RectTransform>();
		insidePosition = rectTransform.anchoredPosition;
		CalculateOutsidePosition();
		if (stateAtStart != UIState.Active) {
			rectTransform.anchoredPosition = outsidePosition;
			// The startup state is written to _state, bypassing the setter, so no slide starts and
			// no event fires at startup.
			_state = UIState.Inactive;
			gameObject.SetActive(false);
		}
		else {
			_state = UIState.Active;
		}
	}

	void Update() {
		if (displaytimer.running) {
			// The duration is picked by the target state: activateDuration for sliding in,
			// desactivateDuration for sliding out.
			float duration = (_state == UIState.Active) ? activateDuration : desactivateDuration;
			float elapsed = Mathf.Min(displaytimer.elapsed, duration);
			Vector2 anchoredPosition = rectTransform.anchoredPosition;
			if (State == UIState.Active) {
				anchoredPosition.x = Interpolate.EaseOutBounce2(outsidePosition.x, insidePosition.x - outsidePosition.x, elapsed, duration);
				anchoredPosition.y = Interpolate.EaseOutBounce2(outsidePosition.y, insidePosition.y - outsidePosition.y, elapsed, duration);
			}
			else {
				anchoredPosition.x = Interpolate.Linear(insidePosition.x, outsidePosition.x - insidePosition.x ,elapsed, duration);
				anchoredPosition.y = Interpolate.Linear(insidePosition.y, outsidePosition.y - insidePosition.y ,elapsed, duration);
			}
			rectTransform.anchoredPosition = anchoredPosition;

			// Elapsed was clamped above, so on the frame it passes duration the panel has already
			// been placed exactly at its target before the timer stops.
			if (displaytimer.elapsed > duration) {
				displaytimer.Stop();
				if (_state == UIState.Inactive) {
					gameObject.SetActive(false);
				}				
			}
		}
	}

	public void Activate(bool activate) {
		if (activate) {
			if (State != UIState.Active) {							
				if (OnShow != null) {
					// OnShow fires before State changes, so listeners still see the panel as
					// Inactive.
					OnShow.Invoke(this);
				}
				State = UIState.Active;
				// The object must be reactivated because Update doesn't run on an inactive object.
				// Hiding leaves it active until the slide finishes in Update.
				gameObject.SetActive(true);
			}	
		}
		else {
			if (State != UIState.Inactive) {
				if (OnHide != null) {
					OnHide.Invoke(this);
				}
				State = UIState.Inactive;
			}
		}
	}
	
	void CalculateOutsidePosition() {
		outsidePosition = insidePosition + GetDifferenceToOutside();
	}

	Vector2 GetDifferenceToOutside()
	{
		// The panel's size in pixels, scaled by the canvas scale factor.
		Vector2 sizeDelta = canvas.scaleFactor * rectTransform.rect.size;

		// These are 0..1 where 0 is left/bottom and 1 is right/top
		Vector2 pivot = rectTransform.pivot;
		Vector2 canvasSize = canvas.pixelRect.size;

		Vector2 worldLowerLeft = insidePosition;
		// Estimates the pivot's pixel position by adding the pivot fraction of the canvas size to
		// the anchored position. This matches when the anchors sit at the same fractions as the
		// pivot.
		worldLowerLeft.x += pivot.x * canvasSize.x;
		worldLowerLeft.y += pivot.y * canvasSize.y;
		
		switch (side) {
			case UISide.Top : 
				// Example: canvas height 1000, pivot y 0.5, inside y 0 and panel height 200. The
				// pivot sits at 500 and the offset is 500 + 100 = 600, which puts the panel's
				// bottom edge exactly on the top edge.
				float distanceToTop = canvasSize.y - worldLowerLeft.y;
				return new Vector2(0f, distanceToTop + sizeDelta.y * pivot.y);
			case UISide.Bottom:
				float distanceToBottom = worldLowerLeft.y;
				return new Vector2(0f, -distanceToBottom - sizeDelta.y * (1 - pivot.y));
			case UISide.Left : 
				float distanceToLeft = worldLowerLeft.x;
				return new Vector2(-distanceToLeft - sizeDelta.x * (1 - pivot.x), 0f );
			case UISide.Right : 
				float distanceToRight = canvasSize.x - worldLowerLeft.x;
				return new Vector2(distanceToRight + sizeDelta.x * pivot.x, 0f );
			default : 
				return Vector2.zero;
		}		
	}
}

[System.Serializable]
public class UIPanelEvent : UnityEvent<UIPanel> {}
