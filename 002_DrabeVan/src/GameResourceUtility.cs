/*
 * Finds AssetBundles by name under Application.streamingAssetsPath and loads them synchronously
 * from disk.
 */
namespace DrabeVan
{
    using System.IO;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    public class GameResourceUtility
    {
        public static AssetBundle LoadAssetBundle(string assetBundleName)
        {
            string bundlePath = GetBundlePath(assetBundleName);
            Debug.Log("[GameResourceUtility] LoadAB: " + bundlePath);
            // Blocks until the bundle header is read, and returns null if the file is missing or
            // invalid.
            return AssetBundle.LoadFromFile(bundlePath);
        }

        /// <summary>
        /// Path.Combine adds the platform's separator, so the name may itself hold subfolders.
        /// </summary>
        public static string GetBundlePath(string assetBundleName)
        {
            return Path.Combine(Application.streamingAssetsPath, assetBundleName);
        }

        /// <summary>
        /// For Editor(限定從Editor載入資源時使用，build出來時會無法使用)
        /// </summary>
        public static T LoadForEditor<T>(string assetBundleName, string fileName) where T : UnityEngine.Object
        {
            return null;
        }
    }
}
