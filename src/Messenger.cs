using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes events by string name. Every registration goes into the global table used by Broadcast,
/// and also into the GameObject's own MessengerListener table used by Send when a GameObject is
/// given.
/// </summary>
internal static class Messenger
{
	/*
	Public Types
	*/

	/// <summary>
	/// Thrown when broadcasting a message with a different callback signature than
	/// one/some of its listeners are registered with. e.g. sender broadcasts an int but
	/// the receiver has a callback registered with a float.
	/// </summary>
	public class BroadcastException : System.Exception
	{
		public BroadcastException(string msg)
			: base(msg)
		{ }
	}

	/// <summary>
	/// Thrown when trying to add listeners with inconsistent signatures or to remove
	/// from a message that does not exist.
	/// </summary>
	public class ListenerException : System.Exception
	{
		public ListenerException(string msg)
			: base(msg)
		{ }
	}

	/// <summary>
	/// One entry per event name. All handlers under a name must share one delegate type, so a name
	/// used with both Broadcast and Send needs the same signature everywhere.
	/// </summary>
	public static Dictionary<string, EventCallback> eventTable = new Dictionary<string, EventCallback>();
	/// <summary>
	/// Names listed here survive Cleanup even with no handlers. Marking does not create a table
	/// entry, and RemoveListener still deletes an entry whose count reaches zero.
	/// </summary>
	public static List<string> permanentMessages = new List<string>();

	public static void MarkAsPermanent(string eventType)
	{
		// No duplicate check; a name added twice is stored twice, which Cleanup treats the same as
		// once.
		permanentMessages.Add(eventType);
	}
	/// <summary>
	/// Drops global entries that are not marked permanent and have no handlers. Per-object
	/// MessengerListener tables are left as they are.
	/// </summary>
	public static void Cleanup()
	{
		// Keys are collected first because removing from a Dictionary while enumerating it throws
		// InvalidOperationException.
		List<string> messagesToRemove = new List<string>();

		foreach (KeyValuePair<string, EventCallback> pair in eventTable)
		{
			bool wasFound = false;

			foreach (string message in permanentMessages)
			{
				if (pair.Key == message)
				{
					wasFound = true;
					break;
				}
			}

            if( !wasFound)
            {
                if( pair.Value == null || pair.Value.count == 0 )
                {
                    messagesToRemove.Add(pair.Key);
                }
            }
        }

		foreach (string message in messagesToRemove)
		{
			eventTable.Remove(message);
		}
	}

	public static void PrintEventTable(Dictionary<string, EventCallback> events)
	{
		Debug.Log("\t\t\t=== MESSENGER PrintEventTable ===");

		foreach (KeyValuePair<string, EventCallback> pair in events)
		{
			// EventCallback does not override ToString, so each value prints as its type name
			// rather than its handlers.
			Debug.Log("\t\t\t" + pair.Key + "\t\t" + pair.Value);
		}

		Debug.Log("\n");
	}

