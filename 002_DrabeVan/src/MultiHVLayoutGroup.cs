/*
 * Keeps per-platform copies of a horizontal or vertical layout group's padding, spacing, child
 * alignment and force-expand flags, in a SaveInfo entry supplied by the base class. In the editor,
 * SaveMultiInfo copies the live layout values into a platform's entry, and LoadMultiInfo writes an
 * entry back onto the layout. Awake applies the entry for the controller's current platform. The
 * IMultiPlatform methods let outside code trigger either direction.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

namespace DrabeVan
{
    [RequireComponent(typeof(LayoutGroup))]
    public class MultiHVLayoutGroup : MultiPlatformBase<MultiHVLayoutGroup.SaveInfo>, IMultiPlatform
    {
        /// <summary>
        /// Per-platform snapshot of the layout settings, marked Serializable so Unity can store it
        /// with the component.
        /// </summary>
        [Serializable]
        public class SaveInfo : MultiPlatformInfoBase
        {
            public RectOffset   padding;                    // layout Padding        
            public float        spacing;                    // Spacing
            public TextAnchor   childAlignment;             // Child Alignment
            public bool         childForceExpandWidth;      // Child Force Expand Width
            public bool         childForceExpandHeight;     // Child Force Expand Height
        }

        #region プラットフォーム別情報の保存

        /// 変更を保存
        void IMultiPlatform.SaveMultiInfo(string platform)
        {
            // The private method carries the Conditional attribute, so this call is compiled away
            // outside the editor and saving does nothing in a player build.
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
            // Runs when the object is created, so the layout starts with the stored values for the
            // active platform.
            LoadMultiInfo(MultiPlatformController.instance.currentPlatform);
        }

        /// プラットフォーム別情報を保存.
        [Conditional("UNITY_EDITOR")]
        void SaveMultiInfo(string targetPlatform)
        {
            /// セーブ情報を取得
            SaveInfo saveInfo = null;
            // If the base class returns false for this platform, the method exits and nothing is
            // recorded.
            if (!CheckSaveMultiPlatform(targetPlatform, out saveInfo)) return;

            HorizontalOrVerticalLayoutGroup layout = GetComponent<HorizontalOrVerticalLayoutGroup>();

            // A new RectOffset is built so the entry holds its own object rather than the layout's
            // padding instance, which later inspector edits would otherwise change.
            saveInfo.padding                = new RectOffset(layout.padding.left, layout.padding.right, layout.padding.top, layout.padding.bottom);
            saveInfo.spacing                = layout.spacing;
            saveInfo.childAlignment         = layout.childAlignment;
            saveInfo.childForceExpandWidth  = layout.childForceExpandWidth;
            saveInfo.childForceExpandHeight = layout.childForceExpandHeight;
        }

        /// プラットフォーム別情報を読み込み.
        void LoadMultiInfo(string targetPlatform)
        {
            /// セーブ情報を取得
            SaveInfo saveInfo = null;
            if (!CheckLoadMultiPlatform(targetPlatform, out saveInfo)) return;

            HorizontalOrVerticalLayoutGroup layout = GetComponent<HorizontalOrVerticalLayoutGroup>();

            // This mirrors the save in reverse: the layout gets a fresh RectOffset, so later edits
            // to the layout leave the stored entry unchanged.
            layout.padding                  = new RectOffset(saveInfo.padding.left, saveInfo.padding.right, saveInfo.padding.top, saveInfo.padding.bottom);
            layout.spacing                  = saveInfo.spacing;
            layout.childAlignment           = saveInfo.childAlignment;
            layout.childForceExpandWidth    = saveInfo.childForceExpandWidth;
            layout.childForceExpandHeight   = saveInfo.childForceExpandHeight;
        }
        #endregion
    }
}
