using System.Collections.Generic;
using UnityEngine;

public class MessengerListener : MonoBehaviour
{
    //instances of MessengerListener are unaware of the events they are registered for
    //so the listener needs to track this
	public Dictionary<string, EventCallback> eventTable = new Dictionary<string, EventCallback>();
}

public class EventCallback
{
    /// <summary>
    /// Number of handlers combined into callback; the entry is deleted when this reaches zero.
    /// </summary>
    public int count = 0;
    public System.Delegate callback = null;
}
