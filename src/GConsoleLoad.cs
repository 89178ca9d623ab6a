/*
 * Registers console commands on Start. "load" reloads the current level or loads a numbered one,
 * and "teleport" asks UniverseManager to teleport to the target world system. A null return means
 * success; a string is shown as an error.
 */
using UnityEngine;

public class GConsoleLoad : MonoBehaviour
{
	void Start ()
	{
		GConsole.AddCommand("load", "Load a level (no param for reload)", LoadLevel, "Usage: load [level to load]");
		GConsole.AddCommand("teleport", "Load selected level in map", TeleportToLevel);
	}

	string LoadLevel(string param)
	{
		if(string.IsNullOrEmpty(param))
		{
			GameManager.Instance.LoadLevel(Application.loadedLevel);
			return null;
		}

		int levelToLoad;
		// Only accepts integers within the build's level indices. For example, with 4 levels, 0 to
		// 3 load and anything else returns the usage message.
		if(int.TryParse(param, out levelToLoad) && levelToLoad >= 0 && levelToLoad < Application.levelCount)
		{
			GameManager.Instance.LoadLevel(levelToLoad);
			return null;
		}
		else
		{
			return "Didn't understand your param, set a value between 0 and " + (Application.levelCount - 1);
		}
	}

	string TeleportToLevel(string param)
	{
		UniverseManager.Instance.TeleportToTargetWorldSystem();
		return null;
	}

}
