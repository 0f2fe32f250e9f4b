/*
 * Shows the one card lying on the hero's tile in a slot beside the hand, and passes that card's
 * pointer, drag and drop events to handlers the caller supplies. The card lives in cardItem, and
 * this view mostly forwards calls to it. The view also fades the slot through its CanvasGroup and
 * slides it with DOTween between a rest anchor at zero and an offset used outside the player's
 * round. A separate border graphic shows the swap hint and, while enabled, catches clicks and
 * drops aimed at the slot rather than at the card. Init is meant to run first, so the slot starts
 * empty, hidden and closed to drops.
 */
using DG.Tweening;
using DrabeVan;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// The slot beside the hand that shows the card lying on the hero's tile. The card can be
    /// played or dragged like a hand card; the border takes dropped cards to swap with it.
    /// </summary>
    public class UICardOfTileView : MonoBehaviour
    {
        /// <summary>
        /// Drives the slot's visibility; Show and Hide kill any tween aimed at this group before
        /// they set its alpha.
        /// </summary>
        [SerializeField] private CanvasGroup canvasGroup;
        /// <summary>
        /// Moved by the round-style tweens; anchored position zero is where the slot rests during
        /// the player's round.
        /// </summary>
        [SerializeField] private RectTransform objRectTransform;
        [SerializeField] public UICardItem cardItem;

        /// <summary>
        /// Hint shown around the slot while a dragged card can be swapped into it.
        /// </summary>
        [SerializeField] private Image border;

        /// <summary>
        /// Receives clicks and drops on the slot; switched on only while swapping is possible.
        /// </summary>
        [SerializeField] private Graphic borderCollider;

        [SerializeField] public UIHotkeyText hotkeyText;

        /// <summary>
        /// The border is hidden and its collider switched off, so nothing can be dropped on the
        /// slot; the card is released, and the slot is hidden last.
        /// </summary>
        public void Init()
        {
            HideBorder();
            DisableBorderInteractable();
            this.cardItem.FreeCard();
            this.cardItem.HideLightBorder();
            this.hotkeyText.HideHotkey();
            Hide();
        }

        #region Show / Hide
        public void Show()
        {
            // A fade still running on this group is killed first, or it would keep changing the
            // alpha after it is set to 1.
            DOTween.Kill(this.canvasGroup);
            this.gameObject.SetActive(true);
            this.canvasGroup.alpha = 1f;
        }

        public void Hide()
        {
            DOTween.Kill(this.canvasGroup);
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(false);
        }
        #endregion

        #region Card
        public void SetCard(Card card)
        {
            this.cardItem.SetCard(card);
            this.cardItem.ShowCard();
            this.cardItem.UpdateCardVisual(card);
        }

        public Card FreeCard()
        {
            return this.cardItem.FreeCard();
        }

        /// <summary>
        /// A reference comparison: a copy of the same card is another card.
        /// </summary>
        public bool IsSameCard(Card card)
        {
            // A null argument never matches, whatever the slot holds.
            if (card == null)
                return false;

            return this.cardItem.GetCard() == card;
        }

        public bool IsCardItem(IUIEquippable equippable)
        {
            // Casting both sides to object forces a plain reference comparison and skips any ==
            // overload on the types involved.
            return (object)this.cardItem == (object)equippable;
        }

        public void PlayCardEnter()
        {
            this.cardItem.PlayEnterAni(0.6f);
        }

        public void DeselectCard()
        {
            this.cardItem.SetDeselect(false);
        }

        public void HideLightBorder()
        {
            this.cardItem.HideLightBorder();
        }
        #endregion

        #region Callbacks
        public void SetBorderCallbacks(EventTriggerListener.PointerDelegate onBorderClick, EventTriggerListener.PointerDelegate onBorderEnter,
            EventTriggerListener.PointerDelegate onBorderExit, EventTriggerListener.PointerDelegate onBorderDrop)
        {
            // Assigning rather than adding replaces whatever handlers an earlier call set.
            var listener = EventTriggerListener.Get(this.borderCollider.gameObject);
            listener.onPointerClick = onBorderClick;
            listener.onPointerEnter = onBorderEnter;
            listener.onPointerExit = onBorderExit;
            listener.onDrop = onBorderDrop;
        }

        public void SetPointerCallbacks(UICardItem.OnItemPointCallback onCardEnter, UICardItem.OnItemPointCallback onCardExit,
            UICardItem.OnItemPointCallback onCardClick, UICardItem.OnItemPointCallback onCardDown)
        {
            // The fifth callback is always passed as null.
            this.cardItem.SetCallbacks(onCardEnter, onCardExit, onCardClick, onCardDown, null);
        }

        public void SetDragCallbacks(UICardItem.OnItemPointCallback onDrag, UICardItem.OnItemPointCallback onInitDrag,
            UICardItem.OnItemPointCallback onBeginDrag, UICardItem.OnItemPointCallback onEndDrag, UICardItem.OnItemPointCallback onDrop)
        {
            this.cardItem.SetDragCallbacks(onDrag, onInitDrag, onBeginDrag, onEndDrag, onDrop);
        }
        #endregion

        #region Round Style
        public void SetPlayerRoundStyle(float duration)
        {
            // OutBack overshoots zero slightly before it settles back at the rest point.
            this.objRectTransform.DOAnchorPos(Vector2.zero, duration).SetEase(Ease.OutBack);
        }

        /// <summary>
        /// Out of the player's round the slot moves aside by plus.
        /// </summary>
        public void SetNotPlayerRoundStyle(Vector2 plus, float duration)
        {
            // The end point is just plus: with (0, -150) the slot ends 150 units below its rest
            // point. InOutBack overshoots at both ends of the slide.
            this.objRectTransform.DOAnchorPos(Vector2.zero + plus, duration).SetEase(Ease.InOutBack);
        }
        #endregion

        #region Border / Interactable
        public void ShowBorder()
        {
            this.border.enabled = true;
        }

        public void HideBorder()
        {
            this.border.enabled = false;
        }

        public void EnableBorderInteractable()
        {
            // Unity's raycasts only hit enabled Graphics, so this switch alone decides whether the
            // border receives clicks and drops.
            this.borderCollider.enabled = true;
        }

        public void DisableBorderInteractable()
        {
            this.borderCollider.enabled = false;
        }

        public bool GetBorderInteractable()
        {
            return this.borderCollider.enabled;
        }

        public void EnableCardItemInteractable()
        {
            this.cardItem.EnableInteractable();
        }

        public void DisableCardItemInteractable()
        {
            this.cardItem.DisableInteractable();
        }

        public bool GetCardItemInteractable()
        {
            return this.cardItem.GetInteractable();
        }
        #endregion
    }
}
