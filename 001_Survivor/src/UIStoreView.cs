/*
 * Store screen that a controller fills and drives. Init wires every button, equip slot, item-pack
 * slot, sale card and trinket slot to the controller's callbacks; it must run before End,
 * ShowFuncBtn or SetFuncBtnCallback, because it creates the callback array they use. Sale data
 * arrives as a card-to-price dictionary: non-trinket cards fill the sale slots in enumeration
 * order, and trinket cards fill trinket slots up to an unlock limit. Price colors are refreshed
 * against the player's coin amount, and function buttons are addressed by index with their click
 * actions swapped at run time.
 */
using DG.Tweening;
using DrabeVan;
using Sirenix.OdinInspector;
using Survivor;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using U2D = UnityEngine.U2D;

namespace Survivor
{
    public class UIStoreView : MonoBehaviour
    {
        /// <summary>
        /// Fades the whole view in Show and Hide and gates its input.
        /// </summary>
        [SerializeField] private CanvasGroup rootCanvasGroup;

        [SerializeField] private U2D.SpriteAtlas storeIconAtlas;

        [SerializeField] private TextMeshProUGUI title;

        [SerializeField] private Image clothImg;

        [SerializeField] private UIButton exitBtn;
        [SerializeField] public UIButton ownCardBtn;
        [SerializeField] private UICoinView coinView;
        [SerializeField] public UIHpBarView hpBarView;

        [SerializeField] public UIStoreEquipItem leftEquip;
        [SerializeField] public UIStoreEquipItem rightEquip;

        [SerializeField] public UIItemPackView itemPackView;

        [SerializeField] public UIButton refreshBtn;

        [SerializeField] public UIStoreBuyBtn refreshBuyBtn;

        [SerializeField] public UIUseItemView useItemBtn;

        [SerializeField] private UIStoreSellItem[] sellCardItems;

        [SerializeField] private UIStoreFunBtn[] functionBtns;
        /// <summary>
        /// Number of sale card slots, fixed by the serialized array.
        /// </summary>
        public int sellCardItemCount { get { return sellCardItems.Length; } }

        [SerializeField] private RectTransform sellTrinketPanel;
        [SerializeField] private UIStoreTrinketItem[] trinketItems;

        /// <summary>
        /// One action per function button, created in Init; the button lambdas read it at click
        /// time, so actions can be replaced or cleared without rewiring the buttons.
        /// </summary>
        private Action[] onBtnClickCallback;

        private void Awake()
        {
            // A new material copied from the rendered one is assigned, so the keyword toggles in
            // EnableLaunchCloth and DisableLauchCloth act on this image's own copy.
            var mat = new Material(clothImg.materialForRendering);
            clothImg.material = mat;
        }

        #region UI Common Function

