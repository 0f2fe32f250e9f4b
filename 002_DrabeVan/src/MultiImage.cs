/*
 * Stores and restores an Image's sprite, color, raycast-target and preserve-aspect settings per
 * platform, using SaveInfo entries handled by the base class. The editor-only save reads these
 * values from the Image into a platform's entry, and the load writes them back. Awake loads the
 * current platform's entry so each platform shows its own look.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace DrabeVan
{
    [RequireComponent(typeof(Image))]
    public class MultiImage : MultiPlatformBase<MultiImage.SaveInfo>, IMultiPlatform
    {
        /// <summary>
        /// Serializable so Unity keeps each platform's snapshot with the component.
        /// </summary>
        [Serializable]
        public class SaveInfo : MultiPlatformInfoBase
        {
            public Sprite       sprite;             // Source Image              
            public Color        color;              // Color
            public bool         raycastTarget;      // Raycast Target
            public bool         preserveAspect;     // Preserve Aspect
        }

        #region プラットフォーム別情報の保存

        /// 変更を保存
        void IMultiPlatform.SaveMultiInfo(string platform)
        {
            // The Conditional attribute on the target method removes this call outside the editor.
            SaveMultiInfo(platform);
        }

        /// 変更を読み込み
        void IMultiPlatform.LoadMultiInfo(string platform)
        {
            LoadMultiInfo(platform);
        }

        #endregion

        #region プライベートメソッド

        void Awake()
        {
            // Applies the active platform's stored values as soon as the object is created.
            LoadMultiInfo(MultiPlatformController.instance.currentPlatform);
        }

        /// プラットフォーム別情報を保存.
        [Conditional("UNITY_EDITOR")]
        void SaveMultiInfo(string targetPlatform)
        {
            /// セーブ情報を取得
            SaveInfo saveInfo = null;
            // Stops when the base class yields no entry, leaving the stored data untouched.
            if (!CheckSaveMultiPlatform(targetPlatform, out saveInfo)) return;

            Image image = GetComponent<Image>();
            saveInfo.sprite             = image.sprite;
            saveInfo.color              = image.color;
            saveInfo.raycastTarget      = image.raycastTarget;
            saveInfo.preserveAspect     = image.preserveAspect;
        }

        /// プラットフォーム別情報を読み込み.
        void LoadMultiInfo(string targetPlatform)
        {
            /// セーブ情報を取得
            SaveInfo saveInfo = null;
            // With no entry for the platform, the Image keeps whatever values it already has.
            if (!CheckLoadMultiPlatform(targetPlatform, out saveInfo)) return;

            Image image         = GetComponent<Image>();
            image.sprite        = saveInfo.sprite;
            image.color         = saveInfo.color;
            image.raycastTarget = saveInfo.raycastTarget;
            image.preserveAspect = saveInfo.preserveAspect;
        }
        #endregion

    }
}
