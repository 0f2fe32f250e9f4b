// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): written for this project, not Unity's code.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>Loads scenes at the start of the next frame by calling the host's StandIn.SceneBuilder;
    /// Single mode first destroys the objects of the scenes loaded before.</summary>
    public static class SceneManager
    {
        private static readonly List<Scene> loaded = new List<Scene>();

        private static readonly List<KeyValuePair<string, LoadSceneMode>> pending = new List<KeyValuePair<string, LoadSceneMode>>();

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return loaded[index];
        }


        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            pending.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        internal static void LoadPending()
        {
            while (pending.Count > 0)
            {
                KeyValuePair<string, LoadSceneMode> request = pending[0];
                pending.RemoveAt(0);
                if (request.Value == LoadSceneMode.Single)
                {
                    StandIn.DestroySceneObjects();
                    loaded.Clear();
                }
                loaded.Add(new Scene(request.Key));
                if (StandIn.SceneBuilder == null)
                {
                    Debug.LogWarning("[SceneManager] No StandIn.SceneBuilder to build scene " + request.Key);
                    continue;
                }
                StandIn.SceneBuilder(request.Key, request.Value);
            }
        }

        internal static void Clear()
        {
            loaded.Clear();
            pending.Clear();
        }
    }
}