        public void Init(Action onExitBtnClick, Action onOwnCardClick,
            UICardItem.OnItemPointCallback onSellItemClick,
            UICardItem.OnItemPointCallback onCardEnter, UICardItem.OnItemPointCallback onCardExit,
            Action<UIStoreSellItem> onBuyItemClick,
            UISmallCard.OnItemPointCallback onItemPackEnter, UISmallCard.OnItemPointCallback onItemPackExit,
            Action onRefreshClick, Action<GameObject> onRefreshEnter, Action<GameObject> onRefreshExit,
            UICardItem.OnItemPointCallback onEquipDown,
            UISmallCard.OnItemPointCallback onItemPackDown,
            Action<GameObject> onItemPackUnlockEnter, Action<GameObject> onItemPackUnlockExit,
            Action<int,UISmallItem> onItemPackUnlockClick,
            Action<GameObject> onTrinketUnlockEnter, Action<GameObject> onTrinketUnlockExit,
            Action<UIStoreTrinketItem> onBuyTrinketItemClick
            )
        {
            exitBtn.SetCallback(onExitBtnClick);
            ownCardBtn.SetCallback(onOwnCardClick);

            leftEquip.SetColor(GameColorData.instance.COLOR_CARD_LEFT);
            leftEquip.SetSlotScaleX(1);
            // Equip cards get enter, exit and pointer-down handlers but no click handler; the
            // right slot below is wired the same way and mirrored with -1.
            leftEquip.cardItem.SetCallbacks(onCardEnter, onCardExit, null, onEquipDown);
            leftEquip.cardItem.EnableInteractable();
            rightEquip.SetColor(GameColorData.instance.COLOR_CARD_RIGHT);
            rightEquip.SetSlotScaleX(-1);
            rightEquip.cardItem.SetCallbacks(onCardEnter, onCardExit, null, onEquipDown);
            rightEquip.cardItem.EnableInteractable();

            itemPackView.Init();
            itemPackView.SetCallbacks(onItemPackEnter, onItemPackExit, onItemPackDown);
            itemPackView.HideBorder();
            itemPackView.HideLightBorder();
            itemPackView.SetBorderCallbacks(null, null);

            for (int i = 0; i < itemPackView.smallItems.Length; i++)
            {
                // Copying the index and item per iteration gives each unlock lambda its own values
                // instead of the single shared loop variable.
                var index = i;
                var item = itemPackView.smallItems[index];
                item.unlockBtn.btn.SetCallback(() => { onItemPackUnlockClick(index, item); });
                item.lockedPanel.SetCallbacks(onItemPackUnlockEnter, onItemPackUnlockExit);
            }

            foreach (var sellCardItem in sellCardItems)
            {
                sellCardItem.Init(onSellItemClick, onCardEnter, onCardExit, onBuyItemClick);
            }

            for (var i = 0; i < trinketItems.Length; i++)
            {
                var trinketItem = trinketItems[i];
                trinketItem.Init(onSellItemClick, onCardEnter, onCardExit, onBuyTrinketItemClick);
                trinketItem.SetUnlockCallback(onTrinketUnlockEnter, onTrinketUnlockExit);
                // The first trinket slot gets the charm color; every other slot gets the plain
                // trinket color.
                if (i == 0) trinketItem.slot.color = GameColorData.instance.COLOR_SLOT_TRINKET_CHARM;
                else trinketItem.slot.color = GameColorData.instance.COLOR_SLOT_TRINKET;
            }

            onBtnClickCallback = new Action[functionBtns.Length];
            for (var i = 0; i < functionBtns.Length; i++)
            {
                var index = i;
                // The null check keeps a wired button inert until SetFuncBtnCallback supplies an
                // action, and again after End clears it.
                functionBtns[index].btn.SetCallback(() =>
                {
                    if (onBtnClickCallback[index] == null)
                        return;
                    onBtnClickCallback[index]();
                });
                // Each function button's buy button, and the refresh buy button after the loop,
                // start non-interactable.
                functionBtns[index].buyBtn.btn.DisableInteractable();
            }
            refreshBuyBtn.btn.DisableInteractable();

            refreshBtn.SetCallback(onRefreshClick);
            // The refresh button's object must carry a UIPointEnterExitHandler for its hover
            // callbacks.
            refreshBtn.GetComponent<UIPointEnterExitHandler>().SetCallbacks(onRefreshEnter, onRefreshExit);
        }

        /// <summary>
        /// Releases sale, trinket, equip and item-pack cards and drops every function-button
        /// action; the button lambdas stay wired, so clicks after End do nothing until new actions
        /// are set.
        /// </summary>
        public void End()
        {
            FreeAllSellItems();
            for (var i = 0; i < onBtnClickCallback.Length; i++)
            {
                onBtnClickCallback[i] = null;
            }

            leftEquip.cardItem.FreeCard();
            rightEquip.cardItem.FreeCard();
            itemPackView.FreeCards();
        }

