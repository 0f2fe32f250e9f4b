/*
 * Wraps a store sell item as a trinket slot with a lock overlay. Init wires the inner item's
 * callbacks and redirects its buy click, so the owner receives this slot rather than the inner
 * item. Lock state is kept in isLocked and shown by the lock image, and the unlock hover callbacks
 * go to the slot's enter/exit handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Survivor
{
    public class UIStoreTrinketItem : MonoBehaviour
    {
        [SerializeField] public UIStoreSellItem item;
        [SerializeField] public Image           slot;
        [SerializeField] public Image           lockImg;
        [SerializeField] public UIPointEnterExitHandler slotEnterExitHandler;

        private Action<UIStoreTrinketItem> onBuyTrinketItemClick;
        /// <summary>
        /// Starts true, so a slot counts as locked until SetUnlocked runs.
        /// </summary>
        public  bool                        isLocked = true;

        public void Init(UICardItem.OnItemPointCallback onSellItemClick, UICardItem.OnItemPointCallback onCardEnter, UICardItem.OnItemPointCallback onCardExit, Action<UIStoreTrinketItem> onBuyTrinketItemClick)
        {
            this.onBuyTrinketItemClick = onBuyTrinketItemClick;
            // OnBuyClick replaces the caller's buy callback, so the buy handler gets this slot,
            // with its isLocked flag and inner item.
            item.Init(onSellItemClick, onCardEnter, onCardExit, OnBuyClick);
        }

        private void OnBuyClick(UIStoreSellItem item)
        {
            // Ignores the click when Init was never called or was given a null callback.
            if (onBuyTrinketItemClick == null)
                return;

            onBuyTrinketItemClick(this);
        }

        public void HideItem()
        {
            // Only the card visual is hidden; the slot, lock image and buy button stay active.
            item.cardItem.gameObject.SetActive(false);
        }

        public void ShowItem()
        {
            item.cardItem.gameObject.SetActive(true);
        }

        public void SetLocked()
        {
            isLocked = true;
            lockImg.gameObject.SetActive(true);
        }

        public void SetUnlocked()
        {
            isLocked = false;
            lockImg.gameObject.SetActive(false);
        }

        public void EnableBuyBtn(int price, bool isKillCoin)
        {
            // The button is made interactable before the price is set; the price and currency flag
            // go straight to the inner item.
            item.buyBtn.btn.EnableInteractable();
            item.SetPrice(price, isKillCoin);
        }

        public void SetUnlockCallback(Action<GameObject> onTrinketUnlockEnter,
                                      Action<GameObject> onTrinketUnlockExit)
        {
            slotEnterExitHandler.SetCallbacks(onTrinketUnlockEnter, onTrinketUnlockExit);
        }
    }
}
