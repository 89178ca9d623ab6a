/*
 * Pools BubblePickup and Projectile instances. Init builds the pool, and Create makes each
 * instance inactive under the ObjectPoolManager. Create also hooks the instance's Destroyer so
 * that destroying it returns it to the pool instead. Activate enables and resets an instance each
 * time Get hands it out.
 */
using UnityEngine;

[System.Serializable]
public class BubblePickupPool : SerializablePool<BubblePickup>
{
	public void Init()
	{
		// Building the pool calls Create initialSize times at once, so ObjectPoolManager.Instance
		// must already resolve; ObjectPoolManager.Awake calls Init only after setting its
		// instance.
		objectPool = new ObjectPool<BubblePickup>(initialSize, Create, Activate);
	}

	private BubblePickup Create()
	{
		var newInstance = Object.Instantiate(prefab);
		// Stored instances stay inactive until Get runs Activate on them.
		newInstance.gameObject.SetActive(false);
		newInstance.transform.parent = ObjectPoolManager.Instance.transform;

		var destroyer = newInstance.GetComponent<Destroyer>();

		if (destroyer != null)
		{
			// A destroy request through Destroyer now reaches OnDestroyBubble, which stores the
			// instance for reuse.
			destroyer.OnDestroyEvent += OnDestroyBubble;
		}

		return newInstance;
	}

	private void Activate(BubblePickup bubble)
	{
		bubble.gameObject.SetActive(true);
		bubble.Reset();
	}

	//this function is called when we destroy the object
	//we should instead return it to the pool
	private bool OnDestroyBubble(MonoBehaviour instance, float destroyDelay)
	{
		objectPool.Store(instance.GetComponent<BubblePickup>());
		// Reparenting and deactivating put the instance back in the state Create leaves it in.
		instance.transform.parent = ObjectPoolManager.Instance.transform;
		instance.gameObject.SetActive(false);

		return false;
	}
}

[System.Serializable]
public class ProjectilePool : SerializablePool<Projectile>
{
	public void Init()
	{
		objectPool = new ObjectPool<Projectile>(initialSize, Create, Activate);
	}

	private Projectile Create()
	{
		var newInstance = Object.Instantiate(prefab);
		newInstance.gameObject.SetActive(false);
		newInstance.transform.parent = ObjectPoolManager.Instance.transform;

		Destroyer destroyer = newInstance.GetComponent<Destroyer>();

		if (destroyer != null)
		{
			// Same as the bubble pool: a destroy request through Destroyer now stores the
			// projectile for reuse.
			destroyer.OnDestroyEvent += OnDestroyProjectile;
		}

		return newInstance;
	}

	private void Activate(Projectile projectile)
	{
		projectile.gameObject.SetActive(true);
		projectile.Reset();
	}

	//this function is called when we destroy the object
	//we should instead return it to the pool
	private bool OnDestroyProjectile(MonoBehaviour instance, float destroyDelay)
	{
		objectPool.Store(instance.GetComponent<Projectile>());
		instance.transform.parent = ObjectPoolManager.Instance.transform;
		instance.gameObject.SetActive(false);

		return false;
	}
}
