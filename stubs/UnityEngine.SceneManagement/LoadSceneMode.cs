// Stand-in for UnityEngine.SceneManagement.LoadSceneMode (Unity engine): written for this project, not Unity's code.
namespace UnityEngine.SceneManagement
{
    /// <summary>Single replaces the loaded scenes; Additive adds to them.</summary>
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }
}
