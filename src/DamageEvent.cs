/*
 * Holds one damage event's type, sender, amount and handled flag; Reset clears only the flag.
 */
using UnityEngine;

public class DamageEvent : MessengerEvent
{
	public enum DamageType{
		Undefined = 0,
		Bubble,
	}

	public DamageType damageType = DamageType.Undefined;
	public GameObject damageSender = null;
	public int damageAmount = 0;
	public bool damageHandled = false;

	public DamageEvent() {
	}

	public void Reset() {
		damageHandled = false;
	}
}
