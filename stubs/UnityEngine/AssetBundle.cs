// Stand-in for UnityEngine.AssetBundle (Unity engine): written for this project, not Unity's code.
using System.IO;

namespace UnityEngine
{
    /// <summary>No asset bundle format is read here: a missing file gives null, an existing one an empty bundle.</summary>
    public sealed class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            AssetBundle bundle = new AssetBundle();
            bundle.name = Path.GetFileName(path);
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return null;
        }
    }
}
