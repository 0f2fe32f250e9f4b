/*
 * A ScriptableObject asset names an AssetBundle in StreamingAssets. On the first Load the bundle
 * is opened through GameResourceUtility and then kept for later calls. Assets are fetched by bare
 * file name.
 */
namespace DrabeVan
{
    using System;
    using System.IO;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// 遊戲資源資料庫，存放共通要使用的資源檔案，放在不同資料夾，可手動塞入
    /// </summary>
    public class GameResourceBase : ScriptableObject
    {
        /// <summary>
        /// Read by nothing shown here; only assetBundleName takes part in loading.
        /// </summary>
        [Header("目標要打包的資源所在的資料夾路徑")]
        [SerializeField] public string folderPath = "Assets/GameResources";

        [Header("包出來的AssetBundle要放在StreamingAsset裡")]
        [SerializeField] public string assetBundleName = "game_resourcebase";

        private AssetBundle _resourceAB;

        /// <summary>
        /// Opens the bundle lazily on first access. AssetBundle.LoadFromFile returns null on
        /// failure, so the field stays null and the next access tries again.
        /// </summary>
        private AssetBundle resourceAB
        {
            get
            {
                if (_resourceAB == null)
                {
                    _resourceAB = GameResourceUtility.LoadAssetBundle(assetBundleName);
                }
                return _resourceAB;
            }
        }

        public T Load<T>(string path) where T : UnityEngine.Object
        {
            // NOTE: 遊戲中請勿使用附檔名，擔心GameResourceImporter會改順序導致找不到
            var fileName = Path.GetFileNameWithoutExtension(path);
            // Only the file name is used as the asset name: "Textures/hero.png" becomes "hero".
            // Two assets with the same name in different folders therefore cannot be told apart.
            return resourceAB.LoadAsset<T>(fileName);
        }
    }
}
