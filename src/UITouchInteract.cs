/*
 * Shows a touch prompt for the highest action requested recently, and hides it once requests stop
 * arriving for a few physics steps.
 */
using UnityEngine;

public class UITouchInteract : UITouchArea {

	private UITouchAction.TouchActionId requestActionId;
	private bool fixedUpdateDone;
	/// <summary>
	/// Counts FixedUpdate steps since the last fresh request. 1000 marks the hidden state, so the
	/// next RequestAction clears the old request and starts over.
	/// </summary>
	int requestFrameCount = 1000;

	public void RequestAction(UITouchAction.TouchActionId action) {
		if (requestFrameCount > 1) {
			requestActionId = UITouchAction.TouchActionId.None;
			requestFrameCount = 0;
			gameObject.SetActive(true);
		}

		// Enum order sets priority: within one request window, the largest requested action wins.
		if (action > requestActionId) {
			requestActionId = action;
		}
	}

	public void Update() {
		// More than two physics steps with no new request drop the request to None, which hides
		// the object below.
		if (requestFrameCount > 2) {
			requestActionId = UITouchAction.TouchActionId.None;
		}

		if (fixedUpdateDone) {
			++requestFrameCount;
			fixedUpdateDone = false;
		}

		if (requestActionId != TouchActionId) {
	        TouchActionId = requestActionId;

	        if (requestActionId == UITouchAction.TouchActionId.None) {
	        	image.enabled = false;
				gameObject.SetActive(false);
				requestFrameCount = 1000;
			} else {
				image.enabled = true;
			}
		}
	}

	public void FixedUpdate() {
		fixedUpdateDone = true;
	}
}
