/*
 * Keeps one persistent GameManager that runs a state loop, loads levels, opens and closes the
 * universe map, tracks game time and saves lives and player health. The state loop works by
 * reflection: each state has an iterator method, and that method calls NextState when its state
 * value changes so the next one starts. Level loads, reloads and the map transition all run as
 * coroutines on a private CoroutineScheduler, and only Update advances that scheduler. Each kind
 * of job keeps a node field that is non-null while it runs, so a second request of the same kind
 * is ignored. PauseGame is reference counted, and gameTime leaves out the time spent paused.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

using System.Collections;
using System.Collections.Generic;

using System;

/// <summary>
/// Maps scene names to their SceneInfo; callers look names up with TryGetValue and also scan the
/// values to turn a build index back into a name.
/// </summary>
[Serializable]
public class SceneInfoMap : SerializableDictionary<string, SceneInfo>
{
	
}
public class GameManager : MonoBehaviour, __Core__.IGameSerializable
{
    /// <summary>
    /// NextState appends "State" to each value name and looks up a private instance method with
    /// that name, so every value needs a matching IEnumerator method or GetMethod returns null and
    /// the Invoke call fails.
    /// </summary>
    public enum State
    {
    	InGame,
    	UniverseMap,
    }
    /// <summary>
    /// The running state coroutine checks this each frame; changing it ends that coroutine, and
    /// NextState then starts the one that matches the new value.
    /// </summary>
    public State state;

    /// <summary>
    /// Holds the one record that Serialize writes and Deserialize reads; bubble carries the
    /// player's PlayerHealth.health.
    /// </summary>
    [System.Serializable]
    class SerializeStorage
    {
    	public int life;
    	public int bubble;
    };

    public Animator transition;
    /// <summary>
    /// Shared by LoadLevelAsync and LoadUniverseMap; it is only reset when a transition animator
    /// exists, so running means a timed fade or camera move is in progress.
    /// </summary>
    UnscaledTimer transitionTimer = new UnscaledTimer();
    /// <summary>
    /// Reset on the first PauseGame(true); on the last unpause its elapsed time is added to
    /// pauseTimeSinceStartup.
    /// </summary>
    UnscaledTimer pauseTimer = new UnscaledTimer();

    /// <summary>
    /// Build index of the last level requested through this manager, or -1 until the first one;
    /// ReloadGame uses Application.loadedLevel when it is still -1.
    /// </summary>
    public int loadedLevel = -1;
    public bool isLoadedLevelAdditive;

    public int life = 3;

    public SceneInfoMap sceneInfos;

    // universe map
    public bool isUniverseMapOpen;
    /// <summary>
    /// Main camera position with z set to 0, recorded in LateUpdate only while the map is closed;
    /// closing the map moves the camera back toward it.
    /// </summary>
    public Vector3 cameraRefPosition;
    public CameraModifierValue cameraModifierUniverseMap;

    /// <summary>
    /// Total seconds of pauses that have ended, subtracted in gameTime.
    /// </summary>
    float pauseTimeSinceStartup = 0.0f;
    /// <summary>
    /// Number of PauseGame(true) calls not yet matched by PauseGame(false); the time scale is only
    /// restored when it returns to 0.
    /// </summary>
    public int pauseRefCount = 0;

    public PlayerControl  player;
    public LanderControl  lander;

    public Camera mainCamera;
    public Camera backgroundCamera;

    CoroutineScheduler coroutineScheduler = new CoroutineScheduler();
    /// <summary>
    /// Non-null while a load or reload coroutine runs; it blocks new loads and is cleared at the
    /// end of each of those coroutines.
    /// </summary>
    CoroutineNode loadCorountineNode;
    /// <summary>
    /// Non-null while the map open or close transition runs.
    /// </summary>
    CoroutineNode mapCorountineNode;

    /// <summary>
    /// Example: State.UniverseMap gives "UniverseMapState". The method is invoked to get its
    /// iterator, which is started on the scheduler.
    /// </summary>
    void NextState()
    {
    	string methodName = state.ToString() + "State";
    	System.Reflection.MethodInfo info =
    	GetType().GetMethod( methodName, 
                        System.Reflection.BindingFlags.NonPublic | 
                        System.Reflection.BindingFlags.Instance );
    	 coroutineScheduler.StartCoroutine((IEnumerator)info.Invoke(this, null));
    }

    IEnumerator InGameState()
    {
        while(state == State.InGame)
        {
    	  yield return 0;
        }

        NextState();
    }
    /// <summary>
    /// While the map is open, drags pan the camera with momentum and a single tap picks the world
    /// system under the finger.
    /// </summary>
    IEnumerator UniverseMapState()
    {
    	CameraControl cameraControl = Camera.main.GetComponent<CameraControl>();
    	Vector3 camDeltaSpeed = Vector3.zero;

    	while(state == State.UniverseMap)
    	{
            Vector3 camDeltaPosition = Vector3.zero;

            if(InputManager.Instance.tap == InputManager.Tap.Moved)
            {
                // The camera moves against the finger, and the speed is averaged with the last
                // frame's speed. Example: a tap delta of (1,0) at dt 0.02 gives a delta of
                // (-8,0,0) and a speed of 0.5 × (0 + (-400)) = -200 on x, starting from 0.
                camDeltaPosition = -8.0f * InputManager.Instance.tapDeltaPosition;
                camDeltaSpeed = 0.5f * 
                    (camDeltaSpeed + camDeltaPosition / Time.unscaledDeltaTime);
            }
            else
            {
                if(InputManager.Instance.tap == InputManager.Tap.Single)
                {
                    var refTransform = UniverseManager.Instance.constellations[0].transform;
                    
                    Vector3 tapPosition = (Vector3)InputManager.Instance.tapPosition;
                    // Sets the depth to the distance from the background camera to the first
                    // constellation's plane, so ScreenToWorldPoint lands on that plane.
                    tapPosition.z = refTransform.position.z - backgroundCamera.transform.position.z;
                    tapPosition = backgroundCamera.ScreenToWorldPoint(tapPosition);

                    // Searches a radius of 2 world units, on layer 21 only.
                    Collider2D hit = Physics2D.OverlapCircle(
                        (Vector2)tapPosition, 2.0f, 1 << 21);

                    if(hit != null)
                    {   
                        // try find constellation and worldsystem
                        WorldSystem worldSystem = hit.GetComponent<WorldSystem>();
                        Constellation constellation = hit.GetComponentInParent<Constellation>();

                        // Both parts are needed: the constellation position plus the world
                        // system's offset inside it gives the universe position for the radar
                        // marker.
                        if(worldSystem != null && constellation != null)
                        {
                            PointOfInterest poi = UIManager.Instance.radarPOI;
                            if(poi != null)
                            {
                                poi.universePosition = constellation.position + worldSystem.position;
                                poi.universeTransform.localPosition = (Vector3)poi.universePosition;
                            }

                            UniverseManager.Instance.SetTargetWorldSystem(worldSystem);
                        }
                    }
                }

                // With no drag, the speed decays toward zero; at dt 0.02 it loses 8 % each frame.
                camDeltaSpeed = Vector3.Lerp(camDeltaSpeed, Vector3.zero, 4.0f * Time.unscaledDeltaTime);
            }
           
    		// The position always moves by the current speed, so the camera keeps coasting after a
    		// drag ends.
    		camDeltaPosition = camDeltaSpeed * Time.unscaledDeltaTime;
    		cameraControl.transform.position += camDeltaPosition;

    		yield return 0;
    	}

    	NextState();
    }
    /// <summary>
    /// Example: 100 s since startup, 10 s in earlier pauses and 3 s into the current pause gives
    /// 87.
    /// </summary>
    public float gameTime
    {
        get { return unscaledGameTime - pauseTimeSinceStartup
            - pauseTimer.elapsed; 
        }
    }
    /// <summary>
    /// Seconds since startup, not affected by Time.timeScale.
    /// </summary>
    public float unscaledGameTime
    {
        get { return Time.unscaledTime; }
    }
    private static GameManager s_Instance = null;
    /// <summary>
    /// Falls back to a scene search when Awake has not registered an instance; it can return null.
    /// </summary>
    public static GameManager Instance
    {
        get
        {
            if(s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(GameManager)) as GameManager;
            }
            return s_Instance;
        }
    }
    /// <summary>
    /// The first instance registers itself, survives scene loads and starts the state loop. Later
    /// copies destroy their whole GameObject at once and return before NextState, so only one state
    /// loop runs.
    /// </summary>
    void Awake()
    {
        if(s_Instance == null)
        {
            s_Instance = this;
        }
        else
        if(s_Instance != this)
        {
            Debug.LogWarning("More than one GameManager component found in the scene!");
            DestroyImmediate(gameObject);
            return;
        }
        
        DontDestroyOnLoad(gameObject);

        NextState();
    }

    /// <summary>
    /// Copies that were destroyed return at once. The surviving instance loads the "Preload" save,
    /// picks the level for Update to load, and shows lives and player health in the UI.
    /// </summary>
    void Start()
    {
        if(s_Instance != this)
        {
            return;
        }

        SaveManager.Instance.LoadGame("Preload");

        // In the editor, a postLoadLevel set beforehand is kept. Otherwise objects are restored
        // from the save and the spawn world system's scene is chosen, falling back to build index
        // 1.
        if(postLoadLevel == -1 || !Application.isEditor)
        {
            SaveManager.Instance.LoadObjectsFromSave();

            UniverseManager.Instance.ResetCurrentWorldSystem();
            
            WorldSystem ws = UniverseManager.Instance.GetSpawnWorldSystem();   
            SceneInfo info;
            if(ws != null && sceneInfos.TryGetValue(ws.scene, out info))
            {
                postLoadLevel = info.sceneBuildId;
            }
            
            if(postLoadLevel == -1)
            {
                postLoadLevel = 1;
            }
        }
        UIManager.Instance.initLifeCount(life);  
        UIManager.Instance.InitBubbleCount(player.GetComponent<PlayerHealth>().health);
    }
    void OnDestroy() 
    {
        if(s_Instance == this)
        {
            s_Instance = null;
        }
    }
    /// <summary>
    /// Static request read by Update: the build index to load next, or -1 for none.
    /// </summary>
    public static int postLoadLevel = -1;
    void Update()
    {        
    	// Loads a level at most once per request; postLoadLevel is reset to -1 after the load, or
    	// at once when it names the level already loaded.
    	if(postLoadLevel != -1 && Application.loadedLevel != postLoadLevel)
    	{	
            isLoadedLevelAdditive = false;

            loadedLevel = postLoadLevel;
            
            // Finds the scene name for the build index so that scene's save data is loaded before
            // the synchronous LoadLevel. If no name matches, only LoadGameAfterLevelLoaded runs.
            foreach(var pair in sceneInfos)
            {
                if(pair.Value.sceneBuildId == loadedLevel)
                {
                    SaveManager.Instance.LoadGame(pair.Key);
                    break;
                }
            }
            
            SaveManager.Instance.LoadGameAfterLevelLoaded();
            
    		Application.LoadLevel(loadedLevel);
    		
    		if(transition != null)
    		{
    			transition.enabled = true;
    		}
    		postLoadLevel = -1;
    	}
    	else
    	{
    		postLoadLevel = -1;
    	}
        // Escape shows or hides the GConsole uGUI object.
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            GConsoleuGUI uGUI = GConsole.Instance.uGUI;

            if(uGUI != null)
            {
                if(uGUI.gameObject.activeInHierarchy)
                {
                    uGUI.gameObject.SetActive(false);
                }
                else
                {
                    uGUI.gameObject.SetActive(true);
                }
            }
        }
        // The state, load and map coroutines all advance here, using the frame count and unscaled
        // time.
        coroutineScheduler.UpdateAllCoroutines(Time.frameCount, Time.unscaledTime);

        // The fractional part of 50·t cycles from 0 to 1 fifty times a second; for example t =
        // 1.234 gives 61.7, so 0.7.
        Shader.SetGlobalFloat("_DITHERED_TIME", unscaledGameTime * 50f % 1f);
    }
    /// <summary>
    /// Runs after the frame's camera movement; while the map is open the recorded position stays
    /// frozen, so closing the map can return to it.
    /// </summary>
    void LateUpdate()
    {
        if(!Instance.isUniverseMapOpen)
        {
            cameraRefPosition = mainCamera.transform.position;
            cameraRefPosition.z = 0.0f;
        }
    }
    

    /// <summary>
    /// Uses the same node as LoadLevel, so a reload and a load never run together.
    /// </summary>
    public void Reload()
    {
        if(loadCorountineNode == null)
    	{
            loadCorountineNode = coroutineScheduler.StartCoroutine(ReloadGame());
        }
    }

    /// <summary>
    /// Clears the save, destroys every scene controller, loads scene 0 synchronously and resets the
    /// time scale to 1 with a fixed step of 0.02.
    /// </summary>
    public void ResetGame()
    {
        SaveManager.Instance.ResetGame();

        foreach(var pair in sceneInfos)
        {
            if(pair.Value.sceneController != null)
            {
                Destroy(pair.Value.sceneController.gameObject);
            }
        }
        Application.LoadLevel(0);
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = 0.02F * Time.timeScale;
    }

    /// <summary>
    /// Unknown names are ignored without any message.
    /// </summary>
    public void LoadLevel(string level)
    {
        SceneInfo info;
        if(sceneInfos.TryGetValue(level, out info))
        {
           LoadLevel(info.sceneBuildId);
        }
    }
    public void LoadLevel(int level)
    {
        if(loadCorountineNode == null)
        {
            loadCorountineNode = coroutineScheduler.StartCoroutine(LoadLevelAsync(level));
        }
    }

    /// <summary>
    /// Unknown names are ignored without any message.
    /// </summary>
    public void LoadLevelAdditive(string level)
    {
        SceneInfo info;
        if(sceneInfos.TryGetValue(level, out info))
        {
           LoadLevelAdditive(info.sceneBuildId);
        }
    }
    public void LoadLevelAdditive(int level)
    {
        if(loadCorountineNode == null)
        {
            loadCorountineNode = coroutineScheduler.StartCoroutine(LoadLevelAdditiveAsync(level));
        }
    }

    /// <summary>
    /// The requested scale; it is kept during a pause and applied again on resume.
    /// </summary>
    private float gameTimeScale = 1.0f;
    /// <summary>
    /// Applies the scale only when not paused. fixedDeltaTime scales with it, so physics keeps 50
    /// steps per real second; for example a scale of 0.5 gives 0.01.
    /// </summary>
    public void TimeScale(float timeScale)
    {
        gameTimeScale = timeScale;
        if(pauseRefCount == 0)
        {
            Time.timeScale = timeScale;
            Time.fixedDeltaTime = 0.02F * Time.timeScale;
        }
    }
    /// <summary>
    /// Example: with the scale at 0.5, two pauses and one resume leave time stopped; the second
    /// resume restores 0.5.
    /// </summary>
    public void PauseGame(bool pause)
    {
        if(pause)
        {
            if(pauseRefCount == 0)
            {
                // TimeScale(0) overwrites gameTimeScale, so the requested scale is saved first and
                // put back afterward.
                float ts = gameTimeScale;
                TimeScale(0.0f);
                gameTimeScale = ts;

                pauseTimer.Reset();
            }
            pauseRefCount++;
        }
        else
        {
            pauseRefCount--;
            if(pauseRefCount == 0)
            {
                TimeScale(gameTimeScale);

                // Adds this pause's length to the total before the timer stops.
                pauseTimeSinceStartup += pauseTimer.elapsed;

                pauseTimer.Stop();
            }
        }
    }

    /// <summary>
    /// Toggles the map: the coroutine opens it when closed and closes it when open. Calls made
    /// while a transition runs are ignored.
    /// </summary>
    public void OpenUniverseMap()
    {
        if(mapCorountineNode == null)
        {
            mapCorountineNode = coroutineScheduler.StartCoroutine(LoadUniverseMap());
        }
    }
    

    /// <summary>
    /// Fades out and reloads the current level synchronously. For levels outside an "Inside" scene
    /// it switches to the spawn world system's scene.
    /// </summary>
    IEnumerator ReloadGame()
    {
        if(transition != null)
        {
            transition.SetTrigger("FadeOut");

            yield return 1.0f;
        }
        
    	isLoadedLevelAdditive = false;
    	
    	Messenger.Broadcast("LoadLevel");

    	if(loadedLevel == -1)
    	{
    		loadedLevel = Application.loadedLevel;
    	}

        bool insideLevel = false;
        foreach(var pair in sceneInfos)
        {
            if(pair.Value.sceneBuildId == loadedLevel)
            {
                // Scenes whose name starts with "Inside" reload in place.
                insideLevel = pair.Key.StartsWith("Inside");
                break;
            }
        }
        if(!insideLevel)
        {
            WorldSystem ws = UniverseManager.Instance.GetSpawnWorldSystem();
            
            SceneInfo sceneInfo;
            if(ws != null && sceneInfos.TryGetValue(ws.scene, out sceneInfo))
            {
                loadedLevel = sceneInfo.sceneBuildId;

                UniverseManager.Instance.ResetCurrentWorldSystem();
            }
        }

        SaveManager.Instance.LoadGameAfterLevelLoaded();
        
    	Application.LoadLevel(loadedLevel);

    	if(transition != null)
    	{
    		transition.SetTrigger("FadeIn");
    	}
    	// Clearing the node lets new loads start.
    	loadCorountineNode = null;
    }
    
    /// <summary>
    /// Pauses, fades out for 0.66 s, saves to disk, loads the target level's save data while the
    /// scene loads in the background, then fades in and unpauses.
    /// </summary>
    IEnumerator LoadLevelAsync(int level)
    {
        isLoadedLevelAdditive = false;
    	Messenger.Broadcast("LoadLevel");

        PauseGame(true);

        // Stopping the timer first means it only runs when a transition animator exists. Without
        // one, the scene activates as soon as it has loaded.
        transitionTimer.Stop();
        if(transition != null)
        {
            transition.SetTrigger("FadeOut");
            
            transitionTimer.Reset();
            while(transitionTimer.elapsed < 0.66f)
            {
    	        yield return 0;
    	    }
    	}

    	SaveGame(true);
    	yield return 0;

    	AsyncOperation operation = Application.LoadLevelAsync(level);

    	// While a fade is being timed, activation is held back and then released in the loop once
    	// elapsed passes 0.66 s.
    	if(transitionTimer.running)
    	{
    		operation.allowSceneActivation = false;
    	}

        loadedLevel = level;
        SaveManager.Instance.LoadGame(level);
        
        SaveManager.Instance.LoadGameAfterLevelLoaded();

    	while (!operation.isDone)
    	{
    		if(transitionTimer.running && transitionTimer.elapsed > 0.66f) 
    		{
    			operation.allowSceneActivation = true;
    		}

    		Debug.Log("loading progress: " + operation.progress);
    		yield return 0;
    	}

    	if(transition != null)
    	{
    		transition.SetTrigger("FadeIn");
    	}

        // Matches the PauseGame(true) above so the pause count stays balanced.
        PauseGame(false);

    	loadCorountineNode = null;
    	
    	Debug.Log("load done");
    }

    /// <summary>
    /// Loads without a pause or fade. It saves, destroys other scenes' controllers unless they are
    /// marked dontDestroyOnLoad, loads save data, adds the level and broadcasts
    /// AdditiveLevelWasLoaded.
    /// </summary>
    IEnumerator LoadLevelAdditiveAsync(int level)
    {
        isLoadedLevelAdditive = true;
        Messenger.Broadcast("LoadLevel");

        SaveGame(true);

        foreach(var pair in sceneInfos)
        {
            if(pair.Value.sceneBuildId != level &&
               pair.Value.sceneController != null &&
               !pair.Value.sceneController.dontDestroyOnLoad)
            {
                Destroy(pair.Value.sceneController.gameObject);
            }
        }

        // Unity delays Destroy until the end of the frame, so yielding once removes those
        // controllers before loading starts.
        yield return 0;

        SaveManager.Instance.LoadGame(level);
        
        SaveManager.Instance.LoadGameAfterLevelLoaded();

        AsyncOperation operation = Application.LoadLevelAdditiveAsync(level);

        while (!operation.isDone)
        {
            Debug.Log("loading progress: " + operation.progress);
            yield return 0;
        }

        // Here loadedLevel is only set after the load finishes.
        loadedLevel = level;
        
        Messenger.Broadcast("AdditiveLevelWasLoaded");
        loadCorountineNode = null;
        Debug.Log("load done");
    }

    
    /// <summary>
    /// True only while a load or reload coroutine runs; map transitions do not count.
    /// </summary>
    public bool IsLoadingInProgress()
    {
        return loadCorountineNode != null;
    }

    /// <summary>
    /// Opening pauses the game, shows the detected constellations and adds the map camera modifier.
    /// Over about one second of transitionTimer, the camera's z and the modifier factor are eased
    /// from 0 to 1; closing runs the same path from 1 back to 0 and then undoes the opening steps.
    /// </summary>
    IEnumerator LoadUniverseMap()
    {
        bool resetOpenflag = false;
        if(isUniverseMapOpen)
        {
            resetOpenflag = true;

            Messenger.Broadcast("UniverseMap", false);
        }
        else
        {
            PauseGame(true);

            isUniverseMapOpen = true;
            
            foreach(var constellation in UniverseManager.Instance.constellations)
            {
                if(constellation.detected)
                {
                    constellation.gameObject.SetActive(true);
                }
            }

            Messenger.Broadcast("AddCameraModifier", cameraModifierUniverseMap);

            Messenger.Broadcast("UniverseMap", true);
        }

        // Without a transition animator the timer never starts, so the loop is skipped and the
        // camera does not move.
        transitionTimer.Stop();
        if(transition != null)
        {
            transitionTimer.Reset();
        }

        Vector3 cameraInitPosition = mainCamera.transform.position;
        
        while(transitionTimer.running)
        {
            // The factor is capped at 1; reaching it stops the timer, so that pass is the last.
            float lerpFactor = Mathf.Min(transitionTimer.elapsed, 1.0f);
            if(lerpFactor >= 1.0f)
            {
                transitionTimer.Stop();
            }

            if(resetOpenflag)
            {
                lerpFactor = 1.0f - lerpFactor;
            }
            lerpFactor = Interpolate.EaseInOutCubic(lerpFactor);
            
            Vector3 cameraPosition = mainCamera.transform.position;
            if(resetOpenflag)
            {
                // Only closing moves x and y: as the factor falls from 1 to 0, the camera slides
                // from its map position back to cameraRefPosition.
                cameraPosition = Vector3.Lerp(cameraRefPosition, cameraInitPosition, lerpFactor);
            }

            float camDefaultDistance = mainCamera.GetComponent<CameraControl>().
                GetDefaultDistanceWithZoom();

            // At factor 1 the camera sits at z -10000; at 0 it sits at the zoomed default
            // distance.
            cameraPosition.z = Mathf.Lerp(-camDefaultDistance, -10000.0f, lerpFactor);
            cameraRefPosition.z = Mathf.Lerp(0.0f, -100.0f, lerpFactor);
            
            mainCamera.transform.position = cameraPosition;
            cameraModifierUniverseMap.factor = lerpFactor;

            yield return 0;
        }

        if(resetOpenflag)
        {
            isUniverseMapOpen = false;
            
            foreach(var constellation in UniverseManager.Instance.constellations)
            {
                constellation.gameObject.SetActive(false);
            }
            
            Messenger.Broadcast("RemoveCameraModifier", cameraModifierUniverseMap);

            PauseGame(false);
        }
        
        // Setting the state ends the current state coroutine, and NextState starts the matching
        // one.
        if(isUniverseMapOpen)
        {
    	  state = State.UniverseMap;
        }
        else
        {
    	  state = State.InGame;
        }
        mapCorountineNode = null;
    }

    public void SavePlayer()
    {
        SaveManager.Instance.SavePlayer();
    }
    public void SaveGame(bool saveToDisc)
    {
        SaveManager.Instance.SaveGame(saveToDisc);
    }
    /// <summary>
    /// Appends one record holding lives and player health.
    /// </summary>
    public void Serialize(ref List<byte[]> data)
    {
    	SerializeStorage ser = new SerializeStorage();

    	ser.life = life;
    	ser.bubble = player.GetComponent<PlayerHealth>().health;

    	SaveManager.Instance.SerializeIntoArray(ser, ref data);
    }
    /// <summary>
    /// Reads one record at index; when it returns null, nothing changes.
    /// </summary>
    public void Deserialize(ref List<byte[]> data, ref int index)
    {
    	SerializeStorage ser;
    	if((ser = SaveManager.Instance.
    		DeserializeFromArray<SerializeStorage>(ref data, ref index)) != null)
    	{
    		life = ser.life;

    		PlayerHealth health = player.GetComponent<PlayerHealth>();
    		health.health = ser.bubble;
    		UIManager.Instance.initLifeCount(ser.life);
    		UIManager.Instance.InitBubbleCount(ser.bubble);
    	}
    }
}
