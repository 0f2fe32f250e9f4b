// Stand-in for UnityEngine.RemoteSettings (Unity engine): written for this project, not Unity's code.
namespace UnityEngine
{
    /// <summary>The remote settings service is not rebuilt: it never updates and holds no values.</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        public static void ForceUpdate()
        {
        }

        public static string GetString(string key)
        {
            return "";
        }

    }
}
