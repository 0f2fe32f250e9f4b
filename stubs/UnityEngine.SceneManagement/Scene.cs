// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): written for this project, not Unity's code.
namespace UnityEngine.SceneManagement
{
    /// <summary>A loaded scene, known by its name.</summary>
    public struct Scene
    {
        private readonly string sceneName;

        internal Scene(string name)
        {
            this.sceneName = name;
        }

        public string name
        {
            get { return this.sceneName; }
        }

    }
}