        public void Show(float duration)
        {
            // Killing a running Hide fade first keeps its completion callback from deactivating
            // the object after it is shown again.
            rootCanvasGroup.DOKill();
            gameObject.SetActive(true);
            // Alpha restarts at 0 so every Show fades in from fully transparent over duration
            // seconds.
            rootCanvasGroup.alpha = 0;
            rootCanvasGroup.DOFade(1, duration);
        }

        public void Hide(float duration)
        {
            // The object is deactivated only once the fade finishes; input is not disabled during
            // the fade.
            rootCanvasGroup.DOFade(0, duration).OnComplete(() =>
            {
                gameObject.SetActive(false);
            });
        }

        public void EnableInteractable()
        {
            rootCanvasGroup.EnableInteractable();
        }

        public void DisableInteractable()
        {
            rootCanvasGroup.DisableInteractable();
        }

        public void SetOwnCardNumber(int count)
        {
            ownCardBtn.SetText(count.ToString());
        }

        public void SetCoinType(CoinType coinType)
        {
            coinView.SetIcon(coinType);
        }

        public void SetCoinNumber(int coin)
        {
            coinView.SetCoinNumber(coin);
        }

        public Vector3 GetCoinAmountPos()
        {
            return coinView.GetCoinAmountPos();
        }
        #endregion

        #region UI setting items

        /// <summary>
        /// Trinket items are also cleared of sold out, so the next fill treats every unlocked
        /// trinket slot as available.
        /// </summary>
        public void FreeAllSellItems()
        {
            foreach (var sellCardItem in sellCardItems)
            {
                sellCardItem.FreeCard();
            }

            foreach (var trinketItem in trinketItems)
            {
                trinketItem.item.FreeCard();
                trinketItem.item.ResetSoldOut();
            }
        }

        /// <summary>
        /// All sale slots are hidden first so that unused ones stay hidden; for example, 3
        /// non-trinket cards with 5 slots leave slots 3 and 4 inactive.
        /// </summary>
        public void ResetSellCardItems(Dictionary<Card, int> sellInfos, bool isKillCoin)
        {
            foreach (var sellCardItem in sellCardItems)
            {
                sellCardItem.gameObject.SetActive(false);
            }

            SetSellCardItems(sellInfos, isKillCoin);
        }

        /// <summary>
        /// j counts only non-trinket entries, so slots fill contiguously even when trinkets are
        /// interleaved in the dictionary.
        /// </summary>
        private void SetSellCardItems(Dictionary<Card, int> sellInfos, bool isKillCoin)
        {
            var items = sellCardItems;
            var j = 0;
            foreach (var sellInfo in sellInfos)
            {
                if (sellInfo.Key.data.cardType == CardType.Trinket)
                    continue;

                // Once j reaches the slot count, the remaining non-trinket cards are skipped.
                if (j >= items.Length)
                    continue;

                var item = items[j];
                j++;
                item.gameObject.SetActive(true);
                item.SetCard(sellInfo.Key);
                item.SetPrice(sellInfo.Value, isKillCoin);
                item.Show();
            }
        }

        /// <summary>
        /// Slots at index trinketLimit and above are locked and offer unlocking for unlockPrice;
        /// for example, with 3 slots and trinketLimit 1, slot 0 is unlocked and slots 1 and 2 are
        /// locked. Each item is hidden first and shown again only when unlocked.
        /// </summary>
        public void ResetTrinketItems(Dictionary<Card, int> sellInfos, bool isKillCoin, bool isForceReset, int trinketLimit, int unlockPrice)
        {
            for (int i = 0; i < trinketItems.Length; i++)
            {
                var trinketItem = trinketItems[i];
                trinketItem.HideItem();
                if(i >= trinketLimit)
                {
                    trinketItem.SetLocked();
                    trinketItem.EnableBuyBtn(unlockPrice, isKillCoin);
                }
                else
                {
                    trinketItem.SetUnlocked();
                    trinketItem.ShowItem();
                }
            }
            SetTrinketCardItems(sellInfos, isForceReset);
        }

