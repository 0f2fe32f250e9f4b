/*
 * Shows a title and a row of reward cards, passing clicks, pointer enter/exit, skip and confirm on
 * to the callbacks given in Init. SetView fills the row and clears the selection, and
 * FreeRewardCards empties it. UpdateSelectedItem and UpdateEnterRewardItem share selectedItem, so
 * hovering never moves the chosen card. The confirm button and the level-up hint fade with
 * DOTween, and each show or hide first kills any tween still running on the same CanvasGroup.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    /// <summary>
    /// View of the reward screen: a row of cards to pick one from, with confirm and skip.
    /// </summary>
    public class UIRewardCardView : UIViewBase
    {
        [SerializeField] private TextMeshProUGUI titleText;
        [SerializeField] private Image background;
        [SerializeField] private UICardItem[] rewardCardItems;

        [SerializeField] private UIButton skipBtn;
        [SerializeField] private UIButton confirmBtn;
        [SerializeField] private CanvasGroup confirmCanvasGroup;

        /// <summary>
        /// "Click again to see the level-up" hint, put under the selected card.
        /// </summary>
        [SerializeField] private CanvasGroup hintLvupCanvasGroup;
        /// <summary>
        /// Added to the selected card's world position y to place the hint; the negative value puts
        /// it below the card.
        /// </summary>
        [SerializeField] private float hintLvupOffsetY = -2.5f;

        /// <summary>
        /// Second argument to SetSelect for the chosen card (40); enterPosY is the one for a
        /// hovered card (15).
        /// </summary>
        [SerializeField] private float selectedPosY = 40f;
        [SerializeField] private float enterPosY = 15f;

        private Action<UICardItem> onCardItemClick;
        /// <summary>
        /// Read by UpdateEnterRewardItem to leave the chosen card alone; null after SetView or
        /// FreeRewardCards.
        /// </summary>
        private UICardItem selectedItem;

        public void Init(Action<UICardItem> onCardItemClick, Action onSkipClick, Action onConfirmClick,
            UICardItem.OnItemPointCallback onCardEnter, UICardItem.OnItemPointCallback onCardExit)
        {
            this.onCardItemClick = onCardItemClick;
            this.skipBtn.SetCallback(onSkipClick);
            this.confirmBtn.SetCallback(onConfirmClick);

            foreach (var item in this.rewardCardItems)
            {
                // The view's own handler is registered, so the pointer data is dropped and only
                // the item reaches the caller.
                item.SetCallbacks(onCardEnter, onCardExit, OnCardItemClick);
            }
        }

        private void OnCardItemClick(UICardItem item, UnityEngine.EventSystems.PointerEventData eventData)
        {
            // Before Init there is no callback, and clicks do nothing.
            if (this.onCardItemClick == null)
            {
                return;
            }
            this.onCardItemClick(item);
        }

        #region Texts / Colours
        public void ResetTexts()
        {
            this.titleText.text = string.Empty;
        }

        public void SetTitleColor(Color color)
        {
            this.titleText.color = color;
        }

        public void SetBackground(Color color)
        {
            this.background.color = color;
        }
        #endregion

        #region Cards
        /// <summary>
        /// One card item per reward; items beyond the rewards are switched off.
        /// </summary>
        public void SetView(string title, List<Card> cards)
        {
            this.titleText.text = title;
            this.selectedItem = null;

            for (int i = 0; i < this.rewardCardItems.Length; i++)
            {
                UICardItem item = this.rewardCardItems[i];
                // Items beyond the rewards: with 5 items and 3 cards, items 3 and 4 are freed and
                // hidden.
                if (i >= cards.Count)
                {
                    item.FreeCard();
                    item.gameObject.SetActive(false);
                    continue;
                }

                Card card = cards[i];
                item.gameObject.SetActive(true);
                item.SetCard(card);
                item.ShowCard();
                item.UpdateCardVisual(card);
                item.HideLightBorder();
                item.SetDeselect(true);
                item.EnableInteractable();
                // The value grows by 0.1 per card, giving 0.3, 0.4 and 0.5 for the first three.
                item.PlayEnterAni(0.3f + 0.1f * i);
            }
        }

        public void FreeRewardCards()
        {
            this.selectedItem = null;
            foreach (var item in this.rewardCardItems)
            {
                item.FreeCard();
                item.SetDeselect(true);
                item.HideLightBorder();
                item.DisableInteractable();
                item.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The selected card stays lifted with a light border; the others go back.
        /// </summary>
        public void UpdateSelectedItem(UICardItem selectedItem)
        {
            this.selectedItem = selectedItem;
            foreach (var item in this.rewardCardItems)
            {
                // Passing null lowers every card and turns off every border.
                if (item == selectedItem)
                {
                    item.SetSelect(0f, this.selectedPosY);
                    item.ShowLightBorder();
                }
                else
                {
                    item.SetDeselect(false);
                    item.HideLightBorder();
                }
            }
        }

        /// <summary>
        /// The card under the pointer lifts a little; null when the pointer leaves.
        /// </summary>
        public void UpdateEnterRewardItem(UICardItem enterItem)
        {
            foreach (var item in this.rewardCardItems)
            {
                // The chosen card is skipped, so a hover or a pointer leaving never lowers it.
                if (item == this.selectedItem)
                {
                    continue;
                }

                // With enterItem null every card but the chosen one goes back down.
                if (item == enterItem)
                {
                    item.SetSelect(0f, this.enterPosY);
                }
                else
                {
                    item.SetDeselect(false);
                }
            }
        }
        #endregion

        #region Confirm / Hint
        public void ShowConfirmBtn()
        {
            // Killing first stops an earlier fade on this group from running against the new one.
            DOTween.Kill(this.confirmCanvasGroup);
            this.confirmCanvasGroup.EnableInteractable();
            this.confirmCanvasGroup.DOFade(1f, 0.3f);
        }

        public void HideConfirmBtn(float duration)
        {
            DOTween.Kill(this.confirmCanvasGroup);
            // Input is turned off at once, so the button can't be pressed while it fades out.
            this.confirmCanvasGroup.DisableInteractable();
            // A zero or negative duration hides the button at once.
            if (duration <= 0f)
            {
                this.confirmCanvasGroup.alpha = 0f;
                return;
            }
            this.confirmCanvasGroup.DOFade(0f, duration);
        }

        public void ShowHintCheckLvupText(UICardItem cardItem)
        {
            // A null card leaves the hint where it is.
            if (cardItem == null)
            {
                return;
            }

            Vector3 pos = cardItem.transform.position;
            pos.y += this.hintLvupOffsetY;
            this.hintLvupCanvasGroup.transform.position = pos;

            DOTween.Kill(this.hintLvupCanvasGroup);
            // The hint starts at 0.5 and pulses up to 1 and back every 1.5 seconds, looping
            // forever (-1) until HideHintCheckLvupText kills it.
            this.hintLvupCanvasGroup.alpha = 0.5f;
            this.hintLvupCanvasGroup.DOFade(1f, 1.5f).SetLoops(-1, LoopType.Yoyo);
        }

        public void HideHintCheckLvupText()
        {
            DOTween.Kill(this.hintLvupCanvasGroup);
            this.hintLvupCanvasGroup.alpha = 0f;
        }
        #endregion
    }
}
