using System;
using System.Collections;
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Survivor
{
    /// <summary>
    /// What the deck screen and the equipment screen share: the panel that fades in and out, its
    /// titles, the one-screen-at-a-time guard, the card hover and the controllers they use.
    /// </summary>
    public abstract class UIDeckScreenBase : MonoBehaviour
    {
        /// <summary>
        /// On the screen panel, a child of this controller: the panel is switched off while
        /// closed, the controller stays on to run the screens.
        /// </summary>
        [SerializeField] protected CanvasGroup rootCanvasGroup;
        [SerializeField] protected TextMeshProUGUI titleText;
        [SerializeField] protected TextMeshProUGUI subTitleText;

        protected AudioController audioCtrl;
        protected UIKeywordController uiKeywordCtrl;
        protected UIEffectController uiEffectCtrl;
        protected GamePlayController gamePlayCtrl;
        protected bool isOpen;
        protected bool isPlaying;

        private const float FADE_DURATION = 0.3f;

        protected void InitScreen(UIRootController uiRootCtrl)
        {
            this.audioCtrl = MainController.instance.audioCtrl;
            this.uiKeywordCtrl = uiRootCtrl.uiKeywordCtrl;
            this.uiEffectCtrl = uiRootCtrl.uiEffectCtrl;

            this.rootCanvasGroup.DisableInteractable();
            this.rootCanvasGroup.alpha = 0f;
            this.rootCanvasGroup.gameObject.SetActive(false);
        }

        public void InitOnGamePlay(GamePlayController gamePlayCtrl)
        {
            this.gamePlayCtrl = gamePlayCtrl;
        }

        /// <summary>
        /// False, with a warning, while the screen is already open.
        /// </summary>
        protected bool TryOpen()
        {
            if (this.isOpen)
            {
                Debug.LogWarning("[" + GetType().Name + "] Play fail, the screen is already open");
                return false;
            }
            this.isOpen = true;
            return true;
        }

        /// <summary>
        /// Fades the panel in; input is taken once the fade is over.
        /// </summary>
        protected IEnumerator FadeInScreen()
        {
            this.rootCanvasGroup.gameObject.SetActive(true);
            this.rootCanvasGroup.DisableInteractable();
            this.rootCanvasGroup.alpha = 0f;
            this.rootCanvasGroup.DOFade(1f, FADE_DURATION);
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Enter);
            yield return new WaitForSeconds(FADE_DURATION);
            this.rootCanvasGroup.EnableInteractable();
        }

        /// <summary>
        /// Fades the panel out, switches it off and lets the screen be opened again.
        /// </summary>
        protected IEnumerator FadeOutScreen()
        {
            this.rootCanvasGroup.DisableInteractable();
            this.uiKeywordCtrl.Hide();
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Exit);
            this.rootCanvasGroup.DOFade(0f, FADE_DURATION);
            yield return new WaitForSeconds(FADE_DURATION);
            this.rootCanvasGroup.gameObject.SetActive(false);
            this.isOpen = false;
        }

        /// <summary>
        /// Runs a screen, then calls onEnd (may be null).
        /// </summary>
        protected IEnumerator ShowProcess(IEnumerator process, Action onEnd)
        {
            yield return process;
            if (onEnd != null)
            {
                onEnd();
            }
        }

        protected CardController GetCardCtrl()
        {
            return this.gamePlayCtrl.cardCtrl;
        }

        protected static string GetLocString(string key)
        {
            return StringDB_UI.instance.GetLocString(key);
        }

        protected void OnCardEnter(UICardItem item, PointerEventData eventData)
        {
            this.audioCtrl.PlaySFX(GameSFX.UICard_Enter);
            this.uiKeywordCtrl.ShowCard(item);
        }

        protected void OnCardExit(UICardItem item, PointerEventData eventData)
        {
            this.uiKeywordCtrl.Hide();
        }
    }
}
