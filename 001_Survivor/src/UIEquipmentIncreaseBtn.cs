/*
 * Drives a hoverable toggle button with DOTween. Show and hide fade the root CanvasGroup and
 * switch its interactivity. The on or off state is shown by the alpha of switchOn and by whether
 * the distortion image is enabled. Pointer enter and exit toggle the highlight image and forward
 * to callbacks stored by SetCallback. Every fade first kills the tweens on its target, so the
 * latest call wins, and a duration of zero or less sets the alpha at once.
 */
using DG.Tweening;
using DrabeVan;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Survivor {
    public class UIEquipmentIncreaseBtn : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
        /// <summary>
        /// 按鈕的 Canvas Group 物件，用於控制 UI 元素的透明度和互動性。
        /// </summary>
        [SerializeField]
        public CanvasGroup rootCanvasGroup;

        /// <summary>
        /// 按鈕的 UIButton 物件
        /// </summary>
        [SerializeField]
        public UIButton btn;

        /// <summary>
        /// 開關的圖片顯示物件，用於顯示開關狀態的圖片。
        /// </summary>
        [SerializeField]
        public Image switchOn;

        /// <summary> 
        /// 按鈕的圖片顯示物件，用於顯示按鈕的圖片。
        /// </summary>
        [SerializeField]
        public Image highlightedImg;

        /// <summary>
        /// 開關的圖片顯示物件，用於顯示鼠標扭曲特寫開關狀態的圖片。
        /// </summary> 
        [SerializeField]
        public Image distortionImg;


        /// <summary> 
        /// 提示的圖片顯示物件，用於顯示提示的圖片。
        /// </summary>
        [SerializeField]
        public Image hint;

        /// <summary>
        /// 當滑鼠進入按鈕時的回調函數。
        /// </summary>
        private Action onEnter;

        /// <summary>
        /// 當滑鼠離開按鈕時的回調函數。
        /// </summary>
        private Action onExit;

        /// <summary>
        /// Starts in the off look with no highlight, distortion hidden and switchOn fully
        /// transparent. Its RGB is kept, so a later SwitchOn fade has a colour to fade into.
        /// </summary>
        private void Awake() {
            highlightedImg.enabled = false;

            var col = switchOn.color;
            col.a = 0f; // 設置圖片透明度為 0
            switchOn.color = col;

            distortionImg.enabled = false;
        }

        /// <summary>
        /// 淡入按鈕。
        /// </summary>
        /// <param name="duration">
        /// 淡入的持續時間。
        /// </param>
        private void FadeIn(float duration) {
            // The running tween is stopped before the early-return checks. Otherwise an
            // interrupted fade-out could keep lowering alpha after this call returns because alpha
            // already reads 1.
            DOTween.Kill(rootCanvasGroup);

            if (rootCanvasGroup.alpha >= 1)
                return;

            if (duration <= 0) {
                rootCanvasGroup.alpha = 1;
                return;
            }

            // DOFade starts from the current alpha and takes the whole duration. For example,
            // after an interrupted fade-out at 0.4, it rises from 0.4 to 1 over the full duration.
            rootCanvasGroup.DOFade(1, duration);
        }

        /// <summary>
        /// 淡出按鈕。
        /// </summary>
        /// <param name="duration">
        /// 淡出的持續時間。
        /// </param>
        private void FadeOut(float duration) {
            DOTween.Kill(rootCanvasGroup);

            if (rootCanvasGroup.alpha <= 0)
                return;

            if (duration <= 0) {
                rootCanvasGroup.alpha = 0;
                return;
            }

            rootCanvasGroup.DOFade(0, duration);
        }

        /// <summary>
        /// 讓按鈕顯示
        /// </summary>
        public void ShowIncreaseBtn(float duration) {
            // Interactivity is restored before the fade finishes, so the button accepts clicks
            // while it is still partly transparent.
            rootCanvasGroup.EnableInteractable();
            FadeIn(duration);
        }

        /// <summary>
        /// 讓按鈕消失
        /// </summary>
        public void HideIncreaseBtn(float duration) {
            // Interactivity is dropped first, so clicks stop immediately while the group is still
            // fading out. The highlight is then cleared outright.
            rootCanvasGroup.DisableInteractable();
            FadeOut(duration);
            highlightedImg.enabled = false; // 停止顯示按鈕的圖片
        }

        /// <summary>
        /// 用漸變效果來切換到按鈕的圖片
        /// </summary>
        public void SwitchOnIncreaseBtn(float duration) {
            DOTween.Kill(switchOn);

            // Distortion is enabled before the alpha check. If switchOn is already opaque, the
            // early return still leaves distortion shown.
            distortionImg.enabled = true; // 顯示按鈕的圖片

            if (switchOn.color.a >= 1)
                return;

            if (duration <= 0) {
                switchOn.SetAlpha(1);
                return;
            }

            switchOn.DOFade(1, duration);
        }

        /// <summary>
        /// 用漸變效果來切換到按鈕的圖片
        /// </summary>
        public void SwitchOffIncreaseBtn(float duration) {
            DOTween.Kill(switchOn);

            // Mirrors the on path: distortion is hidden even when switchOn is already transparent
            // and the method returns early.
            distortionImg.enabled = false; // 隱藏按鈕的圖片

            if (switchOn.color.a <= 0)
                return;

            if (duration <= 0) {
                switchOn.SetAlpha(0);
                return;
            }

            switchOn.DOFade(0, duration);
        }

        /// <summary>
        /// 關掉提示圖片
        /// </summary>
        public void TurnOffHint() {
            hint.gameObject.SetActive(false); // 隱藏提示圖片
        }

        /// <summary>
        /// 開啟提示圖片
        /// </summary>
        public void TurnOnHint() {
            hint.gameObject.SetActive(true); // 顯示提示圖片
        }

        /// <summary>
        /// 設定回調函數
        /// </summary>
        public void SetCallback(Action onIncreaseBtnClick, Action onEnter, Action onExit) {
            // Clicks are routed to the UIButton, while enter and exit are stored here and raised
            // by the pointer handlers. Passing null clears a stored hover callback.
            btn.SetCallback(onIncreaseBtnClick);
            this.onEnter = onEnter;
            this.onExit = onExit;
        }

        /// <summary>
        /// 設定顏色
        /// </summary>
        public void SetColor(Color color) {
            // Assigning the full colour also replaces switchOn's alpha with color.a. This
            // overrides the on or off fade level until the next switch call.
            switchOn.color = color;
            hint.color = color;
            distortionImg.color = color;
        }

        /// <summary>
        /// 當滑鼠進入按鈕區域時，顯示按鈕的圖片。
        /// </summary>
        void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData) {
            // The highlight is enabled before the callback runs, so the callback already sees it
            // shown.
            highlightedImg.enabled = true; // 顯示按鈕的圖片

            onEnter?.Invoke();
        }

        /// <summary>
        /// 當滑鼠離開按鈕區域時，隱藏按鈕的圖片。
        /// </summary>
        void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
            highlightedImg.enabled = false; // 隱藏按鈕的圖片

            onExit?.Invoke();
        }
    }
}
