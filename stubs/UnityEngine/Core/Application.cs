// Stand-in for the Unity engine: Application (level loading, paths, quit) and SceneManagement.SceneManager.
namespace UnityEngine
{
	public static class Application
	{
		public static int loadedLevel
		{
			get { return Engine.loadedLevel; }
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
			// Fixed at false, as in a built player. Unity gives true when running inside the
			// editor.
			get { return false; }
		}

		public static bool isWebPlayer
		{
			get { return false; }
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

		public static AsyncOperation LoadLevelAdditiveAsync(int index)
		{
			return Engine.QueueLoad(index, true);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}
