/*
 * Flips a two-state switch when the interact touch control is released while an interaction
 * request is pending. Each flip mirrors the object horizontally and fires the on or off event.
 * RequestInteract takes a Collider2D and stores its GameObject. The next Update then either
 * toggles, if the interact control was released that frame while set to the Interact action, or
 * asks that control to show the Interact action; in both cases it clears the request. The switch
 * value is saved and restored through SaveManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Collections.Generic;

public class TriggerSwitch : MonoBehaviour, IGameSerializable {

	public ToggleSwitchOnEvent toggleOn;
	public ToggleSwitchOffEvent toggleOff;

	private UITouchInteract touchInteract;
	private GameObject requestInteract;
	private bool switchValue;

	void Awake () {
		UIManager uiManager = UIManager.Instance;
		if (uiManager != null) {
			// Cached only once, so if no UIManager exists at Awake, touch can never toggle this
			// switch.
			touchInteract = uiManager.touchArea[(int)UITouchArea.UIControl.Interact] as UITouchInteract;
		}
	}

	void Update () {
		bool touched = false;
		if (touchInteract != null && touchInteract.TouchedUp()) {
			if (touchInteract.TouchActionId == UITouchAction.TouchActionId.Interact) {
				touched = true;
			}
		}
		if (requestInteract != null) {
			if (touched) {
				ToggleSwitch();
			}
			else if (touchInteract != null) {
				touchInteract.RequestAction(UITouchAction.TouchActionId.Interact);
			}		

			// Cleared on every frame it was set, so a caller must call RequestInteract again each
			// frame to keep the request alive.
			requestInteract = null;
		}
	}

	public void RequestInteract(Collider2D col) {
		requestInteract = col.gameObject;
	}

	void ToggleSwitch() {
		switchValue = !switchValue;
		Vector3 rescale = transform.localScale;
		// Keeps the magnitude and sets only the sign: with scale x of 2 the result is -2 when on
		// and 2 when off.
		rescale.x = (switchValue ? -1f : 1f) * Mathf.Abs(rescale.x);
		transform.localScale = rescale;

		if (switchValue) {
			toggleOn.Invoke();
		}
		else {
			toggleOff.Invoke();
		}
	}

	#region SERIALIZE_DATA
	
	[System.Serializable]
	class SerializeStorage
	{
		public bool switchValue;
	}	
	
	public void Serialize(ref List<byte[]> data)
	{
		SerializeStorage store = new SerializeStorage();
		store.switchValue = this.switchValue;
		SaveManager.Instance.SerializeIntoArray(store, ref data);
	}

	public void Deserialize(ref List<byte[]> data, ref int index)
	{
		SerializeStorage store = SaveManager.Instance.DeserializeFromArray<SerializeStorage>(ref data, ref index);
		if (store != null) {
			this.switchValue = !store.switchValue;  // Toggle makes setting a bit weird, so trick it to get the right result
			// The flip also applies the scale and fires the matching event. For example, a saved
			// true is stored as false and then toggled back to true, making the scale negative and
			// invoking toggleOn.
			ToggleSwitch();
		}
	}

	#endregion SERIALIZE_DATA

	// UI Events

	[System.Serializable]
	public class ToggleSwitchOnEvent : UnityEvent {}
	[System.Serializable]
	public class ToggleSwitchOffEvent : UnityEvent {}
}
