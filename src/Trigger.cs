/*
 * Forwards 2D trigger enter, stay and exit callbacks to events wired in the inspector, routing
 * each one by the other collider's tag. A collider tagged Player or LunarLander fires its tag's
 * event and then the generic one, but only if that collider is itself a trigger. A non-trigger
 * collider with either tag returns early and fires nothing. Any other tag fires only the generic
 * event.
 */
using UnityEngine;
using UnityEngine.Events;

public class Trigger : MonoBehaviour {

	public PlayerEvent playerEnter;
	public PlayerEvent playerStay;
	public PlayerEvent playerExit;

	public LunarLanderEvent landerEnter;
	public LunarLanderEvent landerStay;
	public LunarLanderEvent landerExit;

	public Phyics2DTriggerEvent onTriggerEnter = new Phyics2DTriggerEvent();
	public Phyics2DTriggerEvent onTriggerExit = new Phyics2DTriggerEvent();
	public Phyics2DTriggerEvent onTriggerStay = new Phyics2DTriggerEvent();

	void OnTriggerEnter2D(Collider2D other) {
		if (other.CompareTag("Player")) {
			// A non-trigger Player collider skips both playerEnter and the generic onTriggerEnter
			// below, because it returns before reaching them.
			if (!other.isTrigger) {
				return;
			}
			playerEnter.Invoke(other);
		}
		else if (other.CompareTag("LunarLander")) {
			if (!other.isTrigger) {
				return;
			}
			landerEnter.Invoke(other);
		}
		onTriggerEnter.Invoke(other);
	}

	void OnTriggerStay2D(Collider2D other) {
		if (other.CompareTag("Player")) {
			if (!other.isTrigger) {
				return;
			}
			playerStay.Invoke(other);
		}
		else if (other.CompareTag("LunarLander")) {
			if (!other.isTrigger) {
				return;
			}
			landerStay.Invoke(other);
		}
		onTriggerStay.Invoke(other);
	}

	void OnTriggerExit2D(Collider2D other) {
		if (other.CompareTag("Player")) {
			if (!other.isTrigger) {
				return;
			}
			playerExit.Invoke(other);
		}
		else if (other.CompareTag("LunarLander")) {
			if (!other.isTrigger) {
				return;
			}
			landerExit.Invoke(other);
		}
		onTriggerExit.Invoke(other);
	}

	/// <summary>
	/// A public method taking one string, so it can be chosen as a persistent listener for any of
	/// these events.
	/// </summary>
	public void DebugLog(string str) {
		Debug.Log(str);
	}

}

[System.Serializable]
public class PlayerEvent : UnityEvent<Collider2D> {}
[System.Serializable]
public class LunarLanderEvent : UnityEvent<Collider2D> {}
[System.Serializable]
public class Phyics2DTriggerEvent : UnityEvent<Collider2D> {}
