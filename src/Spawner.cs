/*
 * Spawns objects on a timer, taken from an object pool or from random prefabs and optionally
 * spaced along a spline. After an initial delay, Spawn runs forever: it prunes destroyed or
 * inactive objects and adds one object per tick while under spawnMaxLimit. Once something spawns
 * and spawnMinLimit is positive, Respawn watches the count and restarts Spawn immediately whenever
 * losses drop it below the minimum.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TypeReferences;

public abstract class SpawnerScriptConfig : ScriptableObject
{
    /// <summary>
    /// Called with each newly spawned object, pooled or instantiated, after it is tracked.
    /// </summary>
    abstract public void OnSpawn(GameObject gameObject);
}

public class Spawner : MonoBehaviour
{
    public int spawnMaxLimit = 10;
    public int spawnMinLimit = 0;
    public float spawnTime = 5;
    public float spawnDelay = 3;
    public float splineIncrement = 0.1F;
    public GameObject[] prefabs;
    [ClassExtends(typeof(MonoBehaviour),
    Grouping = ClassGrouping.ByAddComponentMenu)]
    public ClassTypeReference objectPoolType;
    public Spline spline;
    public SpawnerScriptConfig spawnerScriptConfig;

    private List<GameObject> spawnedObjects = new List<GameObject>();
    private float splineTime;

    private Coroutine spawnCoroutine;
    private Coroutine respawnCoroutine;

    // Use this for initialization
    void Start()
    {
        spawnCoroutine = StartCoroutine(Spawn(spawnDelay));
    }

    IEnumerator Respawn()
    {
        // Loops as long as a minimum is set; respawnCoroutine is cleared when the loop ends so
        // Spawn can start it again.
        while (spawnMinLimit > 0)
        {
            int spawnedCount = spawnedObjects.Count;

            // Clean up spawned objects list first.
            spawnedObjects.RemoveAll((GameObject obj) => { return obj == null || !obj.activeSelf; });

            // Acts only when objects were just lost and the count is under the minimum. Restarting
            // Spawn with no delay spawns at once and resets the spawnTime wait.
            if (spawnedObjects.Count < spawnedCount && spawnedObjects.Count < spawnMinLimit)
            {
                if (spawnCoroutine != null)
                    StopCoroutine(spawnCoroutine);
                spawnCoroutine = StartCoroutine(Spawn(0.0f));
            }

            yield return new WaitForSeconds(0.1F);
        }

        respawnCoroutine = null;
    }

    IEnumerator Spawn(float delay)
    {
        if (delay > 0.0f)
            yield return new WaitForSeconds(delay);

        while (true)
        {
            // Clean up spawned objects list first.
            spawnedObjects.RemoveAll((GameObject obj) => { return obj == null || !obj.activeSelf; });

            // A spawnMaxLimit of zero or less means no cap.
            if (spawnMaxLimit <= 0 || spawnedObjects.Count < spawnMaxLimit)
            {
                Vector3 spawnPosition = transform.position;

                // Spawn enemies on the spline
                if (spline != null)
                {
                    // Wraps splineTime back into [0,1). With an increment of 0.3, the sequence 0,
                    // 0.3, 0.6, 0.9 continues at 1.2 − 1 = 0.2.
                    if (splineTime >= 1F)
                        --splineTime;

                    if (splineTime < 1F)
                    {
                        spawnPosition = spline.GetSplinePosition(splineTime);
                        splineTime += splineIncrement;
                    }
                }

                GameObject newObject = null;
                // A selected pool type takes priority over prefabs; if the pool returns null,
                // nothing spawns this tick.
                if (objectPoolType.Type != null)
                {
                    MonoBehaviour objectFromPool = ObjectPoolManager.Instance.Get(objectPoolType.Type, true);
                    if (objectFromPool != null)
                    {
                        newObject = objectFromPool.gameObject;
                        newObject.transform.position = spawnPosition;
                    }
                }
                else
                {
                    // Random.Range with ints excludes the upper bound, so every prefab index can
                    // be chosen.
                    int enemyIndex = Random.Range(0, prefabs.Length);

                    // Instantiate and add the spawned object to the list.
                    newObject = Instantiate(prefabs[enemyIndex], spawnPosition, transform.rotation);
                }

                if (newObject != null)
                {
                    spawnedObjects.Add(newObject);

                    if (spawnerScriptConfig != null)
                        spawnerScriptConfig.OnSpawn(newObject);

                    if (spawnMinLimit > 0 && respawnCoroutine == null)
                        respawnCoroutine = StartCoroutine(Respawn());
                }
            }

            yield return new WaitForSeconds(spawnTime);
        }
    }
}
