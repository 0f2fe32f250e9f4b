using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// One flag of the boss challenge on the map: it turns complete for each win required
    /// before the boss can be challenged.
    /// </summary>
    public class UIGameProgressChallengeFlagIcon : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Image completeIcon;
        [SerializeField] private RectTransform iconTrans;

        /// <summary>
        /// Back to a shown, not yet complete flag (pooled flags keep their last state).
        /// </summary>
        public void Init()
        {
            DOTween.Kill(this.canvasGroup);
            DOTween.Kill(this.completeIcon);
            this.gameObject.SetActive(true);
            this.canvasGroup.alpha = 1f;
            this.completeIcon.enabled = false;
            this.iconTrans.localScale = Vector3.one;
            this.transform.SetAsLastSibling();
        }

        public void Hide()
        {
            DOTween.Kill(this.canvasGroup);
            this.canvasGroup.alpha = 0f;
        }

        public void FadeIn(float duration)
        {
            DOTween.Kill(this.canvasGroup);
            this.canvasGroup.alpha = 0f;
            this.canvasGroup.DOFade(1f, duration);
        }

        public void ShowComplete()
        {
            this.completeIcon.enabled = true;
            Color color = this.completeIcon.color;
            color.a = 1f;
            this.completeIcon.color = color;
        }

        /// <summary>
        /// The complete mark fades in while the flag gives a short punch.
        /// </summary>
        public void PlayCompleteEffect(float duration)
        {
            DOTween.Kill(this.completeIcon);
            this.completeIcon.enabled = true;
            Color color = this.completeIcon.color;
            color.a = 0f;
            this.completeIcon.color = color;
            this.completeIcon.DOFade(1f, duration * 0.5f);

            this.iconTrans.localScale = Vector3.one;
            this.iconTrans.DOPunchScale(new Vector3(0.3f, 0.3f, 0f), duration, 6, 0.5f);
        }
    }
}
