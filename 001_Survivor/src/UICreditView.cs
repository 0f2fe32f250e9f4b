/*
 * Holds the credits scroll list and its skip button. SetVerticalNormalizedPos passes a 0..1
 * position to the ScrollRect. The skip button is shown or hidden by switching its canvas group's
 * interactivity at once and then fading its alpha. A private helper renames each child of the
 * content transform after its kind plus a value read from it, so items can be told apart in the
 * hierarchy.
 */
using System;
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UICreditView : UIViewBase
    {
        [SerializeField] public ScrollRect scrollRect;
        [SerializeField] public UIButton skipBtn;
        [SerializeField] public CanvasGroup skipBtnCanvasGroup;
        [SerializeField] private Transform contentTrans;
        
        public void SetVerticalNormalizedPos(float viewPos)
        {
            scrollRect.verticalNormalizedPosition = viewPos;
        }

        public void Init(Action onSkipBtn)
        {
            skipBtn.SetCallback(onSkipBtn);
        }

        /// <summary>
        /// Interactivity switches immediately while alpha tweens, so the button takes clicks
        /// throughout its fade-in and ignores them throughout its fade-out.
        /// </summary>
        public void ShowSkipBtn(float duration)
        {
            skipBtnCanvasGroup.EnableInteractable();
            skipBtnCanvasGroup.DOFade(1f, duration);
        }

        public void HideSkipBtn(float duration)
        {
            skipBtnCanvasGroup.DisableInteractable();
            skipBtnCanvasGroup.DOFade(0f, duration);
        }

        #region Editor
        
        /// <summary>
        /// Name fragments that mark an item's kind. A child matches when its name contains one of
        /// them.
        /// </summary>
        private const string spaceItemName = "UICreditItemSpace";
        private const string imageItemName = "UICreditItemImage";
        private const string stringItemName = "UICreditItemString";
        private const string titleItemName = "UICreditItemTitle";
        
        private void EditorAutoResetName()
        {
            // Renamed children still contain their fragment, so running the helper again only
            // replaces the suffix with current values.
            for (int i = 0; i < contentTrans.childCount; i++)
            {
                Transform t = contentTrans.GetChild(i);
                
                // The checks run in this order and each match continues the loop. A name holding
                // several fragments is handled by the first one only, and children that match none
                // keep their names.
                if (t.name.Contains(spaceItemName))
                {
                    var rectTrans = (RectTransform)t.transform;
                    if (rectTrans == null)
                    {
                        Debug.LogError("EditorAutoResetName Space fail: " + t.name);
                        continue;
                    }
                    // For example, a space item 40 units tall becomes UICreditItemSpace_40.
                    t.name = $"{spaceItemName}_{rectTrans.rect.height}";
                    continue;
                }
                
                if (t.name.Contains(imageItemName))
                {
                    var image = t.GetComponent<Image>();
                    if (image == null)
                    {
                        Debug.LogError("EditorAutoResetName Image fail: " + t.name);
                        continue;
                    }
                    // For example, an image showing a sprite named logo becomes
                    // UICreditItemImage_logo.
                    t.name = $"{imageItemName}_{image.sprite.name}";
                    continue;
                }
                
                if (t.name.Contains(stringItemName))
                {
                    var text = t.GetComponent<TextMeshProUGUI>();
                    if (text == null)
                    {
                        Debug.LogError("EditorAutoResetName String fail: " + t.name);
                        continue;
                    }
                    // The whole text, line breaks included, becomes the suffix.
                    t.name = $"{stringItemName}_{text.text}";
                    continue;
                }
                
                if (t.name.Contains(titleItemName))
                {
                    var text = t.GetComponent<TextMeshProUGUI>();
                    if (text == null)
                    {
                        Debug.LogError("EditorAutoResetName Title fail: " + t.name);
                        continue;
                    }
                    t.name = $"{titleItemName}_{text.text}";
                    continue;
                }
            }
        }
        
        #endregion
    }
}