        /// <summary>
        /// The j-th trinket entry maps to the j-th trinket slot, and j advances even when that slot
        /// is locked, so a locked slot consumes its card instead of passing it to a later slot.
        /// </summary>
        private void SetTrinketCardItems(Dictionary<Card, int> sellInfos, bool isForceReset)
        {
            var j = 0;
            foreach (var sellInfo in sellInfos)
            {
                if (sellInfo.Key.data.cardType != CardType.Trinket)
                    continue;

                if (j >= trinketItems.Length)
                    continue;

                var trinketItem = trinketItems[j];
                var item = trinketItem.item;
                j++;

                if (trinketItem.isLocked)
                    continue;

                // Without a forced reset a sold-out slot stays sold out and the new card is not
                // shown there; forcing clears the state first.
                if (isForceReset)
                    item.ResetSoldOut();
                if (item.isSoldOut)
                    continue;

                item.SetCard(sellInfo.Key);
                // Trinket prices always use the kill-coin display, whatever isKillCoin was passed
                // to ResetTrinketItems.
                item.SetPrice(sellInfo.Value, true);
                item.Show();
            }
        }

        public void ShowSellTrinketsPanel()
        {
            sellTrinketPanel.gameObject.SetActive(true);
        }

        public void HideSellTrinketsPanel()
        {
            sellTrinketPanel.gameObject.SetActive(false);
        }

        public void UpdateAllSellItemsStatus(int coinAmount)
        {
            foreach (var sellItem in sellCardItems)
            {
                sellItem.SetSellStatus(coinAmount);
            }

            // Sold-out trinkets are skipped so their sold-out display keeps its color; sale card
            // items are updated regardless.
            foreach (var trinketItem in trinketItems)
            {
                if(!trinketItem.item.isSoldOut)
                    trinketItem.item.SetSellStatus(coinAmount);
            }
        }

        public void SetTitle(string textStr)
        {
            title.text = textStr;
        }

        public void SetEquipItems(Card leftCard, Card rightCard)
        {
            // Reference comparison: when one card fills both slots, the right slot gets true as
            // isSecHand. Two nulls also compare equal, but then the right slot just hides.
            var isSamePos = leftCard == rightCard;

            leftEquip.SetCardAndUpdateVisual(leftCard, false);
            rightEquip.SetCardAndUpdateVisual(rightCard, false, isSamePos);
        }

        /// <summary>
        /// Every item-pack unlock button shows the same kill-coin price, in red when it exceeds
        /// coin, for example price 50 with coin 40.
        /// </summary>
        public void UpdateItemPackUnlockedPrice(int coin, int price)
        {
            var items = itemPackView.smallItems;
            foreach (var item in items)
            {
                var btn = item.unlockBtn;
                btn.SetCoinType(UIStoreBuyBtnType.KillCoin, price.ToString());
                if (price > coin)
                {
                    btn.btn.SetTextColor(Color.red);
                }
                else
                {
                    btn.btn.SetTextColor(Color.white);
                }
            }
        }

        public void UpdateRefreshPriceAndInteractable(int coinAmount,int price, bool isUseKillCoin)
        {
            if (isUseKillCoin)
            {
                refreshBuyBtn.SetCoinType(UIStoreBuyBtnType.KillCoin, price.ToString());
            }
            else
            {
                refreshBuyBtn.SetCoinType(UIStoreBuyBtnType.Coin, price.ToString());
            }

            // Equal amounts show white; only a smaller coin amount turns the price red.
            if (coinAmount < price)
            {
                refreshBuyBtn.btn.SetTextColor(Color.red);
            }
            else
            {
                refreshBuyBtn.btn.SetTextColor(Color.white);
            }
        }


        public void DisableLauchCloth()
        {
            clothImg.materialForRendering.DisableKeyword("HSV_ON");
        }

        public void EnableLaunchCloth()
        {
            clothImg.materialForRendering.EnableKeyword("HSV_ON");
        }

