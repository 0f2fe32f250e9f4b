/*
 * Shows pooled notification dialogs and reports whether a confirm button was picked. Each Show
 * method builds a list of UINotificationBtnSetting and starts Play as a coroutine. Play takes a
 * view from the pool, wires OnBtnClick and waits each frame until a click clears view.isPlaying.
 * It then maps the clicked index to that setting's isConfirm, frees and hides the view, passing
 * OnRecyecleView to return it to the pool, and calls the callback.
 */
using DrabeVan;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor {
    public class UINotificationController : MonoBehaviour {
        [SerializeField] private ObjectPool viewPool;
        private AudioController audioCtrl;

        public void Init() {
            audioCtrl = MainController.instance.audioCtrl;
        }

        public delegate void OnEnd(bool isConfirm);

        /// <summary>
        /// Uses the same two buttons as ShowPreferNo, but puts the third setting flag on confirm
        /// instead of cancel.
        /// </summary>
        public void ShowPreferYes(string desc, OnEnd onEnd) {
            var btnSettings = new List<UINotificationBtnSetting>() {
                new UINotificationBtnSetting(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BtnCancel), false, false),
                new UINotificationBtnSetting(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BtnConfirm), true, true),
            };
            var result = new NotificationResult();
            StartCoroutine(Play(desc, result, btnSettings, onEnd));
        }
        public void ShowPreferNo(string desc, OnEnd onEnd) {
            var result = new NotificationResult();
            var btnSettings = new List<UINotificationBtnSetting>() {
                new UINotificationBtnSetting(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BtnCancel), false, true),
                new UINotificationBtnSetting(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BtnConfirm), true, false),
            };
            StartCoroutine(Play(desc, result, btnSettings, onEnd));
        }
        /// <summary>
        /// Confirm is the UINoti_BtnDeleteAndGoNext button, and the third flag is on
        /// UINoti_BtnLetMeThink.
        /// </summary>
        public void ShowStartNewGameInDemo(OnEnd onEnd) {
            var result = new NotificationResult();
            var desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_StartNewGameInDemo);
            var btnSettings = new List<UINotificationBtnSetting>() {
                new UINotificationBtnSetting(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BtnLetMeThink), false, true),
                new UINotificationBtnSetting(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BtnDeleteAndGoNext), true, false),
            };
            StartCoroutine(Play(desc, result, btnSettings, onEnd));
        }

        /// <summary>
        /// Runs inside the caller's coroutine with a single confirm button and no callback, so the
        /// caller simply waits until the dialog closes.
        /// </summary>
        public IEnumerator PlayJustYes(string desc) {
            var btnSettings = new List<UINotificationBtnSetting>() {
                new UINotificationBtnSetting(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_BtnConfirm), true, false),
            };
            var result = new NotificationResult();
            yield return Play(desc, result, btnSettings);
        }
        /// <summary>
        /// selectedIndex starts at -1, so a view that stops without a click reports false.
        /// SetAsLastSibling places the dialog after its siblings, which draws it over earlier
        /// dialogs.
        /// </summary>
        public IEnumerator Play(string desc, NotificationResult result, List<UINotificationBtnSetting> btnSettings, OnEnd onEnd = null) {
            var view = viewPool.GetPoolObject<UINotificationView>();
            view.Init(OnBtnClick);
            view.SetButtons(btnSettings);
            view.Show(desc);
            view.transform.SetAsLastSibling();
            view.isPlaying = true;
            view.selectedIndex = -1;
            while (view.isPlaying) {
                yield return null;   
            }
            result.isConfirm = GetIsConfirm(view);
            view.Free();
            view.Hide(OnRecyecleView);
            if (onEnd != null) {
                onEnd(result.isConfirm);
            }
        }
        /// <summary>
        /// Any index outside the button list, including -1, gives false.
        /// </summary>
        private bool GetIsConfirm(UINotificationView view) {
            for (var i = 0; i < view.btnSettings.Count; i++) {
                if (view.selectedIndex == i) {
                    return view.btnSettings[i].isConfirm;
                }
            }
            return false;
        }
        private void OnRecyecleView(UINotificationView view) {
            viewPool.RecyclePoolObject(view.gameObject);
        }
        /// <summary>
        /// Plays the click sound for a confirm button and the cancel sound otherwise. Clearing
        /// isPlaying and storing the index lets Play resume on its next frame.
        /// </summary>
        private void OnBtnClick(UINotificationView view, int selectedIndex) {
            for (var i = 0; i < view.btnSettings.Count; i++) {
                if (selectedIndex == i) {
                    if (view.btnSettings[i].isConfirm) {
                        audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
                    } else {
                        audioCtrl.PlaySFX(GameSFX.UIGeneral_Cancel);
                    }
                }
            }
            view.isPlaying = false;
            view.selectedIndex = selectedIndex;
        }
    }

    /// <summary>
    /// This is a class, so whoever created it can read isConfirm after Play finishes.
    /// </summary>
    public class NotificationResult {
        public bool isConfirm;
    }
}
