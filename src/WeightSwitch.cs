using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Pressure plate: fires toggleOn when the slider passes half its max limit and toggleOff when it
/// drops under a tenth, the gap preventing flicker.
/// </summary>
public class WeightSwitch : MonoBehaviour
{
	// the slider joint can be set to move if it is too deep inside the platform,
	// forduncing a toggle switch event
	public SliderJoint2D sliderJoint2D;

	public SpringJoint2D springJoint2D;
	private float springFrequency = 1.0f;

	bool switchValue = false;

	// Use this for initialization
	void Awake()
	{
		// I feel like this is janky, but this can only end on some sloppy code anyway
		if (transform.parent != null)
		{
			Collider2D platformCollider = transform.parent.GetComponent<Collider2D>();
			Collider2D weightCollider = sliderJoint2D.GetComponent<Collider2D>();
			if (platformCollider != null && weightCollider != null)
			{
				// Lets the weight slide through its parent platform instead of resting on it.
				Physics2D.IgnoreCollision(platformCollider, weightCollider);
			}
		}
		// if we use a spring joint, we have to control the spring constant
		if (springJoint2D != null)
		{
			// Keeps the original frequency so switching off can restore it.
			springFrequency = springJoint2D.frequency;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// we just check for a certaoun value to be exceeded, in future we might also pass something
		// through the event callback that also communticates the amount it was exceeded
		if (sliderJoint2D.jointTranslation > sliderJoint2D.limits.max * 0.5f)
		{
			if (switchValue == false)
				ToggleSwitch();
		}
		else if (sliderJoint2D.jointTranslation < sliderJoint2D.limits.max * 0.1f)
		{
			if (switchValue == true)
				ToggleSwitch();
		}
	}

	void ToggleSwitch()
	{
		switchValue = !switchValue;

		if (switchValue)
		{
			toggleOn.Invoke();
			// we just deplete the stiffness of the spring constant if we have it as a spring joint
			if (springJoint2D != null)
			{
				// Softens the spring to half while on, so the plate stays down more easily.
				springJoint2D.frequency = springFrequency * 0.5f;
			}
		}
		else
		{
			toggleOff.Invoke();
			if (springJoint2D != null)
			{
				springJoint2D.frequency = springFrequency;
			}
		}
	}

	[System.Serializable]
	public class ToggleSwitchOnEvent : UnityEvent
	{

	}
	public ToggleSwitchOnEvent toggleOn;

	[System.Serializable]
	public class ToggleSwitchOffEvent : UnityEvent
	{

	}
	public ToggleSwitchOffEvent toggleOff;
}
