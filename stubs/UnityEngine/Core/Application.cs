// Stand-in for the Unity engine: Application (level loading, paths, quit) and SceneManagement.SceneManager.
namespace UnityEngine
{
	public static class Application
	{
		public static int loadedLevel
		{
			get { return Engine.loadedLevel; }
		}

		public static string loadedLevelName
		{
			get { return Engine.loadedLevelName; }
		}

		public static int levelCount
		{
			get { return Engine.scenes.Count; }
		}

		public static string persistentDataPath
		{
			get { return Engine.persistentDataPath; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isWebPlayer
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static void Quit()
		{
			Engine.quitRequested = true;
		}

		public static void LoadLevel(int index)
		{
			Engine.QueueLoad(index, false);
		}

		public static void LoadLevel(string name)
		{
			Engine.QueueLoad(Engine.SceneIndex(name), false);
		}

		public static AsyncOperation LoadLevelAsync(int index)
		{
			return Engine.QueueLoad(index, false);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			return Engine.QueueLoad(Engine.SceneIndex(levelName), false);
		}

		public static void LoadLevelAdditive(int index)
		{
			Engine.QueueLoad(index, true);
		}

		public static void LoadLevelAdditive(string name)
		{
			Engine.QueueLoad(Engine.SceneIndex(name), true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			return Engine.QueueLoad(index, true);
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return Engine.QueueLoad(Engine.SceneIndex(levelName), true);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		public static int sceneCountInBuildSettings
		{
			get { return Engine.scenes.Count; }
		}

		public static Scene GetActiveScene()
		{
			return new Scene { name = Engine.loadedLevelName, buildIndex = Engine.loadedLevel };
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.QueueLoad(sceneBuildIndex, false);
		}

		public static void LoadScene(string sceneName)
		{
			Engine.QueueLoad(Engine.SceneIndex(sceneName), false);
		}
	}
}
