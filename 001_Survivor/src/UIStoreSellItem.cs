/*
 * Drives one card offered for sale: it shows the card with a coin or kill-coin price, colors the
 * price red when unaffordable, and switches to a sold-out state that blocks the buy button. Awake
 * wires the buy button once, and each click forwards this item to the handler passed to Init, so
 * clicks do nothing until Init has run.
 */
using DG.Tweening;
using DrabeVan;
using Survivor;
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Survivor
{
    public class UIStoreSellItem : MonoBehaviour
    {
        [SerializeField] private CanvasGroup rootCanvasGroup;

        [SerializeField] public UICardItem cardItem;
        [SerializeField] public UIStoreBuyBtn buyBtn;
        /// <summary>
        /// Null until Init is called; OnBuyBtnClick then does nothing.
        /// </summary>
        private Action<UIStoreSellItem> onBuyClick;
        private int price;

        /// <summary>
        /// Set by SetSoldOut and cleared by ResetSoldOut; UIStoreView reads it to skip sold-out
        /// trinkets when refilling slots and updating price colors.
        /// </summary>
        public bool isSoldOut;


        private void Awake()
        {
            buyBtn.btn.SetCallback(OnBuyBtnClick);
        }

        private void OnBuyBtnClick()
        {
            onBuyClick?.Invoke(this);
        }

        public void Init(UICardItem.OnItemPointCallback onItemClick,
                  UICardItem.OnItemPointCallback onEnter, UICardItem.OnItemPointCallback onExit,
                  Action<UIStoreSellItem> onBuyClick)
        {
            cardItem.SetCallbacks(onEnter, onExit, onItemClick);
            this.onBuyClick = onBuyClick;
        }

        public void SetCard(Card card)
        {
            cardItem.SetCard(card);
            cardItem.UpdateCardVisual(card, false, false);
        }

        public Card GetCard()
        {
            var card = cardItem.GetCard();
            return card;
        }

        public void FreeCard()
        {
            cardItem.FreeCard();
        }

        public void ResetSoldOut()
        {
            isSoldOut = false;
            buyBtn.btn.EnableInteractable();
        }

        public void SetSoldOut(string isSoldOutStr)
        {
            isSoldOut = true;
            buyBtn.btn.DisableInteractable();
            buyBtn.SetCoinType(UIStoreBuyBtnType.SoldOut, isSoldOutStr);
        }

        public void Show()
        {
            // Killing the tween first stops a running Hide fade from pulling alpha back down after
            // it is set to 1.
            rootCanvasGroup.DOKill();
            rootCanvasGroup.alpha = 1;
            rootCanvasGroup.EnableInteractable();
            cardItem.ShowCard();
        }

        /// <summary>
        /// Input is cut off immediately while the fade runs for half a second; Show restores full
        /// alpha at once and kills this tween.
        /// </summary>
        public void Hide()
        {
            rootCanvasGroup.DisableInteractable();
            rootCanvasGroup.DOFade(0, 0.5f);
        }

        public void SetPrice(int value, bool isKillCoinIcon = false)
        {
            // The same price string goes both into the button text and into SetCoinType, which
            // picks the coin or kill-coin display.
            price = value;
            buyBtn.btn.SetText(price.ToString());
            if (isKillCoinIcon)
            {
                buyBtn.SetCoinType(UIStoreBuyBtnType.KillCoin, price.ToString());
            }
            else
            {
                buyBtn.SetCoinType(UIStoreBuyBtnType.Coin, price.ToString());
            }
        }

        /// <summary>
        /// Red marks an unaffordable price: with price 30, coin 29 gives red and coin 30 gives
        /// white, since an equal amount can pay.
        /// </summary>
        public void SetSellStatus(int coin)
        {
            if (price > coin)
            {
                buyBtn.btn.SetTextColor(Color.red);
            }
            else
            {
                buyBtn.btn.SetTextColor(Color.white);
            }
        }

        public Vector3 GetCardItemPosition()
        {
            return cardItem.transform.position;
        }
    }
}
