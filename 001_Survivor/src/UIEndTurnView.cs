/*
 * Wraps the end-turn button: a hold button whose handlers are attached per player round, a fading
 * hold bar, a hint effect and a localized label. Init subscribes the label to language changes and
 * Free unsubscribes it; InitPlayerRound and FreePlayerRound likewise pair up around each round.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.Events;

namespace Survivor
{
    public class UIEndTurnView : MonoBehaviour
    {
        [SerializeField] public UIHoldButton holdBtn;
        [SerializeField] private TextMeshProUGUI btnText;
        [SerializeField] private Image highlightImg;

        [SerializeField] private CanvasGroup holdBarCanvasGroup;

        [SerializeField] private Animator hintEffAnimator;

        [SerializeField] public UIHotkeyText hotkeyText;

        public void Init()
        {
            // The hint effect and highlight start off until StartHintEndTurnEff is called.
            StopHintEndTurnEff();

            DrabeVan.LocalizationController.instance.RegisterOnUpdateLanguage(OnUppdateLanguage);
            // Sets the label now rather than waiting for the first language change.
            OnUppdateLanguage();
        }
        public void Free()
        {
            DrabeVan.LocalizationController.instance.UnRegisterOnUpdateLanguage(OnUppdateLanguage);
        }

        private void OnUppdateLanguage()
        {
            btnText.text = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIGamePlay_EndTurn);
        }

        public void InitPlayerRound(UnityAction onEndTurnDone, UnityAction onEndTurnDown)
        {
            // The first handler is passed as the completion action and the second as the
            // press-down action.
            holdBtn.Init(onEndTurnDone, onEndTurnDown);
        }
        public void FreePlayerRound()
        {
            holdBtn.Free();
        }

        public void EnableHoldSystem()
        {
            holdBtn.EnableHold();
            // Holding is switched on immediately while the bar fades in over 0.3 seconds.
            holdBarCanvasGroup.DOFade(1f, 0.3f);
        }
        public void DisableHoldSystem()
        {
            holdBtn.DisableHold();
            // Holding is switched off immediately while the bar fades out over 0.3 seconds.
            holdBarCanvasGroup.DOFade(0f, 0.3f);
        }

        public void StartHintEndTurnEff()
        {
            // The effect and the highlight image are always toggled together.
            hintEffAnimator.gameObject.SetActive(true);
            highlightImg.gameObject.SetActive(true);
        }
        public void StopHintEndTurnEff()
        {
            hintEffAnimator.gameObject.SetActive(false);
            highlightImg.gameObject.SetActive(false);
        }
    }
}
