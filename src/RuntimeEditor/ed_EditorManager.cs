/*
 * Singleton holding the scene editors; GetEditor returns the first one of the requested type, or
 * null if none matches, and Start broadcasts the EditLevel message.
 */
using UnityEngine;

namespace RuntimeEditor
{
    public class ed_EditorManager : ed_MonoBehaviourSingleton<ed_EditorManager>
    {
		public ed_SceneEditor[] sceneEditors;

        public static T GetEditor<T>() where T : ed_SceneEditor
        {
            foreach (var editor in instance.sceneEditors)
            {
                if (editor is T)
                    return editor as T;
            }
            return null;
        }

        void Start()
        {
            Messenger.Broadcast("EditLevel");
        }
    }
}
