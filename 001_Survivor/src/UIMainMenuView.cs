/*
 * Holds the main menu's serialized widgets and a pool of menu buttons. The controller fills the
 * list by calling RecycleAllBtns and then SetButton once per entry. Interactability of the whole
 * menu goes through one CanvasGroup.
 */
using System.Collections.Generic;
using DrabeVan;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;

namespace Survivor {
    public class UIMainMenuView : MonoBehaviour {
        [SerializeField] public CanvasGroup rootCanvasGroup;
        [SerializeField] private ObjectPool btnObjPool;
        [SerializeField] private UIButton languageBtn;
        [SerializeField] public UIButton optionBtn;
        [SerializeField] public TextMeshProUGUI versionNum;
        [SerializeField] public RawImage demoScreenshot;
        [SerializeField] public TextMeshProUGUI demoScreenshotText;
        [SerializeField] public UIButton discordBtn;
        [SerializeField] public UIButton steamBtn;
        private List<UIButton> usingBtns = new List<UIButton>();

        public void Init() {
        }
        public void Free() {
            RecycleAllBtns();
            languageBtn.FreeCallback();
        }
        public void DisableInteractable() {
            rootCanvasGroup.DisableInteractable();
        }
        public void EnableInteractable() {
            rootCanvasGroup.EnableInteractable();
        }
        /// <summary>
        /// Frees each tracked button's callback, then empties the list and the pool together, so
        /// usingBtns never holds a button the pool has taken back.
        /// </summary>
        public void RecycleAllBtns() {
            foreach (var btn in usingBtns) {
                btn.FreeCallback();
            }
            usingBtns.Clear();
            btnObjPool.RecycleAllPoolObjects();
        }
        /// <summary>
        /// Takes a button from the pool, labels it and tracks it in usingBtns so the next
        /// RecycleAllBtns frees its callback.
        /// </summary>
        public void SetButton(string title, Action callback) {
            var btn = btnObjPool.GetPoolObject<UIButton>();
            btn.SetText(title);
            btn.SetCallback(callback);
            usingBtns.Add(btn);
        }
        public void SetLanguageText(string text) {
            languageBtn.SetText(text);
        }
        public void SetLanguageCallback(Action onLanguageClick) {
            languageBtn.SetCallback(onLanguageClick);
        }
    }
}