	/// <summary>
	/// Called when an object adds a listener.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	/// <param name="listenerBeingAdded">Listener being added.</param>
	private static void OnListenerAdding(Dictionary<string, EventCallback> events, string eventType, Delegate listenerBeingAdded)
	{
		// Create entry in eventTable if it doesn't exist
		if (!events.ContainsKey(eventType))
		{
			// A new entry has a null callback, so the first handler of any delegate type is
			// accepted.
			events.Add(eventType, new EventCallback());
		}

		// Check for type consistency
		Delegate d = events[eventType].callback;
		// Compares exact runtime delegate types: Callback<int> and Callback<float> under one name
		// throw, even though both take one argument.
		if (d != null && d.GetType() != listenerBeingAdded.GetType())
		{
			throw new ListenerException(String.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", eventType, d.GetType().Name, listenerBeingAdded.GetType().Name));
		}
	}

	/// <summary>
	/// Called when an object wants to remove one of its listeners.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	/// <param name="listenerBeingRemoved">Listener being removed.</param>
	private static void OnListenerRemoving(Dictionary<string, EventCallback> events, string eventType, Delegate listenerBeingRemoved)
	{
		// Removing from an unknown name throws, so removing a handler after its entry was deleted,
		// or after Cleanup dropped it, fails here.
		if (events.ContainsKey(eventType))
		{
			Delegate currentEvent = events[eventType].callback;

			if (currentEvent == null)
			{
				throw new ListenerException(string.Format("Attempting to remove listener with for event type \"{0}\" but current listener is null.", eventType));
			}
			else if (currentEvent.GetType() != listenerBeingRemoved.GetType())
			{
				throw new ListenerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", eventType, currentEvent.GetType().Name, listenerBeingRemoved.GetType().Name));
			}
		}
		else
		{
			throw new ListenerException(string.Format("Attempting to remove listener for type \"{0}\" but Messenger doesn't know about this event type.", eventType));
		}
	}

	/// <summary>
	/// Called after a listener is removed to clean up.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	private static void OnListenerRemoved(Dictionary<string, EventCallback> events, string eventType)
	{
        EventCallback ec = events[eventType];
        // Deletes the entry at count zero even for names marked permanent; permanentMessages only
        // protects entries from Cleanup.
        if (ec == null || ec.count == 0)
		{
			// Remove entry from eventTable if there's nothing listening
			events.Remove(eventType);
		}
	}

	/// <summary>
	/// Called right before broadcasting to do validation.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	private static void OnBroadcasting(Dictionary<string, EventCallback> events, string eventType)
	{
		// Broadcasting a name with no entry throws rather than doing nothing; Send, by contrast,
		// silently skips unknown names.
		if (!events.ContainsKey(eventType))
		{
			throw new BroadcastException(string.Format("Broadcasting message \"{0}\" but no listener found. Try marking the message with Messenger.MarkAsPermanent.", eventType));
		}
	}

	/// <summary>
	/// Creates the broadcast signature exception.
	/// </summary>
	/// <returns>The broadcast signature exception.</returns>
	/// <param name="eventType">Event type.</param>
	private static BroadcastException CreateBroadcastSignatureException(string eventType)
	{
		return new BroadcastException(String.Format("Broadcasting message \"{0}\" but listeners have a different signature than the broadcaster.", eventType));
	}

	/// <summary>
	/// Adds the listener.
	/// </summary>
	/// <param name="eventType">Event type.</param>
	/// <param name="handler">Handler.</param>
	private static void AddListener(Dictionary<string, EventCallback> events, string eventType, Callback handler)
	{
        // Validates and creates the entry before combining, so a signature clash leaves both
        // callback and count untouched.
        OnListenerAdding(events, eventType, handler);
        EventCallback ec = events[eventType];
        // Delegate.Combine appends, so adding the same handler twice invokes it twice per call and
        // it needs two removals; count tracks each addition.
        ec.callback = (Callback)Delegate.Combine(ec.callback, handler);
        ec.count++;
    }

	/// <summary>
	/// The delegate type stored here decides which Send or Broadcast overload can reach the
	/// handler.
	/// </summary>
	private static void AddListener<TResult>(Dictionary<string, EventCallback> events, string eventType, CallbackResult<TResult> handler)
	{
        OnListenerAdding(events, eventType, handler);
        EventCallback ec = events[eventType];
        ec.callback = (CallbackResult<TResult>)Delegate.Combine(ec.callback, handler);
        ec.count++;
    }

	private static void AddListener<T>(Dictionary<string, EventCallback> events, string eventType, Callback<T> handler)
	{
        OnListenerAdding(events, eventType, handler);
        EventCallback ec = events[eventType];
        ec.callback = (Callback<T>)Delegate.Combine(ec.callback, handler);
        ec.count++;
    }

	private static void AddListener<T, U>(Dictionary<string, EventCallback> events, string eventType, Callback<T, U> handler)
	{
        OnListenerAdding(events, eventType, handler);
        EventCallback ec = events[eventType];
        ec.callback = (Callback<T, U>)Delegate.Combine(ec.callback, handler);
        ec.count++;
    }

	private static void AddListener<T, U, V>(Dictionary<string, EventCallback> events, string eventType, Callback<T, U, V> handler)
	{
        OnListenerAdding(events, eventType, handler);
        EventCallback ec = events[eventType];
        ec.callback = (Callback<T, U, V>)Delegate.Combine(ec.callback, handler);
        ec.count++;
    }

	/// <summary>
	/// Global table first, then the per-object table. If the global add throws, nothing is added to
	/// the GameObject. A null listener registers globally only, so Send cannot reach it.
	/// </summary>
	public static void AddListener(GameObject listener, string eventType, Callback handler)
	{
        //add to the main Messenger's event table
		AddListener(eventTable, eventType, handler);

        //then add to the specific MessengerListener's event table
        if ( listener != null ) {
			// If MessengerListener is not on the listener component, create one
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
            if ( messengerListener == null ) {
                // Added on demand so any GameObject can receive Send without setting up the
                // component beforehand.
                messengerListener = listener.AddComponent<MessengerListener>();
            }

            //append the new listener to the instance event table
            if ( messengerListener != null ) {
                AddListener(messengerListener.eventTable, eventType, handler);
			}
        }        
	}
    /// <summary>
    /// Adds the listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    /// <param name="eventType">Event type.</param>
    /// <param name="handler">Handler.</param>
    public static void AddListener<TResult>(GameObject listener, string eventType, CallbackResult<TResult> handler)
	{
        //add to the main Messenger's event table
        AddListener<TResult>(eventTable, eventType, handler);

		//then add to the specific MessengerListener's event table
        if ( listener != null ) {
			// If MessengerListener is not on the listener component, create one
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
			if (messengerListener == null)
			{
				messengerListener = listener.AddComponent<MessengerListener>();
			}

			//append the new listener to the instance event table
            if ( messengerListener != null ) {
				AddListener<TResult>(messengerListener.eventTable, eventType, handler);
			}
        }
    }
    /// <summary>
    /// Adds the listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    /// <param name="eventType">Event type.</param>
    /// <param name="handler">Handler.</param>
    public static void AddListener<T>(GameObject listener, string eventType, Callback<T> handler)
	{
        //add to the main Messenger's event table
        AddListener<T>(eventTable, eventType, handler);

        //then add to the specific MessengerListener's event table
        if ( listener != null ) {
			// If MessengerListener is not on the listener component, create one
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
			if (messengerListener == null)
			{
				messengerListener = listener.AddComponent<MessengerListener>();
			}

			//append the new listener to the instance event table
            if ( messengerListener != null ) { 
				AddListener<T>(messengerListener.eventTable, eventType, handler);
			}
        }
    }
    /// <summary>
    /// Adds the listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    /// <param name="eventType">Event type.</param>
    /// <param name="handler">Handler.</param>
    public static void AddListener<T, U>(GameObject listener, string eventType, Callback<T, U> handler)
	{
        //add to the main Messenger's event table
        AddListener<T, U>(eventTable, eventType, handler);

        //then add to the specific MessengerListener's event table
        if ( listener != null ) {
			// If MessengerListener is not on the listener component, create one
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
			if (messengerListener == null)
			{
				messengerListener = listener.AddComponent<MessengerListener>();
			}

			//append the new listener to the instance event table
			if ( messengerListener != null ) {
				AddListener<T, U>(messengerListener.eventTable, eventType, handler);
			}
        }
    }
    /// <summary>
    /// Adds the listener.
    /// </summary>
    /// <param name="listener">Listener.</param>
    /// <param name="eventType">Event type.</param>
    /// <param name="handler">Handler.</param>
    public static void AddListener<T, U, V>(GameObject listener, string eventType, Callback<T, U, V> handler)
	{
        //add to the main Messenger's event table
        AddListener<T, U, V>(eventTable, eventType, handler);

        //then add to the specific MessengerListener's event table
        if ( listener != null ) {
			// If MessengerListener is not on the listener component, create one
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
			if (messengerListener == null)
			{
				messengerListener = listener.AddComponent<MessengerListener>();
			}

            //append the new listener to the instance event table
			if ( messengerListener != null ) {
				AddListener<T, U, V>(messengerListener.eventTable, eventType, handler);
			}
        }
    }

    /// <summary>
    /// Removes the listener.
    /// </summary>
    /// <param name="eventType">Event type.</param>
    /// <param name="handler">Handler.</param>
    private static void RemoveListener(Dictionary<string, EventCallback> events, string eventType, Callback handler)
	{
        OnListenerRemoving(events, eventType, handler);
        EventCallback ec = events[eventType];
        // Delegate.Remove drops the last matching occurrence; the cast holds because
        // OnListenerRemoving rejected any other delegate type. A handler that is not there
        // leaves the callback and the count as they were.
        Delegate before = ec.callback;
        ec.callback = (Callback)Delegate.Remove(ec.callback, handler);
        if (ec.callback != before)
            ec.count--;
        // Must run after the decrement so an entry reaching zero is deleted.
        OnListenerRemoved(events, eventType);
    }

	private static void RemoveListener<TResult>(Dictionary<string, EventCallback> events, string eventType, CallbackResult<TResult> handler)
	{
        OnListenerRemoving(events, eventType, handler);
        EventCallback ec = events[eventType];
        Delegate before = ec.callback;
        ec.callback = (CallbackResult<TResult>)Delegate.Remove(ec.callback, handler);
        if (ec.callback != before)
            ec.count--;
        OnListenerRemoved(events, eventType);
    }

	private static void RemoveListener<T>(Dictionary<string, EventCallback> events, string eventType, Callback<T> handler)
	{
        OnListenerRemoving(events, eventType, handler);
        EventCallback ec = events[eventType];
        Delegate before = ec.callback;
        ec.callback = (Callback<T>)Delegate.Remove(ec.callback, handler);
        if (ec.callback != before)
            ec.count--;
        OnListenerRemoved(events, eventType);
    }

	private static void RemoveListener<T, U>(Dictionary<string, EventCallback> events, string eventType, Callback<T, U> handler)
	{
        OnListenerRemoving(events, eventType, handler);
        EventCallback ec = events[eventType];
        Delegate before = ec.callback;
        ec.callback = (Callback<T, U>)Delegate.Remove(ec.callback, handler);
        if (ec.callback != before)
            ec.count--;
        OnListenerRemoved(events, eventType);
    }

	private static void RemoveListener<T, U, V>(Dictionary<string, EventCallback> events, string eventType, Callback<T, U, V> handler)
	{
        OnListenerRemoving(events, eventType, handler);
        EventCallback ec = events[eventType];
        Delegate before = ec.callback;
        ec.callback = (Callback<T, U, V>)Delegate.Remove(ec.callback, handler);
        if (ec.callback != before)
            ec.count--;
        OnListenerRemoved(events, eventType);
    }


    /// <summary>
    /// Global removal happens first and is not undone if the per-object removal then throws.
    /// Without a MessengerListener on the GameObject only the global table changes.
    /// </summary>
    public static void RemoveListener(GameObject listener, string eventType, Callback handler)
	{
		// Remove listener from routing table
		RemoveListener(eventTable, eventType, handler);

		//then remove from the specific MessengerListener's event table
		if ( listener != null ) {
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
			if ( messengerListener != null ) {
				RemoveListener(messengerListener.eventTable, eventType, handler);
			}
		}
	}

	public static void RemoveListener<TResult>(GameObject listener, string eventType, CallbackResult<TResult> handler)
	{
		// Remove listener from routing table
		RemoveListener<TResult>(eventTable, eventType, handler);

		//then remove from the specific MessengerListener's event table
		if ( listener != null ) {
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
			if ( messengerListener != null ) {
				RemoveListener<TResult>(messengerListener.eventTable, eventType, handler);
			}
		}
	}

	public static void RemoveListener<T>(GameObject listener, string eventType, Callback<T> handler)
	{
		// Remove listener from routing table
		RemoveListener<T>(eventTable, eventType, handler);

		//then remove from the specific MessengerListener's event table
		if ( listener != null ) {
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
			if ( messengerListener != null ) {
				RemoveListener<T>(messengerListener.eventTable, eventType, handler);
			}
		}
	}

	public static void RemoveListener<T, U>(GameObject listener, string eventType, Callback<T, U> handler)
	{
		// Remove listener from routing table
		RemoveListener<T, U>(eventTable, eventType, handler);
		
		//then remove from the specific MessengerListener's event table
		if ( listener != null ) {
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
			if ( messengerListener != null ) {
				RemoveListener<T, U>(messengerListener.eventTable, eventType, handler);
			}
		}
	}

	public static void RemoveListener<T, U, V>(GameObject listener, string eventType, Callback<T, U, V> handler)
	{
		// Remove listener from routing table
		RemoveListener<T, U, V>(eventTable, eventType, handler);

		//then remove from the specific MessengerListener's event table
		if ( listener != null ) {
			MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
			if ( messengerListener != null ) {
				RemoveListener<T, U, V>(messengerListener.eventTable, eventType, handler);
			}
		}
	}
    /*
	Broadcasting
	*/
    public static void Send(GameObject listener, string eventType)
    {      
        // listener must not be null here, unlike in AddListener and RemoveListener.
        MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
        if ( messengerListener != null ) {

            // Only handlers registered through this GameObject run; a missing component or unknown
            // name is silently ignored.
            if ( messengerListener.eventTable.TryGetValue(eventType, out EventCallback eventcallback))
            {
                // A failed cast means the name was registered with another signature, which throws
                // rather than being skipped.
                var d = eventcallback.callback as Callback;
                if( d != null )
                {
                    d.Invoke();
                } else
                {
                    throw CreateBroadcastSignatureException(eventType);
                }
            }
        }
    }

	/// <summary>
	/// With several handlers, the returned value is the last handler's. Returns default(TResult)
	/// when the GameObject has no component or no entry, so a missing listener looks like a zero or
	/// null result.
	/// </summary>
	public static TResult Send<TResult>(GameObject listener, string eventType)
	{
        MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
        if ( messengerListener != null ) {


            if ( messengerListener.eventTable.TryGetValue(eventType, out EventCallback eventcallback))
            {
                var d = eventcallback.callback as CallbackResult<TResult>;
                if (d != null)
                {
                    return d();
                }
                else
                {
                    throw CreateBroadcastSignatureException(eventType);
                }
			}
        }
        return default(TResult);
	}

	public static void Send<T>(GameObject listener, string eventType, T arg1)
	{
        MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
        if ( messengerListener != null ) {

            if ( messengerListener.eventTable.TryGetValue(eventType, out EventCallback eventcallback))
            {
                var d = eventcallback.callback as Callback<T>;
                if (d != null)
                {
                    d(arg1);
                }
                else
                {
                    throw CreateBroadcastSignatureException(eventType);
                }
            }
        }
    }

	public static void Send<T, U>(GameObject listener, string eventType, T arg1, U arg2)
	{
        MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
        if ( messengerListener != null ) {

            if ( messengerListener.eventTable.TryGetValue(eventType, out EventCallback eventcallback))
            {
                var d = eventcallback.callback as Callback<T, U>;
                if (d != null)
                {
                    d(arg1, arg2);
                }
                else
                {
                    throw CreateBroadcastSignatureException(eventType);
                }
            }
        }
    }

	public static void Send<T, U, V>(GameObject listener, string eventType, T arg1, U arg2, V arg3)
	{
        MessengerListener messengerListener = listener.GetComponent<MessengerListener>();
        if ( messengerListener != null ) {

            if ( messengerListener.eventTable.TryGetValue(eventType, out EventCallback eventcallback))
            {
                var d = eventcallback.callback as Callback<T, U, V>;
                if (d != null)
                {
                    d(arg1, arg2, arg3);
                }
                else
                {
                    throw CreateBroadcastSignatureException(eventType);
                }
            }
        }
    }

	/*
	Broadcasting
	*/
	public static void Broadcast(string eventType)
	{
		// After this check TryGetValue always finds the entry.
		OnBroadcasting(eventTable, eventType);
        if (eventTable.TryGetValue(eventType, out EventCallback eventcallback))
        {
			var d = eventcallback.callback as Callback;
            if( d != null )
            {
                // Handlers run in registration order; if one throws, the rest are skipped. The
                // delegate is read once, so handlers added or removed during the call take effect
                // on the next broadcast.
                d();
            } else
            {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
	}    

	/// <summary>
	/// T must match the registered handlers' argument type; broadcasting an int to
	/// Callback&lt;float&gt; handlers throws BroadcastException.
	/// </summary>
	public static void Broadcast<T>(string eventType, T arg1)
	{
		OnBroadcasting(eventTable, eventType);
        if (eventTable.TryGetValue(eventType, out EventCallback eventcallback))
        {
            var d = eventcallback.callback as Callback<T>;
            if (d != null)
            {
                d(arg1);
            }
            else
            {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
    }

	public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
	{
		OnBroadcasting(eventTable, eventType);
        if (eventTable.TryGetValue(eventType, out EventCallback eventcallback))
        {
            var d = eventcallback.callback as Callback<T, U>;
            if (d != null)
            {
                d(arg1, arg2);
            }
            else
            {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
    }

	public static void Broadcast<T, U, V>(string eventType, T arg1, U arg2, V arg3)
	{
		OnBroadcasting(eventTable, eventType);
        if (eventTable.TryGetValue(eventType, out EventCallback eventcallback))
        {
            var d = eventcallback.callback as Callback<T, U, V>;
            if (d != null)
            {
                d(arg1, arg2, arg3);
            }
            else
            {
                throw CreateBroadcastSignatureException(eventType);
            }
        }
    }
}
