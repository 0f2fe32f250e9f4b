using DG.Tweening;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Shows the card of an item lying on the tile under the pointer, with its keywords beside
    /// it.
    /// </summary>
    public class UICardOfThisTileController : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private UICardItem cardItem;

        /// <summary>
        /// Where the keyword panel of the shown card goes.
        /// </summary>
        [SerializeField] private RectTransform keywordAnchor;

        [SerializeField] private float fadeDuration = 0.15f;

        public void Init()
        {
            this.cardItem.DisableInteractable();
            this.cardItem.HideLightBorder();
            this.cardItem.EnableKeywordBg();
            DOTween.Kill(this.canvasGroup);
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(false);
        }

        public void Show(Card card)
        {
            if (card == null)
            {
                Hide();
                return;
            }

            this.cardItem.SetCard(card);
            this.cardItem.ShowCard();
            this.cardItem.UpdateCardVisual(card);
            // The card is only looked at here.
            this.cardItem.DisableInteractable();

            DOTween.Kill(this.canvasGroup);
            this.gameObject.SetActive(true);
            this.canvasGroup.DOFade(1f, this.fadeDuration);
        }

        public void Hide()
        {
            this.cardItem.FreeCard();
            DOTween.Kill(this.canvasGroup);
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(false);
        }

        public Vector3 GetPosOfKeyword()
        {
            return this.keywordAnchor.position;
        }
    }
}
