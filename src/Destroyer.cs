/*
 * Destroys its game object when enabled (after destroyDelay, if destroyOnEnable is set) or when
 * DestroyGameObject is called, unless an OnDestroyEvent handler returns false.
 */
using UnityEngine;

public class Destroyer : MonoBehaviour {
    public bool destroyOnEnable = false;
    public float destroyDelay = 0.0f;

    public delegate bool OnDestroyDelegate(MonoBehaviour instance, float destroyDelay);

    public event OnDestroyDelegate OnDestroyEvent;

    void OnEnable()
    {
        if (destroyOnEnable)
        {
            // With several handlers, the last one's return value decides.
            if (OnDestroyEvent == null || OnDestroyEvent(this, destroyDelay) == true)
            {
                Destroy(gameObject, destroyDelay);
            }
        }
    }

    public void DestroyGameObject()
    {
        if (OnDestroyEvent == null || OnDestroyEvent(this, 0.0f) == true)
        {
            Destroy(gameObject);
        }
    }
}
