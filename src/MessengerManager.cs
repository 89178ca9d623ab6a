using System.Collections.Generic;
using UnityEngine;

public sealed class MessengerManager : MonoBehaviour
{
	public Dictionary<string, System.Delegate> eventTable = new Dictionary<string, System.Delegate>();

	private List<string> permanentMessages = new List<string>();

	//We want this object to persist through scenes
	private static MessengerManager s_Instance = null;
	public static MessengerManager instance
	{
		get
		{
			//if no instance, search for one in the scene
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(MessengerManager)) as MessengerManager;
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// Only the first instance survives; later ones destroy their whole GameObject and return
	/// before DontDestroyOnLoad.
	/// </summary>
	void Awake()
	{
		// Singleton code ensures one instance of the object
		if (s_Instance == null)
		{
			s_Instance = this;
		}
		else if (s_Instance != this)
		{
			Debug.LogWarning("More than one MessengerManager component found in the scene!");
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Unity calls this after each scene load; it drops empty, non-permanent entries from the
	/// global table only.
	/// </summary>
	public void OnLevelWasLoaded(int level)
	{
		Messenger.Cleanup();
	}
}
