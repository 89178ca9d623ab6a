/*
 * Holds global gameplay settings in one persistent instance. Instance first looks in the scene,
 * then instantiates the "GameplaySettings" prefab from Resources. If that throws, it logs the
 * error and returns null.
 */
using UnityEngine;
using System;

public class GameplaySettings : MonoBehaviour
{
    public int  inputMode;
    public bool globalGravity = true;
    public float jetpackkTime = 1.0f;

    private static GameplaySettings s_Instance = null;
    public static GameplaySettings Instance
    {
        get
        {
            if(s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(GameplaySettings)) as GameplaySettings;
                if(s_Instance == null)
                {
                    try
                    {
                        string path = "GameplaySettings";
                        // If the resource is missing, Instantiate receives null and throws; the
                        // catch below logs that.
                        s_Instance = Instantiate(Resources.Load(path, typeof(GameplaySettings))) as GameplaySettings;
                    }
                    catch(Exception e)
                    {
                        Debug.LogError("could not instantiate prefab : " + e.Message + "\n" + e.StackTrace);
                    }
                }
            }
            return s_Instance;
        }
    }
    /// <summary>
    /// The first instance registers itself and survives scene loads; later copies destroy their
    /// GameObject.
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
            Debug.LogWarning("More than one GameplaySettings component found in the scene!");
            DestroyImmediate(gameObject);
            return;
        }
        
        DontDestroyOnLoad(gameObject);
    }
    void OnDestroy() 
    {
        if(s_Instance == this)
        {
            s_Instance = null;
        }
    }
}
