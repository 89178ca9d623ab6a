/*
 * An interactable switch. Releasing the interact touch while a request is pending flips the
 * gravity and input flip of its LocalGravity areas, mirrors its sprite and re-aims each scrolling
 * plane. A linked switch copies its value and scale. The on/off value is saved, and on load it is
 * restored by toggling.
 */
using UnityEngine;
using System;

using __Core__;

[Serializable]
public class GravitySwitchParam
{
	public LocalGravity localGravity;
	public Vector3 gravity;
	public bool	flipInput;
	public Transform scollPlane;

	/// <summary>
	/// Filled when switching on and put back when switching off, so toggles must alternate.
	/// </summary>
	[HideInInspector]
	public Vector3 lastGravity;
	[HideInInspector]
	public bool	lastFlipInput;
}

public class GravitySwitch: MonoBehaviour, IGameSerializable
{
	public GravitySwitchParam[] gravitySwitchParams;
	public GravitySwitch linkedSwitch;

	[Serializable]
	class SerializeStorage
	{
		public bool switchValue;
	}
    private UITouchInteract touchInteract;
    /// <summary>
    /// Set by RequestInteract, then read and cleared by the next Update, so a request lasts one
    /// frame.
    /// </summary>
    GameObject requestInteract;

	bool switchValue = false;

    void Awake()
    {
        UIManager uim = UIManager.Instance;
        if(uim != null)
        {
            // Interaction input comes from the interact touch area; without it Update reads no touch.
            touchInteract = uim.touchArea[(int)UITouchArea.UIControl.Interact] as UITouchInteract;
        }
    }   
	private void Update()
	{
        bool touchedUp = false;
        if(touchInteract != null && touchInteract.TouchedUp())
        {
			if(touchInteract.TouchActionId == UITouchAction.TouchActionId.Interact)
			{
				touchedUp = true;
			}
        }
        
        // A release this frame toggles the switch; otherwise the touch UI is asked to offer the
        // Interact action.
        if(requestInteract != null)
        {
             if(touchedUp)
             {
             	ToggleSwitchGravity();
			 }
			 else if(touchInteract != null)
			 {
                touchInteract.RequestAction(UITouchAction.TouchActionId.Interact);
             }
			requestInteract = null;
        }
	}

	public void RequestInteract(Collider2D col)
	{
		requestInteract = col.gameObject;
	}

	void ToggleSwitchGravity()
	{
		// A switch with no parameters only forwards the toggle to its linked switch.
		if(linkedSwitch && gravitySwitchParams.Length == 0)
		{
			linkedSwitch.ToggleSwitchGravity();
			return;
		}

		switchValue = !switchValue;

		Vector3 localScale = transform.localScale;
        localScale.x *= -1.0f; 
        transform.localScale = localScale;

		foreach(var param in gravitySwitchParams)
		{
			if(switchValue)
			{
				param.lastGravity = param.localGravity.gravity;
				param.lastFlipInput = param.localGravity.flipInput;

				param.localGravity.gravity = param.gravity;
				param.localGravity.flipInput = param.flipInput;
			}
			else
			{
				param.localGravity.gravity = param.lastGravity;
				param.localGravity.flipInput = param.lastFlipInput;
			}

			// scolling plane
			if(param.scollPlane)
			{
				AnimateTextureUVs anim = param.scollPlane.GetComponent<AnimateTextureUVs>();
		    	anim.Angle = -MathHelper.Vector2GetAngle(param.localGravity.gravity, Vector2.down);
			}
		}

		// The linked switch gets the value and scale but applies none of its own parameters.
		if(linkedSwitch)
		{
			linkedSwitch.switchValue = switchValue;
			linkedSwitch.transform.localScale = localScale;
		}
	}

	public void Serialize(ref System.Collections.Generic.List<byte[]> data)
	{
		SerializeStorage ser = new SerializeStorage();

		ser.switchValue = switchValue;

		SaveManager.Instance.SerializeIntoArray(ser, ref data);
	}
    public void Deserialize(ref System.Collections.Generic.List<byte[]> data, ref int index)
    {
    	SerializeStorage ser = SaveManager.Instance.DeserializeFromArray<SerializeStorage>(ref data, ref index);
    	if(ser != null)
    	{
    		// Toggles only when the saved value differs, which replays the gravity, scale and
    		// linked-switch changes.
    		if(switchValue != ser.switchValue)
    		{
    			ToggleSwitchGravity();
    		}
    	}
    }
}
