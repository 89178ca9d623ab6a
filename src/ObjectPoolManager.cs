using UnityEngine;

public class ObjectPoolManager : MonoBehaviour
{
	public BubblePickupPool bubblePickupPool = null;
	public ProjectilePool healthBubblePool = null;

	//We want this object to persist through scenes
	private static ObjectPoolManager s_Instance = null;
	public static ObjectPoolManager Instance
	{
		get
		{
			//if no instance, search for one in the scene
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(ObjectPoolManager)) as ObjectPoolManager;
			}
			return s_Instance;
		}
	}

	void Awake()
	{
		// Singleton code ensures one instance of the object persists through scenes
		if (s_Instance == null)
		{
			s_Instance = this;
		}
		else if (s_Instance != this)
		{
			Debug.LogWarning("More than one ObjectPoolManager component found in the scene!");
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);

		// Pools are built only by the surviving instance, after s_Instance is set, since pool
		// creation reads Instance.
		bubblePickupPool.Init();
		healthBubblePool.Init();
	}

	void OnDestroy()
	{
		//cleanup the static reference
		if (s_Instance == this)
		{
			// Clearing lets Instance search the scene again instead of returning a destroyed
			// object; a destroyed duplicate leaves the reference alone.
			s_Instance = null;
		}
	}

	/// <summary>
	/// Matches the prefab's exact runtime type, so a base or derived type finds no pool; the bubble
	/// pickup pool is checked first. Returns null when nothing matches or the pool is empty and
	/// create is false.
	/// </summary>
	public MonoBehaviour Get(System.Type type, bool create)
	{
		if (bubblePickupPool.prefab.GetType() == type)
		{
			return bubblePickupPool.objectPool.Get(create);
		}
		else if (healthBubblePool.prefab.GetType() == type)
		{
			return healthBubblePool.objectPool.Get(create);
		}

		return null;
	}
}
