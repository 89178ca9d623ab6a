/*
 * Ties each scene to its SceneController through GameManager.sceneInfos and places the player,
 * camera and lander when a scene starts. Awake registers the controller under its scene name, and
 * OnDestroy unregisters it. The static spawnParam carries a requested teleport pipe across a level
 * load and is reset once Start has used it. The controller also holds the savedObjects list that
 * SaveManager saves and restores.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SceneInfo
{
    /// <summary>
    /// Compared against GameManager's loaded level. sceneController is filled at runtime by Awake
    /// and cleared in OnDestroy.
    /// </summary>
    public int sceneBuildId;

    [HideInInspector]
    public SceneController sceneController;
}

public class SceneController : MonoBehaviour, IGameSerializable
{
    [System.Serializable]
    public class SceneSpawnParam
    {
        public string scene = string.Empty;
        public int spawnPointId = -1;
        /// <summary>
        /// A value of -1, or any index outside teleportPipes, makes Start use the first player
        /// spawn point instead.
        /// </summary>
        public int teleportPipeId = -1;

        public void Reset()
        {
            scene = string.Empty;
            spawnPointId = -1;
            teleportPipeId = -1;
        }
    }

    public static SceneSpawnParam spawnParam = new SceneSpawnParam();

    public string scene;
    public bool dontDestroyOnLoad = false;
    public Transform[] playerSpawnPoints;
    public Transform[] landerSpawnPoints;
    public Transform disablePoint;
    public TeleportPipe[] teleportPipes;
    public ObjectUniqueID[] savedObjects;

    public bool landerAllowed = true;

    private PlayerControl player;
    private LanderControl lander;

    void OnDestroy()
    {
        SceneInfo sceneInfo;

        if (GameManager.Instance != null && GameManager.Instance.sceneInfos.TryGetValue(scene, out sceneInfo))
        {
            sceneInfo.sceneController = null;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Persistent scenes mark the root and every child object, inactive ones included, to
        // survive loads; other scenes cache the player and lander for Start.
        if (dontDestroyOnLoad)
        {
            Transform[] all = GetComponentsInChildren<Transform>(true);
            foreach (Transform t in all)
                DontDestroyOnLoad(t.gameObject);

            DontDestroyOnLoad(gameObject);
        }
        else
        {
            player = GameManager.Instance.player;
            lander = GameManager.Instance.lander;
        }

        SceneInfo sceneInfo;
        if (GameManager.Instance.sceneInfos.TryGetValue(scene, out sceneInfo))
        {
            sceneInfo.sceneController = this;
        }
    }

    void Start()
    {
        // Placement runs only for non-additive loads or when no GameManager exists, so an
        // additively loaded scene leaves the player where it is.
        if (GameManager.Instance == null || !GameManager.Instance.isLoadedLevelAdditive)
        {
            if (player != null && playerSpawnPoints != null)
            {
                if (teleportPipes != null &&
                    spawnParam.teleportPipeId >= 0 && spawnParam.teleportPipeId < teleportPipes.Length)
                {
                    teleportPipes[spawnParam.teleportPipeId].teleportMode = TeleportPipe.TeleportMode.Exit;
                    teleportPipes[spawnParam.teleportPipeId].RequestControl(player.gameObject);
                }
                else
                {
                    // Requires at least one spawn point; an empty array throws here.
                    player.transform.position = playerSpawnPoints[0].position;
                    player.transform.rotation = playerSpawnPoints[0].rotation;
                }

                Camera.main.GetComponent<CameraControl>().Teleport((Vector2)player.transform.position);
            }

            if (lander != null)
            {
                // When the lander is not allowed or has no spawn point, it is parked under
                // disablePoint. With neither available it stays where it was, but it is still told
                // whether it is allowed.
                if (landerAllowed && landerSpawnPoints != null && landerSpawnPoints.Length > 0)
                {
                    lander.transform.position = landerSpawnPoints[0].position;
                    lander.transform.rotation = landerSpawnPoints[0].rotation;
                }
                else if (disablePoint != null)
                {
                    lander.transform.position = disablePoint.position;
                    lander.transform.parent = disablePoint;
                }

                lander.OnAllowedInScene(landerAllowed);
            }

            // Clearing here makes each spawn request apply to one load only.
            spawnParam.Reset();
        }
    }

    public void LoadScene(int scene)
    {
        GameManager.Instance.LoadLevel(scene);
    }

    public void LoadSceneAdditive(int scene)
    {
        GameManager.Instance.LoadLevelAdditive(scene);
    }

    public void LoadScene(string scene)
    {
        GameManager.Instance.LoadLevel(scene);
    }

    public void LoadSceneAdditive(string scene)
    {
        GameManager.Instance.LoadLevelAdditive(scene);
    }

    /// <summary>
    /// The controller adds nothing to the byte list and reads nothing back, so index is left
    /// unchanged.
    /// </summary>
    public void Serialize(ref List<byte[]> data)
    {
    }

    public void Deserialize(ref List<byte[]> data, ref int index)
    {
    }
}
