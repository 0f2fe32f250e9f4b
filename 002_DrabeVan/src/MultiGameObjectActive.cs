/*
 * Applies a per-platform active state to this component's game object on Awake, reading the
 * platform from MultiPlatformController.instance, which must already be set. Saving records
 * activeSelf, the object's own flag, which ignores its parents.
 */
using System.Diagnostics;
using UnityEngine;

namespace DrabeVan
{
    public class MultiGameObjectActive : MultiPlatformBase<MultiGameObjectActive.SaveInfo>, IMultiPlatform
    {
        [System.Serializable]
        public class SaveInfo : MultiPlatformInfoBase
        {
            public bool isActive;
        }

        void IMultiPlatform.SaveMultiInfo(string platform)
        {

        }

        void IMultiPlatform.LoadMultiInfo(string platform)
        {
            this.LoadMultiInfo(platform);
        }

        private void Awake()
        {
            LoadMultiInfo(MultiPlatformController.instance.currentPlatform);
        }

        /// <summary>
        /// Conditional drops calls to this method from builds compiled without UNITY_EDITOR.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        void SaveMultiInfo(string targetPlatform)
        {
            SaveInfo info;
            if (!this.CheckSaveMultiPlatform(targetPlatform, out info))
                return;

            info.isActive = this.gameobject.activeSelf;
        }

        void LoadMultiInfo(string targetPlatform)
        {
            // SetActive runs only when the base check finds stored info for the platform.
            SaveInfo info;
            if (!this.CheckLoadMultiPlatform(targetPlatform, out info))
                return;

            this.gameobject.SetActive(info.isActive);
        }
    }
}
