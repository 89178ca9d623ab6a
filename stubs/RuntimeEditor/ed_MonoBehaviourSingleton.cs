// Stand-in for the runtime level editor's base: the scene singleton its managers derive from.
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T s_Instance;

		// The scene's object, found on first use, else made on a new GameObject.
		public static T instance
		{
			get
			{
				if (s_Instance == null)
				{
					s_Instance = FindObjectOfType<T>();
					if (s_Instance == null)
						s_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
				return s_Instance;
			}
		}

		// A second one in the scene removes itself.
		protected virtual void Awake()
		{
			if (s_Instance == null)
				s_Instance = this as T;
			else if (s_Instance != this)
				Destroy(this);
		}
	}
}