        public void HideAllFuncBtns()
        {
            for (int i = 0; i < functionBtns.Length; i++)
            {
                functionBtns[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The bound is the callback array that Init sizes to the function button count, so this
        /// fails before Init has run.
        /// </summary>
        public void ShowFuncBtn(int idx)
        {
            if (idx < 0 || idx >= onBtnClickCallback.Length)
            {
                Debug.LogError($"[UIStoreView] ShowFuncBtn fail, index: {idx}");
                return;
            }
            functionBtns[idx].gameObject.SetActive(true);
        }

        public void SetFuncBtnCallback(int idx, Action callback)
        {
            if (idx < 0 || idx >= onBtnClickCallback.Length)
            {
                Debug.LogError($"[UIStoreView] SetFuncBtnCallback fail, index: {idx}");
                return;
            }
            // Replaces any earlier action; null leaves the button inert on click.
            onBtnClickCallback[idx] = callback;
        }

        public void SetFuncBtnText(int idx, string text)
        {
            if (idx < 0 || idx >= functionBtns.Length)
            {
                Debug.LogError($"[UIStoreView] SetFuncBtnText fail, index: {idx}");
                return;
            }
            functionBtns[idx].btn.SetText(text);
        }

        public void SetFuncBtnIcon(int idx, UIStoreFunctions func)
        {
            if (idx < 0 || idx >= functionBtns.Length)
            {
                Debug.LogError($"[UIStoreView] SetFuncBtnIcon fail, index: {idx}");
                return;
            }
            // The sprite is looked up in the atlas by the enum member's name, and the icon is then
            // resized to the sprite's native size.
            var sprite = storeIconAtlas.GetSprite(func.ToString());
            functionBtns[idx].btn.SetIcon(sprite);
            functionBtns[idx].btn.icon.SetNativeSize();
        }

        public void SetFuncBtnPrice(int idx, int price, int coinAmount)
        {
            if (idx < 0 || idx >= functionBtns.Length)
            {
                Debug.LogError($"[UIStoreView] SetFuncBtnPrice fail, index: {idx}");
                return;
            }
            var btn = functionBtns[idx];

            // The price is stored on the button component and shown as text, in red when
            // coinAmount is below it.
            btn.price = price;
            btn.priceTxt.text = price.ToString();
            if (coinAmount < price)
            {
                btn.priceTxt.color = Color.red;
            }
            else
            {
                btn.priceTxt.color = Color.white;
            }
        }

        public void SetFuncBtnSellout(int idx, string selloutStr)
        {
            if (idx < 0 || idx >= functionBtns.Length)
            {
                Debug.LogError($"[UIStoreView] SetFuncBtnSellout fail, index: {idx}");
                return;
            }
            var btn = functionBtns[idx];

            // Replaces the price text with the sold-out string but leaves the stored price
            // unchanged.
            btn.priceTxt.text = selloutStr;
            btn.priceTxt.color = Color.red;
        }

        /// <summary>
        /// Only deactivates each price panel; EnableFuncBtnPrice shows one again.
        /// </summary>
        public void HideAndDisableAllFuncBtnPrice()
        {
            foreach (var funcBtn in functionBtns)
            {
                funcBtn.pricePanel.SetActive(false);
            }
        }

        public void EnableFuncBtnPrice(int idx)
        {
            if (idx < 0 || idx >= functionBtns.Length)
            {
                Debug.LogError($"[UIStoreView] EnableFuncBtnPrice fail, index: {idx}");
                return;
            }
            functionBtns[idx].pricePanel.SetActive(true);
        }

        public Vector3 GetFuncBtnPos(int idx)
        {
            if (idx < 0 || idx >= functionBtns.Length)
            {
                Debug.LogError($"[UIStoreView] GetFuncBtnPos fail, index: {idx}");
                // An invalid index logs an error and yields Vector3.zero instead of a position.
                return Vector3.zero;
            }
            return functionBtns[idx].transform.position;
        }

        #endregion
    }




}
