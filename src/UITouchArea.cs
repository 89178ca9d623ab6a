/*
 * Tracks the touch state of an on-screen control and swaps its image between pressed and default
 * sprites. touchedFrame holds a frame count that is positive when pressed and negative when
 * released. TouchedDown and TouchedUp are therefore true only during the frame of the change, and
 * Touched is true while the control is held. Assigning TouchActionId loads that action's sprites
 * from touchActions.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UITouchArea : MonoBehaviour, 
	IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler 
{
	public enum UIControl
	{
		MoveLeft = 0,
		MoveRight = 1,
		Jump = 2,
		ThrowBubble = 3,
		Interact = 4,
	}

	public UITouchAction[] touchActions;
	private UITouchAction.TouchActionId currentActionId;
	public Sprite pressedSprite;
	/// <summary>
	/// Pressed on frame 120 gives 120, and released on frame 130 gives -130, so TouchedUp is true
	/// only while Time.frameCount is 130. The value is 0 before any touch.
	/// </summary>
	protected int touchedFrame;
	protected int pointerID;
	protected Image image;
	public Sprite defaultSprite;

	public UITouchAction.TouchActionId TouchActionId {
		get {
			return currentActionId;
		}
		set {
			if (currentActionId != value) {
				int index = System.Array.FindIndex(touchActions, x => x.actionId == value);
				// With no matching entry, the sprites stay as they are and only the id changes.
				if (index >= 0) {
					if (touchActions[index].defaultSprite != null) {
						defaultSprite = touchActions[index].defaultSprite;
					}
					if (touchActions[index].pressedSprite != null) {
						pressedSprite = touchActions[index].pressedSprite;
					}
				}
				// Redraws with the new sprites, keeping the pressed look if the control is still
				// held.
				UpdateImageSprite(Touched());
				currentActionId = value;
			}
		}
	}

	void Awake() {
		image = GetComponent<Image>();
		defaultSprite = image.sprite;
	}

	public virtual void OnPointerDown(PointerEventData data) {
		// A second pointer is ignored while one already holds the control. Enter counts as a press
		// too, so a finger sliding onto the control presses it.
		if (touchedFrame <= 0) {
			touchedFrame = Time.frameCount;
			pointerID = data.pointerId;
			UpdateImageSprite(true);
		}
	}

	public virtual void OnPointerUp(PointerEventData data) {
		// Only the pointer that pressed the control can release it, by lifting or by sliding off.
		if (data.pointerId == pointerID) {
			touchedFrame = -Time.frameCount;
			UpdateImageSprite(false);
		}
	}

	public virtual void OnPointerEnter(PointerEventData data) {
		if (touchedFrame <= 0) {
			touchedFrame = Time.frameCount;
			pointerID = data.pointerId;
			UpdateImageSprite(true);
		}
	}

	public virtual void OnPointerExit(PointerEventData data) {
		if (data.pointerId == pointerID) {
			touchedFrame = -Time.frameCount;
			UpdateImageSprite(false);
		}
	}

	public bool Touched() {
		return (touchedFrame > 0 );
	}

	public bool TouchedDown() {
		return (touchedFrame == Time.frameCount );
	}

	public bool TouchedUp() {
		return (touchedFrame == -Time.frameCount );
	}

	public void UpdateImageSprite(bool pressed) {
		if (pressed) {
			if (pressedSprite != null) {
				image.sprite = pressedSprite;
			}
		}
		else {
			if (defaultSprite != null) {
				image.sprite = defaultSprite;
			}
		}
	}

}
