/*
 * Applies a per-platform enabled state to one Behaviour when the component wakes, using the
 * current platform from MultiPlatformController.instance, which must already be set by then. The
 * base class's check decides whether stored info exists for that platform, and nothing changes
 * when it reports none.
 */
using System.Diagnostics;
using UnityEngine;

namespace DrabeVan
{
    public class MultiBehaviourActive : MultiPlatformBase<MultiBehaviourActive.SaveInfo>, IMultiPlatform
    {
        public Behaviour targetBehaviour;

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
        /// Conditional drops calls to this method from builds compiled without UNITY_EDITOR; when
        /// it runs, it records the Behaviour's current enabled flag.
        /// </summary>
        [Conditional("UNITY_EDITOR")]
        void SaveMultiInfo(string targetPlatform)
        {
            SaveInfo info;
            if (!this.CheckSaveMultiPlatform(targetPlatform, out info))
                return;

            info.isActive = this.targetBehaviour.enabled;
        }

        void LoadMultiInfo(string targetPlatform)
        {
            SaveInfo info;
            if (!this.CheckLoadMultiPlatform(targetPlatform, out info))
                return;

            this.targetBehaviour.enabled = info.isActive;
        }
    }
}
