/*
 * Registers a gravity zone with WorldManager when it starts and removes it on destroy, but only
 * when its priority is 0; LocalGravityInfo pairs such a zone with a nearest position.
 */
using UnityEngine;

public class LocalGravity : MonoBehaviour {
    public int priority;
    public Vector3 gravity;

    public bool flipInput;

	void Start () {
        if (priority == 0 && WorldManager.Instance != null) {
            WorldManager.Instance.AddLocalGravityWorld(this);
        }
	}

    void OnDestroy() {
        if (priority == 0 && WorldManager.Instance != null) {
            WorldManager.Instance.RemoveLocalGravityWorld(this);
        }
    }
}

public class LocalGravityInfo {
    public LocalGravity localGravity;
    public Vector2 nearestPosition;
}
