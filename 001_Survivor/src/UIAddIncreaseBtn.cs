/*
 * A popup button shown and hidden by fading a CanvasGroup. Play activates the object and restarts
 * a coroutine that fades in over 0.5 s, then enables interaction. Stop disables interaction at
 * once, fades out over 0.25 s, then deactivates the object. Both call StopAllCoroutines first, so
 * the latest call wins. Init and Free bind and release the click and pointer callbacks as a pair.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Survivor {
    public class UIAddIncreaseBtn : MonoBehaviour {
        [SerializeField]
        public CanvasGroup rootCanvasGroup;
        [SerializeField]
        public UIButton useBtn;
        [SerializeField]
        TextMeshProUGUI priceText;
        [SerializeField]
        UIPointEnterExitHandler enterExitHandler;

        public void Init(System.Action onClick, System.Action<GameObject> onPointerEnter, System.Action<GameObject> onPointerExit) {
            this.useBtn.SetCallback(onClick);
            this.enterExitHandler.SetCallbacks(onPointerEnter, onPointerExit);
        }

        public void Free() {
            this.useBtn.FreeCallback();
            this.enterExitHandler.FreeCallbacks();
        }

        public void Play() {
            this.gameObject.SetActive(true);
            this.StopAllCoroutines();
            this.StartCoroutine(this.PlayProcess());
        }

        public void SetPos(Vector3 worldPos) {
            this.transform.position = worldPos;
        }

        IEnumerator PlayProcess() {
            // Show btn
            float durationShow = 0.5f;
            this.Show(durationShow);
            yield return new WaitForSeconds(durationShow);

            // Enable interactble
            this.EnableInteractable();
        }

        public void Stop() {
            // An inactive object is skipped, because Unity cannot start a coroutine on an inactive
            // GameObject.
            if (this.gameObject.activeSelf == false) {
                return;
            }
            this.StopAllCoroutines();
            this.StartCoroutine(this.StopProcess());
        }

        IEnumerator StopProcess() {
            this.DisableInteractable();
            float durationHide = 0.25f;
            this.Hide(durationHide);
            yield return new WaitForSeconds(durationHide);
            this.gameObject.SetActive(false);
        }


        void Show(float duration) {
            if (duration <= 0) {
                // Killing tweens targeting the CanvasGroup first stops any fade still running from
                // Show or Hide.
                DOTween.Kill(rootCanvasGroup, false);
                rootCanvasGroup.alpha = 1;
            } else {
                DOTween.Kill(rootCanvasGroup, false);
                // A fully visible button is left as it is. A partly faded one, at alpha 0.6 for
                // example, snaps to 0 and fades in again.
                if (rootCanvasGroup.alpha >= 1) return;

                rootCanvasGroup.alpha = 0;
                rootCanvasGroup.DOFade(1, duration);
            }
        }

        /// <summary>
        /// A zero duration hides at once and deactivates the object. A positive duration only
        /// fades, and StopProcess then deactivates the object after waiting.
        /// </summary>
        public void Hide(float duration = 0f) {
            if (duration <= 0) {
                DOTween.Kill(rootCanvasGroup, false);
                this.gameObject.SetActive(false);
                rootCanvasGroup.alpha = 0;
            } else {
                rootCanvasGroup.DOFade(0, duration);
            }
        }

        void DisableInteractable() {
            rootCanvasGroup.DisableInteractable();
        }

        void EnableInteractable() {
            rootCanvasGroup.EnableInteractable();
        }

        public void SetPrice(int price, Color color) {
            this.priceText.text = price.ToString();
            this.priceText.color = color;
        }
    }

}
