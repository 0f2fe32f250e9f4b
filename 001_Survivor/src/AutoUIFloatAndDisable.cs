/*
 * Plays a one-shot float for a UI element. Each enable, or the inspector test button, restarts a
 * sequence that moves rectTrans by floatTo from its current local position. The sequence can fade
 * the CanvasGroup in at the start and out at the end. When the move finishes, the GameObject is
 * deactivated. RestartTween kills any earlier sequence first, and OnDestroy kills the last one.
 */
using DG.Tweening;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    public class AutoUIFloatAndDisable : MonoBehaviour
    {
        #region Private Fields

        [SerializeField] [MWRequired] private CanvasGroup canvasGroup;

        [SerializeField] [MWRequired] private RectTransform rectTrans;

        [SerializeField] private float floatDuration = 0.5f;
        [SerializeField] private Vector3 floatTo = new Vector3(0, 0, 0);

        [SerializeField] private Ease floatEase = Ease.OutExpo;
        [SerializeField] private Ease fadeInEase = Ease.InSine;
        [SerializeField] private Ease fadeOutEase = Ease.InExpo;

        [SerializeField] private float fadeInDuration;
        [SerializeField] private float fadeOutDuration;
        #endregion

        #region Private Methods

        private Sequence sequence;
        public void RestartTween()
        {
            if (this.sequence != null)
            {
                this.sequence.Kill();
            }
            // Alpha starts at 1 unless a fade-in is set, in which case the block below overrides
            // it to 0.
            canvasGroup.alpha = 1;
            this.sequence = DG.Tweening.DOTween.Sequence();
            // SetRelative makes floatTo an offset, not a target. Deactivation is tied to the end
            // of the move, not to the fades.
            this.sequence.Append(rectTrans.DOLocalMove(floatTo, floatDuration).SetRelative().SetEase(floatEase).OnComplete(() =>
            {
                this.gameObject.SetActive(false);
            }));

            if (this.fadeInDuration > 0)
            {
                canvasGroup.alpha = 0;
                this.sequence.Insert(0, canvasGroup.DOFade(1, fadeInDuration).SetEase(this.fadeInEase));
            }

            if (this.fadeOutDuration > 0)
            {
                // The fade-out is placed so it ends with the move, and it is clamped to start no
                // earlier than 0 and to last no longer than the move. For example, floatDuration
                // 0.5 with fadeOutDuration 0.8 gives a start of 0 and a duration of 0.5.
                float fadeStartTime = floatDuration - fadeOutDuration;
                fadeStartTime = Mathf.Max(fadeStartTime, 0);
                var newFadeOutDuration = Mathf.Min(this.fadeOutDuration, this.floatDuration);

                this.sequence.Insert(fadeStartTime, canvasGroup.DOFade(0, newFadeOutDuration).SetEase(this.fadeOutEase));
            }            
        }

        private void OnDestroy()
        {
            if (sequence == null)
            {
                return;
            }

            this.sequence.Kill();
        }

        private void OnEnable()
        {
            RestartTween();
        }

        [EasyButton]
        private void Test()
        {
            RestartTween();
        }
        #endregion
    }
}
