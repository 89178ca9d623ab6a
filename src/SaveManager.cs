/*
 * Keeps the game's save state as named SaveData snapshots in memory and writes them to, or reads
 * them from, .sav files under the persistent data path with BinaryFormatter. One snapshot, keyed
 * "Preload", holds the objects listed by the SceneController on or above this component and lasts
 * across every scene. The other snapshot, keyed by scene name, holds the loaded scene's
 * savedObjects. Saving first fills these snapshots from live objects and then writes them to disk
 * if asked. Loading reads a file into memory, and after LoadGameAfterLevelLoaded the next level
 * load restores objects by matching ObjectUniqueID guids. Every read passes through
 * SaveDataBinder, which limits the types a file may contain.
 */
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Returns the registered instance, or on first use searches the scene for one; it stays null
    /// when no SaveManager exists.
    /// </summary>
    public static SaveManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(SaveManager)) as SaveManager;
            }

            return s_Instance;
        }
    }

    /// <summary>
    /// True only while LoadObjectsFromSave is restoring objects, so other code can read it to tell
    /// a restore apart from ordinary setup.
    /// </summary>
    [HideInInspector]
    public bool isLoadingObjectFromSave = false;

    /// <summary>
    /// In-memory snapshots keyed by save name, either "Preload" or a scene name; each key is also
    /// the file name GetSaveFileName builds.
    /// </summary>
    private Dictionary<string, SaveData> mSaveData = new Dictionary<string, SaveData>();
    private HashSet<GameObject> mDisabledGameObjects = new HashSet<GameObject>();
    private HashSet<GameObject> mDontDestroyOnLoadObjects = new HashSet<GameObject>();

    /// <summary>
    /// Set by LoadGameAfterLevelLoaded and cleared by whichever level-loaded callback runs first,
    /// so each request restores once.
    /// </summary>
    private bool mLoadGameAfterLevelLoaded = false;
    /// <summary>
    /// Persistent objects taken from the parent SceneController; while it is null, the preload save
    /// and restore do nothing.
    /// </summary>
    private ObjectUniqueID[] mPreloadGameObjects;

    static string mSaveDirectory = "/save_games";

    private static SaveManager s_Instance;

    /// <summary>
    /// A save holds only the game's own types and the values, arrays and lists they are made of;
    /// any other type in a file is refused.
    /// </summary>
    class SaveDataBinder : SerializationBinder
    {
        /// <summary>
        /// Throws SerializationException when the named type cannot be resolved or IsSaveType
        /// refuses it, and this aborts the whole Deserialize call.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsSaveType(type))
                throw new SerializationException("Type not allowed in a save: " + typeName);
            return type;
        }

        /// <summary>
        /// Recurses through wrapper types. List&lt;int&gt;[] is an array of List&lt;int&gt;, which
        /// is a List&lt;&gt; of int, and int is primitive, so it passes. A Dictionary or any other
        /// generic type fails, and so does any type from another assembly unless it is primitive or
        /// string.
        /// </summary>
        static bool IsSaveType(Type type)
        {
            if (type.IsArray)
                return IsSaveType(type.GetElementType());
            if (type.IsGenericType)
                return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsSaveType);
            return type.Assembly == typeof(SaveData).Assembly || type.IsPrimitive || type == typeof(string);
        }
    }

    public string SaveDirectoryName
    {
        get { return Application.persistentDataPath + mSaveDirectory; }
    }

    /// <summary>
    /// With name "Preload" this yields persistentDataPath + "/save_games/Preload.sav"; the name is
    /// used exactly as given.
    /// </summary>
    protected string GetSaveFileName(string name)
    {
        string save_directory = Application.persistentDataPath + mSaveDirectory;
        string filename = "/";
        filename += name;
        filename += ".sav";
        return save_directory + filename;
    }

    /// <summary>
    /// Keeps the first SaveManager and destroys the whole GameObject of any later one at once,
    /// returning before that one registers anything.
    /// </summary>
    void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this;
        }
        else if (s_Instance != this)
        {
            Debug.LogWarning("More than one SaveManager component found in the scene!");
            DestroyImmediate(gameObject);
            return;
        }

        // Surviving scene loads keeps mSaveData and the pending-restore flag alive while the next
        // level loads.
        DontDestroyOnLoad(gameObject);

        SceneController sceneController = GetComponentInParent<SceneController>();
        if (sceneController != null)
            mPreloadGameObjects = sceneController.savedObjects;
    }

    void OnDestroy()
    {
        if (s_Instance == this)
            s_Instance = null;
    }

    void OnEnable()
    {
        // Listens on this object's Messenger channel for additive loads, which lead to the same
        // one-shot restore as OnLevelWasLoaded.
        Messenger.AddListener(gameObject, "AdditiveLevelWasLoaded", OnAdditiveLevelWasLoaded);
    }

    void OnDisable()
    {
        Messenger.RemoveListener(gameObject, "AdditiveLevelWasLoaded", OnAdditiveLevelWasLoaded);
    }

    /// <summary>
    /// Arms a restore for the next level load. The snapshot must already be in mSaveData, for
    /// example from LoadGame, because the callbacks only copy memory onto objects.
    /// </summary>
    public void LoadGameAfterLevelLoaded()
    {
        mLoadGameAfterLevelLoaded = true;
    }

    /// <summary>
    /// Updates only the GameManager object's entry in the Preload snapshot, found by guid, and
    /// leaves other entries as they are; it then writes the whole snapshot to disk.
    /// </summary>
    public void SavePlayer()
    {
        if (!Directory.Exists(SaveDirectoryName))
            Directory.CreateDirectory(SaveDirectoryName);

        SaveData data;
        if (!mSaveData.TryGetValue("Preload", out data))
        {
            data = new SaveData();
            mSaveData["Preload"] = data;
        }

        String guid = GameManager.Instance.GetComponent<ObjectUniqueID>().guid.ToString();

        SaveEntry entry = data.saveEntries.Find(a => a.guid == guid);
        if (entry == null)
            data.saveEntries.Add(new SaveEntry(GameManager.Instance.gameObject));
        else
            entry.StoreGameobject(GameManager.Instance.gameObject);

        SaveSaveData("Preload");
    }

    /// <summary>
    /// Always refreshes both in-memory snapshots. With saveToDisc false nothing is written, so that
    /// state lasts only until ResetGame or the app exits.
    /// </summary>
    public void SaveGame(bool saveToDisc)
    {
        if (saveToDisc)
        {
            if (!Directory.Exists(SaveDirectoryName))
                Directory.CreateDirectory(SaveDirectoryName);
        }

        FillPreloadObjectsToSave();
        if (saveToDisc)
            SaveSaveData("Preload");

        string name = FillObjectsToSave();
        if (name != null && saveToDisc)
            SaveSaveData(name);
    }

    /// <summary>
    /// Maps a build index to the sceneInfos key that holds it and loads that save; the first match
    /// wins, and an unknown index returns false.
    /// </summary>
    public bool LoadGame(int level)
    {
        foreach (var kvp in GameManager.Instance.sceneInfos)
        {
            if (kvp.Value.sceneBuildId == level)
            {
                return LoadGame(kvp.Key);
            }
        }

        return false;
    }

    /// <summary>
    /// Reads the file into mSaveData under saveName and runs its post-load hook, without touching
    /// live objects. A missing file, a refused type or any other exception is logged and returns
    /// false.
    /// </summary>
    public bool LoadGame(string saveName)
    {
        string filename = GetSaveFileName(saveName);
        if (File.Exists(filename))
        {
            Debug.Log("Loading game from: " + filename);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveDataBinder() };
                using (FileStream file = File.Open(filename, FileMode.Open))
                    mSaveData[saveName] = formatter.Deserialize(file) as SaveData;
                mSaveData[saveName].OnAfterDeserialize();
                return true;
            }
            catch(Exception e)
            {
                Debug.LogError("could not load game : " + e.Message);
            }
        }
        else
        {
            Debug.Log("Cannot load game, file does not exists: " + filename);
        }

        return false;
    }

    /// <summary>
    /// Empties memory and deletes every .sav file in the save directory, so later loads find
    /// nothing.
    /// </summary>
    public void ResetGame()
    {
        mSaveData.Clear();
        if (Directory.Exists(SaveDirectoryName))
        {
            foreach (string file in Directory.GetFiles(SaveDirectoryName, "*.sav"))
                File.Delete(file);
        }
    }

    /// <summary>
    /// Writes nothing when saveName has no in-memory snapshot; File.Create overwrites any existing
    /// file.
    /// </summary>
    void SaveSaveData(string saveName)
    {
        string filename = GetSaveFileName(saveName);
        Debug.Log("Saving game to: " + filename);

        SaveData data = null;
        if (mSaveData.TryGetValue(saveName, out data))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Create(filename);
            data.OnBeforeSerialize();
            formatter.Serialize(file, data);
            file.Close();
        }
    }

    /// <summary>
    /// Follows the same read path as LoadGame(string) and returns false on the same failures.
    /// </summary>
    bool LoadSaveData(string saveName)
    {
        string filename = GetSaveFileName(saveName);
        if (File.Exists(filename))
        {
            Debug.Log("Loading game from: " + filename);
            try
            {
                BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveDataBinder() };
                using (FileStream file = File.Open(filename, FileMode.Open))
                    mSaveData[saveName] = formatter.Deserialize(file) as SaveData;
                mSaveData[saveName].OnAfterDeserialize();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("could not load game : " + e.Message);
            }
        }
        else
        {
            Debug.Log("Cannot load game, file does not exists: " + filename);
        }

        return false;
    }

    // Called after a new level was loaded
    void OnLevelWasLoaded(int level)
    {
        // The flag is consumed before restoring, so a later level load does not restore again.
        if (mLoadGameAfterLevelLoaded)
        {
            mLoadGameAfterLevelLoaded = false;
            LoadObjectsFromSave();
        }
    }

    void OnAdditiveLevelWasLoaded()
    {
        if (mLoadGameAfterLevelLoaded)
        {
            mLoadGameAfterLevelLoaded = false;
            LoadObjectsFromSave();
        }
    }

    /// <summary>
    /// Picks the first sceneInfos entry that has a live controller and whose build id equals the
    /// loaded level. It rebuilds that scene's snapshot from savedObjects and returns the scene name
    /// used as the key, or null if nothing matches.
    /// </summary>
    protected string FillObjectsToSave()
    {
        SceneController sceneController = null;
        foreach(var kvp in GameManager.Instance.sceneInfos)
        {
            if (kvp.Value.sceneController == null)
                continue;
            if (kvp.Value.sceneBuildId == GameManager.Instance.loadedLevel)
            {
                sceneController = kvp.Value.sceneController;
                break;
            }
        }

        if (sceneController != null)
        {
            SaveData data = null;
            if (!mSaveData.TryGetValue(sceneController.scene, out data))
            {
                data = new SaveData();
                mSaveData[sceneController.scene] = data;
            }

            // Entries are replaced, not merged, so an object removed from savedObjects also drops
            // out of the save.
            data.saveEntries.Clear();

            foreach (ObjectUniqueID objectId in sceneController.savedObjects)
                data.saveEntries.Add(new SaveEntry(objectId.gameObject));

            return sceneController.scene;
        }

        return null;
    }

    /// <summary>
    /// Restores Preload objects first and then the loaded scene's. An entry whose guid has no
    /// matching object is skipped, and an object without an entry is left unchanged.
    /// </summary>
    public void LoadObjectsFromSave()
    {
        isLoadingObjectFromSave = true;
        LoadPreloadObjectsFromSave();

        SceneController sceneController = null;
        foreach (var kvp in GameManager.Instance.sceneInfos)
        {
            if (kvp.Value.sceneController == null)
                continue;
            if (kvp.Value.sceneBuildId == GameManager.Instance.loadedLevel)
            {
                sceneController = kvp.Value.sceneController;
                break;
            }
        }

        if (sceneController != null)
        {
            Dictionary<String, GameObject> allGameObjects = new Dictionary<string, GameObject>();

            // Dictionary.Add throws on a repeated guid, so savedObjects must hold unique IDs.
            foreach (ObjectUniqueID objectId in sceneController.savedObjects)
                allGameObjects.Add(objectId.guid.ToString(), objectId.gameObject);

            SaveData data;
            if (mSaveData.TryGetValue(sceneController.scene, out data))
            {
                foreach (SaveEntry entry in data.saveEntries)
                {
                    GameObject go;
                    if (allGameObjects.TryGetValue(entry.guid, out go))
                    {
                        entry.RestoreGameObject(go);
                    }
                }
            }
        }

        isLoadingObjectFromSave = false;
    }

    private void FillPreloadObjectsToSave()
    {
        if (mPreloadGameObjects == null)
            return;
        SaveData data;
        if (!mSaveData.TryGetValue("Preload", out data))
        {
            data = new SaveData();
            mSaveData["Preload"] = data;
        }

        data.saveEntries.Clear();
        foreach (ObjectUniqueID objectId in mPreloadGameObjects)
            data.saveEntries.Add(new SaveEntry(objectId.gameObject));
    }

    private void LoadPreloadObjectsFromSave()
    {
        if (mPreloadGameObjects == null)
            return;

        Dictionary<String, GameObject> allGameObjects = new Dictionary<string, GameObject>();

        foreach (ObjectUniqueID objectId in mPreloadGameObjects)
            allGameObjects.Add(objectId.guid.ToString(), objectId.gameObject);

        SaveData data;
        if (mSaveData.TryGetValue("Preload", out data))
        {
            foreach (SaveEntry entry in data.saveEntries)
            {
                GameObject go;
                if (allGameObjects.TryGetValue(entry.guid, out go))
                {
                    entry.RestoreGameObject(go);
                }
            }
        }
    }

    /// <summary>
    /// Appends one serialized blob per call; DeserializeFromArray must read the values back in the
    /// same order.
    /// </summary>
    public void SerializeIntoArray<T>(T data, ref List<byte[]> array)
    {
        IFormatter formatter = new BinaryFormatter();

        using (var memoryStream = new MemoryStream())
        {
            formatter.Serialize(memoryStream, data);
            array.Add(memoryStream.ToArray());
        }
    }

    /// <summary>
    /// Reads the blob at index and advances index by one. Past the end it returns default(T) and
    /// leaves index unchanged. Types inside the blob must pass SaveDataBinder.
    /// </summary>
    public T DeserializeFromArray<T>(ref List<byte[]> array, ref int index)
    {
        if (index < array.Count)
        {
            BinaryFormatter formatter = new BinaryFormatter { Binder = new SaveDataBinder() };
            MemoryStream memoryStream = new MemoryStream(array[index]);
            T data = (T)formatter.Deserialize(memoryStream);
            index++;
            return data;
        }

        return default(T);
    }

    /// <summary>
    /// Does a linear scan over loaded GameObjects, comparing guid strings, and returns the first
    /// match or null; its cost grows with the object count.
    /// </summary>
    public GameObject FindGameObjectByGuid(string guid)
    {
        foreach (GameObject go in GameObject.FindObjectsOfType(typeof(GameObject)))
        {
            ObjectUniqueID objectId = go.GetComponent<ObjectUniqueID>();
            if (objectId != null)
            {
                if (objectId.guid.ToString() == guid)
                    return go;
            }
        }

        return null;
    }
}
