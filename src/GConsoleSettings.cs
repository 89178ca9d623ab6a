/*
 * Adds four console commands on Start that read or change camera, gameplay and map settings. Each
 * handler follows the same pattern: an empty or null argument reports the current value, a
 * parseable argument applies it and echoes it back, and anything else returns a reminder to enter
 * a value. The values live on Camera.main and the GameplaySettings.Instance and
 * UniverseManager.Instance singletons.
 */
using UnityEngine;

public class GConsoleSettings : MonoBehaviour {

	// Use this for initialization
	void Start () {

        GConsole.AddCommand("camera_fov", "Set Camera Field Of View", SetCameraFOV,"Usage: camera_fov [value in angle]");
        GConsole.AddCommand("global_gravity", "Enable the global gravity, value 0 or 1", EnableGlobalGravity, "Usage: global_gravity [value 0 or 1]");
        GConsole.AddCommand("jetpack_time", "Duration of the jet pack, -1 for infinite", SetJetPackTime, "Usage: jetpack_time [value in seconds]");
        GConsole.AddCommand("map_unlock", "Unlock map", UnlockMap, "Usage: map_unlock [value]");
	}

    string SetCameraFOV (string param){

        if (string.IsNullOrEmpty(param))
        {
            return "Current camera_fov: " + Camera.main.fieldOfView;
        }
        float val;
        // TryParse uses the current culture, so on a dot-decimal system "60.5" is applied as 60.5;
        // no range is checked before assigning.
        if (float.TryParse(param, out val))
        {
            Camera.main.fieldOfView = val;
            // CameraControl sets the FOV from its default modifier every frame.
            Camera.main.GetComponent<CameraControl>().defaultModifier.fieldOfView = val;
            return "The camera Field Of View is now " + val;
        }
        return "Didn't understand your input, remember to enter a value after camera_fov!";
    }

    string EnableGlobalGravity(string param)
    {
        if (string.IsNullOrEmpty(param))
        {
            return "Current global_gravity: " + GameplaySettings.Instance.globalGravity;
        }
        int val;
        if (int.TryParse(param, out val))
        {
            // Only 0 or 1 are accepted; "2" parses but falls through to the error reply, and 1
            // becomes true.
            if (val == 0 || val ==1)
            {
                GameplaySettings.Instance.globalGravity = val == 1;
                return "The global_gravity is now " + val;
            }
        }
        return "Didn't understand your input, remember to enter a value between 0 and 1 after global_gravity!";
    }
    string SetJetPackTime(string param)
    {
        if (string.IsNullOrEmpty(param))
        {
            return "Current jetpack_time: " + GameplaySettings.Instance.jetpackkTime;
        }
        float val;
        if (float.TryParse(param, out val))
        {
            // Any parsed float is stored, negatives included, with no range check here.
            GameplaySettings.Instance.jetpackkTime = val;
            return "The jetpack_time is now " + val;
        }
        return "Didn't understand your input, remember to enter a value after jetpack_time!";
    }
    string UnlockMap(string param)
    {
        if (string.IsNullOrEmpty(param))
        {
            UniverseManager.Instance.DetectConstellation();
            return "All map unlocked";
        }
        // The argument must parse as an int: "3" yields "The map 3 is now unlocked", while "a"
        // gets the reminder.
        int val;
        if (int.TryParse(param, out val))
        {
            UniverseManager.Instance.DetectConstellation();
            return "The map " + val + " is now unlocked";
        }
        return "Didn't understand your input, remember to enter a value after map_unlock!";
    }
}
