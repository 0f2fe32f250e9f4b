/*
 * Runs the equipment screen as coroutines in which the player moves item cards between the hero's
 * two hands, the item pack, a row of offered cards and a recycle panel that turns cards into
 * coins. Every Play and Show entry leads into PlayProcess, which opens the screen, fills the
 * offered row, fades in and then waits until the confirm button clears isPlaying. Pointer
 * callbacks share one picked-up card in holdingCard and move it with PlaceToEquipment,
 * PlaceToItemPack or Recycle. Each move takes the card out of every place first and redraws
 * through RefreshView. Init must run once, and InitOnGamePlay must run before any screen is
 * played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DrabeVan;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Survivor
{
    /// <summary>
    /// The equipment screen: the hero's two hands, the item pack and a row of new cards (rewards,
    /// bought or lost items, trinkets). The player picks up a card and puts it in a hand, in the
    /// item pack, or on the recycle panel for coins. New cards left over when the screen closes
    /// are recycled.
    /// </summary>
    public class UIDeckEquipController : UIDeckScreenBase
    {
        #region Fields
        /// <summary>
        /// Label over the recycle panel, set by SetTitles; only the NewTrinket mode gives it a
        /// different text.
        /// </summary>
        [SerializeField] private TextMeshProUGUI recycleTitleText;
        [SerializeField] private UIEquipmentItem leftEquip;
        [SerializeField] private UIEquipmentItem rightEquip;
        [SerializeField] private UIItemPackView itemPackView;
        /// <summary>
        /// Fixed row of views for newCards: RefreshView fills the first newCards.Count of them and
        /// hides the rest, so cards beyond the row's length get no view but stay in newCards.
        /// </summary>
        [SerializeField] private UICardItem[] newCardItems;
        [SerializeField] private UIDeckArea recycleArea;
        [SerializeField] private UICoinView coinView;
        [SerializeField] private UIButton confirmBtn;

        /// <summary>
        /// Set at the start of each PlayProcess.
        /// </summary>
        private UIDeckEquipMode mode = UIDeckEquipMode.Equip;
        /// <summary>
        /// Offered cards not yet placed. TakeOut removes a card from this list as well as from the
        /// hands and the pack, and ReturnToNewCards skips duplicates, so a card is listed here at
        /// most once.
        /// </summary>
        private List<Card> newCards = new List<Card>();
        /// <summary>
        /// Picked-up card, or null when nothing is held; the place and recycle handlers act on it,
        /// and it is cleared after each move, on confirm, on opening and on closing.
        /// </summary>
        private Card holdingCard;
        #endregion

        #region Init
        public void Init(UIRootController uiRootCtrl)
        {
            InitScreen(uiRootCtrl);
            this.confirmBtn.SetCallback(OnConfirmClick);
            // Clicking and dropping on the recycle panel go to the same handler, so both sell the
            // held card.
            this.recycleArea.onClick = OnRecycleClick;
            this.recycleArea.onDrop = OnRecycleClick;

            this.leftEquip.SetColor(MainController.instance.gameColorData.COLOR_CARD_LEFT);
            this.leftEquip.SetSlotScaleX(1);
            this.leftEquip.HideIncreaseBtn();
            this.leftEquip.SetCallbacks(OnCardEnter, OnCardExit, null, OnEquipCardDown);
            this.leftEquip.SetBorderCallbacks(OnEquipBorderClick, null, null, null);

            this.rightEquip.SetColor(MainController.instance.gameColorData.COLOR_CARD_RIGHT);
            this.rightEquip.SetSlotScaleX(-1);
            this.rightEquip.HideIncreaseBtn();
            this.rightEquip.SetCallbacks(OnCardEnter, OnCardExit, null, OnEquipCardDown);
            this.rightEquip.SetBorderCallbacks(OnEquipBorderClick, null, null, null);

            this.itemPackView.Init();
            this.itemPackView.SetCallbacks(OnSmallCardEnter, OnSmallCardExit, OnSmallCardDown);
            this.itemPackView.SetBorderCallbacks(OnItemPackBorderClick, null);

            foreach (UICardItem item in this.newCardItems)
            {
                item.SetCallbacks(OnCardEnter, OnCardExit, OnNewCardClick);
            }
        }

        /// <summary>
        /// Clears the gameplay reference and the screen state; GetHero and GetCardCtrl need
        /// gamePlayCtrl, so InitOnGamePlay must run again before another screen is played.
        /// </summary>
        public void FreeOnGamePlay()
        {
            this.gamePlayCtrl = null;
            this.newCards.Clear();
            this.holdingCard = null;
        }
        #endregion

        #region Play (coroutines)
        /// <summary>
        /// Rearranges what the hero carries (from the player info panel).
        /// </summary>
        public IEnumerator PlayEquipMode()
        {
            // No cards are passed, so the screen opens with an empty offered row.
            yield return PlayProcess(UIDeckEquipMode.Equip, null);
        }

        /// <summary>
        /// Items and equipment given by a game event.
        /// </summary>
        public IEnumerator PlayGameEvent(List<CardData> cardDatas)
        {
            // CreateCards drops null entries; if none remain, PlayNewCards returns without opening
            // the screen.
            yield return PlayNewCards(UIDeckEquipMode.NewEquip, CreateCards(cardDatas));
        }

        public IEnumerator PlayGetMissionReward(List<Card> cards)
        {
            yield return PlayNewCards(UIDeckEquipMode.MissionReward, cards);
        }

        public IEnumerator PlayGetItemOnEndFightMode(List<Card> cards)
        {
            yield return PlayNewCards(UIDeckEquipMode.GetItemOnEndFight, cards);
        }

        /// <summary>
        /// New trinkets take a free trinket slot at once; those that find none are offered for
        /// recycling.
        /// </summary>
        public IEnumerator PlayGetTrinketRewardsOnComplateStage(List<CardData> trinketDatas)
        {
            List<Card> noSpaceCards = new List<Card>();
            // The slots are read from arenaInfo again for each trinket, so the check sees any
            // trinket that AddTrinkets added earlier in this loop.
            ArenaInfo arenaInfo = this.gamePlayCtrl.arenaInfo;
            if (trinketDatas != null)
            {
                foreach (CardData data in trinketDatas)
                {
                    if (data == null)
                    {
                        continue;
                    }

                    if (HasTrinketSpace(arenaInfo, data))
                    {
                        arenaInfo.AddTrinkets(data);
                    }
                    else
                    {
                        noSpaceCards.Add(new Card(data));
                    }
                }
            }

            // When every trinket found a slot, the list is empty and no screen opens.
            yield return PlayNewCards(UIDeckEquipMode.NewTrinket, noSpaceCards);
        }

        /// <summary>
        /// Cards of item pack slots that were taken away: put them somewhere or recycle them.
        /// </summary>
        public IEnumerator PlayLostItemPackMode(List<Card> lostCards)
        {
            yield return PlayNewCards(UIDeckEquipMode.LostItems, lostCards);
        }

        /// <summary>
        /// Screens that exist only to offer cards are skipped when there are none. A Show caller
        /// still gets onEnd, because ShowProcess calls it after this coroutine ends.
        /// </summary>
        private IEnumerator PlayNewCards(UIDeckEquipMode mode, List<Card> cards)
        {
            if (cards == null || cards.Count <= 0)
            {
                yield break;
            }
            yield return PlayProcess(mode, cards);
        }

        /// <summary>
        /// A null list gives an empty list, and each non-null data gets a new Card.
        /// </summary>
        private static List<Card> CreateCards(List<CardData> cardDatas)
        {
            List<Card> cards = new List<Card>();
            if (cardDatas == null)
            {
                return cards;
            }

            foreach (CardData data in cardDatas)
            {
                if (data != null)
                {
                    cards.Add(new Card(data));
                }
            }
            return cards;
        }

        /// <summary>
        /// Slot 0 is kept for the charm and slots 1 onward for other trinkets. Example: slots [X,
        /// null, Y] gives false for a charm and true for any other trinket; an empty array gives
        /// false for both.
        /// </summary>
        private static bool HasTrinketSpace(ArenaInfo arenaInfo, CardData data)
        {
            CardData[] slots = arenaInfo.trinketCardDatas;
            if (data.IsTrinketCharm())
            {
                return slots.Length > 0 && slots[0] == null;
            }

            for (int i = 1; i < slots.Length; i++)
            {
                if (slots[i] == null)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Show (callbacks)
        /// <summary>
        /// The store's sell function: recycle what the hero carries for coins.
        /// </summary>
        public void ShowSellCardsMode(Action onEnd)
        {
            // Opens with no offered cards, so the player can only rearrange carried cards or sell
            // them on the recycle panel. onEnd runs after the fade-out, or at once when TryOpen
            // refuses because a screen is already open.
            StartCoroutine(ShowProcess(PlayProcess(UIDeckEquipMode.SellCards, null), onEnd));
        }

        /// <summary>
        /// An item bought in the store.
        /// </summary>
        public void ShowNewEquipMode(List<CardData> cardDatas, Action onEnd)
        {
            StartCoroutine(ShowProcess(PlayNewCards(UIDeckEquipMode.NewEquip, CreateCards(cardDatas)), onEnd));
        }

        public void ShowLostItemPackMode(List<Card> lostCards, Action onEnd)
        {
            StartCoroutine(ShowProcess(PlayNewCards(UIDeckEquipMode.LostItems, lostCards), onEnd));
        }
        #endregion

        #region Process
        /// <summary>
        /// When TryOpen fails, this returns before any state is touched, so the screen that is
        /// already open keeps its cards and held card.
        /// </summary>
        private IEnumerator PlayProcess(UIDeckEquipMode mode, List<Card> cards)
        {
            if (!TryOpen())
            {
                yield break;
            }
            this.mode = mode;
            this.holdingCard = null;
            this.newCards.Clear();
            if (cards != null)
            {
                this.newCards.AddRange(cards);
            }

            // Titles and views are set before the fade, so the panel appears already filled.
            SetTitles(mode);
            RefreshView();
            yield return FadeInScreen();

            // Set only after the fade-in, and every handler checks it, so clicks during the fade
            // are ignored; OnConfirmClick clears it to end the loop below.
            this.isPlaying = true;
            while (this.isPlaying)
            {
                yield return null;
            }

            // Input is closed before the automatic recycling, so nothing can move during the
            // half-second message.
            this.rootCanvasGroup.DisableInteractable();
            this.uiKeywordCtrl.Hide();

            // New cards nobody took are recycled.
            if (this.newCards.Count > 0)
            {
                Vector3 msgPos = this.recycleArea.transform.position;
                // Recycle calls TakeOut, which removes the card from newCards, so the loop walks a
                // copy to avoid changing the list it iterates.
                foreach (Card card in new List<Card>(this.newCards))
                {
                    Recycle(card);
                }
                this.uiEffectCtrl.ShowTextEffect(msgPos, GetLocString(StringDB_UI_Keys.UIDeck_AutoRecycle));
                RefreshView();
                yield return new WaitForSeconds(0.5f);
            }

            yield return FadeOutScreen();
            this.holdingCard = null;
        }

        /// <summary>
        /// Equip mode and any mode not listed use the equip titles.
        /// </summary>
        private void SetTitles(UIDeckEquipMode mode)
        {
            string titleKey;
            string subTitleKey;
            string recycleKey = StringDB_UI_Keys.UIDeck_RecyclePanelTitle;
            switch (mode)
            {
                case UIDeckEquipMode.NewEquip:
                    titleKey = StringDB_UI_Keys.UIDeck_NewEquipTitle;
                    subTitleKey = StringDB_UI_Keys.UIDeck_NewEquipSubTitle;
                    break;
                case UIDeckEquipMode.SellCards:
                    titleKey = StringDB_UI_Keys.UIDeck_SellCardsTitle;
                    subTitleKey = StringDB_UI_Keys.UIDeck_SellCardsSubTitle;
                    break;
                case UIDeckEquipMode.GetItemOnEndFight:
                    titleKey = StringDB_UI_Keys.UIDeck_EndFightTitle;
                    subTitleKey = StringDB_UI_Keys.UIDeck_EndFightSubTitle;
                    break;
                case UIDeckEquipMode.NewTrinket:
                    titleKey = StringDB_UI_Keys.UIDeck_NewTrinketTitle;
                    subTitleKey = StringDB_UI_Keys.UIDeck_NewTrinketSubTitle;
                    recycleKey = StringDB_UI_Keys.UIDeck_NewTrinketRecyclePanelTitle;
                    break;
                case UIDeckEquipMode.LostItems:
                    titleKey = StringDB_UI_Keys.UIDeck_LostItemsTitle;
                    subTitleKey = StringDB_UI_Keys.UIDeck_LostItemsSubTitle;
                    break;
                case UIDeckEquipMode.MissionReward:
                    titleKey = StringDB_UI_Keys.UIDeck_MissionRewardTitle;
                    subTitleKey = StringDB_UI_Keys.UIDeck_MissionRewardSubTitle;
                    break;
                default:
                    titleKey = StringDB_UI_Keys.UIDeck_EquipTitle;
                    subTitleKey = StringDB_UI_Keys.UIDeck_EquipSubTitle;
                    break;
            }

            this.titleText.text = GetLocString(titleKey);
            this.subTitleText.text = GetLocString(subTitleKey);
            this.recycleTitleText.text = GetLocString(recycleKey);
        }
        #endregion

        #region Moving Cards
        private CharacterBase GetHero()
        {
            return this.gamePlayCtrl.charaCtrl.GetHero();
        }

        /// <summary>
        /// Picks up a card, or puts it down when it is picked again.
        /// </summary>
        private void Hold(Card card)
        {
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            // Picking the held card again puts it down; picking another card switches the hold. No
            // card is moved here.
            this.holdingCard = this.holdingCard == card ? null : card;
            RefreshView();
        }

        /// <summary>
        /// Puts the held card in a hand. The card it replaces takes the held card's old place
        /// (a swap); when that cannot be (two-handed cards, a new card) it goes to the new cards.
        /// A two-handed card takes both hands.
        /// </summary>
        private void PlaceToEquipment(CardAttackColor attColor)
        {
            Card card = this.holdingCard;
            // Nothing held, or a card that is not an item, only plays the error sound.
            if (card == null || !card.data.IsItem())
            {
                this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
                return;
            }

            CharacterBase hero = GetHero();
            CharacterEquipment dstEquip = hero.GetEquipment(attColor);
            // Dropping a card on the hand that already holds it does nothing and keeps it held.
            if (dstEquip == null || dstEquip.card == card)
            {
                return;
            }

            // The source place is found before TakeOut clears it. A two-handed card gets no source
            // hand, because both hands are emptied below anyway.
            ItemPackInfo srcPack = FindItemPackSlot(card);
            CharacterEquipment srcEquip = card.isRequireTwoHands ? null : FindEquipment(card);
            TakeOut(card);

            CharacterEquipment leftEquipment = hero.GetEquipment(CardAttackColor.Left);
            CharacterEquipment rightEquipment = hero.GetEquipment(CardAttackColor.Right);
            // When the held card or the target hand's card needs two hands, both hands are
            // emptied. ReturnToNewCards ignores null and duplicates, so a two-hander that fills
            // both hands is offered once. Example: placing a one-handed card on the left while a
            // two-hander fills both hands leaves the two-hander in the offered row and the right
            // hand empty.
            if (card.isRequireTwoHands || dstEquip.IsEquippingTwoHand())
            {
                // Both hands are cleared, and the cards they held are offered again.
                ReturnToNewCards(leftEquipment.card);
                ReturnToNewCards(rightEquipment.card);
                leftEquipment.FreeCard();
                rightEquipment.FreeCard();
            }
            else
            {
                // Swap: the card in the target hand goes to the held card's old place. Example: a
                // card from pack slot 2 placed on the left hand sends the left hand's card to slot
                // 2.
                Card replaced = dstEquip.card;
                dstEquip.FreeCard();
                PutToOldPlace(replaced, srcPack, srcEquip);
            }

            if (card.isRequireTwoHands)
            {
                // The same Card object is put in both hands; RefreshView recognises a two-hander
                // by leftCard == rightCard.
                leftEquipment.SetCard(card);
                rightEquipment.SetCard(card);
            }
            else
            {
                dstEquip.SetCard(card);
            }

            this.holdingCard = null;
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            RefreshView();
        }

        /// <summary>
        /// Puts the held card in an item pack slot; the card there takes the held card's old
        /// place, or goes to the new cards.
        /// </summary>
        private void PlaceToItemPack(int index)
        {
            Card card = this.holdingCard;
            List<ItemPackInfo> itemPack = GetCardCtrl().itemPack;
            // The index comes from the view; a negative or too large index, like a card that is
            // not an item, only plays the error sound.
            if (card == null || !card.data.IsItem() || index < 0 || index >= itemPack.Count)
            {
                this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
                return;
            }

            ItemPackInfo slot = itemPack[index];
            // Dropping a card on its own slot does nothing and keeps it held.
            if (slot.card == card)
            {
                return;
            }

            ItemPackInfo srcPack = FindItemPackSlot(card);
            CharacterEquipment srcEquip = card.isRequireTwoHands ? null : FindEquipment(card);
            TakeOut(card);

            Card replaced = slot.card;
            slot.card = card;
            // Example: slot 0 holds A and the held B came from slot 3; slot 0 now holds B, and A
            // goes to slot 3 if that slot is empty, otherwise to the offered row.
            PutToOldPlace(replaced, srcPack, srcEquip);

            this.holdingCard = null;
            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            RefreshView();
        }

        private ItemPackInfo FindItemPackSlot(Card card)
        {
            // Null slots are skipped; the result is null for a card that is not in the pack.
            return GetCardCtrl().itemPack.Find(o => o != null && o.card == card);
        }

        private CharacterEquipment FindEquipment(Card card)
        {
            // The left hand is checked first, so a two-hander in both hands is reported as the
            // left hand.
            CharacterBase hero = GetHero();
            CharacterEquipment leftEquipment = hero.GetEquipment(CardAttackColor.Left);
            if (leftEquipment != null && leftEquipment.card == card)
            {
                return leftEquipment;
            }
            CharacterEquipment rightEquipment = hero.GetEquipment(CardAttackColor.Right);
            if (rightEquipment != null && rightEquipment.card == card)
            {
                return rightEquipment;
            }
            return null;
        }

        /// <summary>
        /// Tries the old pack slot, then the old hand, then the offered row, and uses a slot or
        /// hand only while it is empty. A two-handed card is never put into a single hand.
        /// </summary>
        private void PutToOldPlace(Card replaced, ItemPackInfo srcPack, CharacterEquipment srcEquip)
        {
            if (replaced == null)
            {
                return;
            }

            if (srcPack != null && srcPack.card == null)
            {
                srcPack.card = replaced;
                return;
            }

            if (srcEquip != null && srcEquip.card == null && !replaced.isRequireTwoHands)
            {
                srcEquip.SetCard(replaced);
                return;
            }

            ReturnToNewCards(replaced);
        }

        /// <summary>
        /// Sells a card for its selling price.
        /// </summary>
        private void Recycle(Card card)
        {
            if (card == null)
            {
                return;
            }

            // Taken out first, so a sold card leaves whichever place it was in.
            TakeOut(card);
            // The number effect shows only when AddCoin returns a positive amount; the coin sound
            // plays in any case.
            int coin = this.gamePlayCtrl.arenaInfo.AddCoin(card.data.GetPrice(false));
            if (coin > 0)
            {
                this.uiEffectCtrl.ShowAddNumberEffect(this.coinView.GetCoinAmountPos(), coin);
            }
            this.audioCtrl.PlaySFX(GameSFX.CoinGet);
        }

        /// <summary>
        /// Takes a card out of wherever it is: the new cards, the hands or the item pack.
        /// </summary>
        private void TakeOut(Card card)
        {
            // List.Remove does nothing for a card that is not listed, so this can be called
            // whatever the card's place.
            this.newCards.Remove(card);
            GetHero().RemoveCardFromEquipment(card);
            GetCardCtrl().RemoveCardFromItemPacks(card);
        }

        private void ReturnToNewCards(Card card)
        {
            // Returned cards are added at the end, so they show as the last offered card.
            if (card != null && !this.newCards.Contains(card))
            {
                this.newCards.Add(card);
            }
        }
        #endregion

        #region View
        /// <summary>
        /// Redraws every part of the screen from the hero, the item pack, newCards and holdingCard;
        /// each move calls it after changing them.
        /// </summary>
        private void RefreshView()
        {
            CharacterBase hero = GetHero();
            Card leftCard = hero.GetEquipment(CardAttackColor.Left).card;
            Card rightCard = hero.GetEquipment(CardAttackColor.Right).card;
            this.leftEquip.SetCardAndUpdateVisual(leftCard, false);
            // The extra flag is true when one card fills both hands, as a two-hander does.
            this.rightEquip.SetCardAndUpdateVisual(rightCard, false, leftCard != null && leftCard == rightCard);
            UpdateEquipItem(this.leftEquip, leftCard);
            UpdateEquipItem(this.rightEquip, rightCard);

            this.itemPackView.UpdateItemPackView(GetCardCtrl().itemPack);
            this.itemPackView.HideLightBorder();
            // A negative index means the held card is not in the pack, so no slot is lit.
            int holdingIndex = this.itemPackView.GetIndex(this.holdingCard);
            if (holdingIndex >= 0)
            {
                this.itemPackView.smallItems[holdingIndex].smallCard.ShowLightBorder();
            }

            for (int i = 0; i < this.newCardItems.Length; i++)
            {
                UICardItem item = this.newCardItems[i];
                if (i >= this.newCards.Count)
                {
                    item.FreeCard();
                    item.gameObject.SetActive(false);
                    continue;
                }

                Card card = this.newCards[i];
                item.gameObject.SetActive(true);
                item.SetCard(card);
                item.ShowCard();
                item.UpdateCardVisual(card);
                item.EnableInteractable();
                if (card == this.holdingCard)
                {
                    item.ShowLightBorder();
                }
                else
                {
                    item.HideLightBorder();
                }
            }

            // The coin count is redrawn last, so it includes coins from any recycling just done.
            this.coinView.SetCoinNumber(this.gamePlayCtrl.arenaInfo.coinAmount);
        }

        /// <summary>
        /// While a card is held, the hands show a border to drop it on.
        /// </summary>
        private void UpdateEquipItem(UIEquipmentItem equipItem, Card card)
        {
            equipItem.EnableBorderInteractable();
            // Any held item shows the drop border on both hands, including the hand it already
            // sits in.
            if (this.holdingCard != null && this.holdingCard.data.IsItem())
            {
                equipItem.ShowBorder();
            }
            else
            {
                equipItem.HideBorder();
            }

            if (card == null)
            {
                return;
            }

            equipItem.EnableCardItemInteractable();
            if (card == this.holdingCard)
            {
                equipItem.cardItem.ShowLightBorder();
            }
            else
            {
                equipItem.HideLightBorder();
            }
        }
        #endregion

        #region UI Callbacks
        private void OnSmallCardEnter(UISmallCard item, PointerEventData eventData)
        {
            this.audioCtrl.PlaySFX(GameSFX.UICard_Enter);
            this.uiKeywordCtrl.ShowCard(item);
        }

        private void OnSmallCardExit(UISmallCard item, PointerEventData eventData)
        {
            this.uiKeywordCtrl.Hide();
        }

        private void OnNewCardClick(UICardItem item, PointerEventData eventData)
        {
            if (!this.isPlaying || item.GetCard() == null)
            {
                return;
            }
            Hold(item.GetCard());
        }

        private CardAttackColor GetEquipColor(UICardItem cardItem)
        {
            // Any card view other than the left one counts as the right hand.
            return cardItem == this.leftEquip.cardItem ? CardAttackColor.Left : CardAttackColor.Right;
        }

        /// <summary>
        /// On a hand card: with another card held it goes there, otherwise this card is picked
        /// up.
        /// </summary>
        private void OnEquipCardDown(UICardItem item, PointerEventData eventData)
        {
            if (!this.isPlaying)
            {
                return;
            }

            Card card = item.GetCard();
            // With a different card held, a click on a hand, empty or not, places the held card
            // there; clicking the held card itself puts it down through Hold.
            if (this.holdingCard != null && this.holdingCard != card)
            {
                PlaceToEquipment(GetEquipColor(item));
                return;
            }

            if (card != null)
            {
                Hold(card);
            }
        }

        private void OnEquipBorderClick(UICardItem item, PointerEventData eventData)
        {
            if (!this.isPlaying || this.holdingCard == null)
            {
                return;
            }
            PlaceToEquipment(GetEquipColor(item));
        }

        private void OnSmallCardDown(UISmallCard item, PointerEventData eventData)
        {
            if (!this.isPlaying)
            {
                return;
            }

            Card card = item.GetCard();
            if (this.holdingCard != null && this.holdingCard != card)
            {
                // The target index is the clicked card's position in the pack view.
                PlaceToItemPack(this.itemPackView.GetIndex(card));
                return;
            }

            if (card != null)
            {
                Hold(card);
            }
        }

        private void OnItemPackBorderClick(UISmallItem item, PointerEventData eventData)
        {
            if (!this.isPlaying || this.holdingCard == null)
            {
                return;
            }
            PlaceToItemPack(this.itemPackView.GetIndex(item));
        }

        private void OnRecycleClick()
        {
            // No mode check is made, so any held card can be sold, whether offered, in a hand or
            // in the pack.
            if (!this.isPlaying || this.holdingCard == null)
            {
                return;
            }

            Card card = this.holdingCard;
            // The hold is cleared before selling, so the redraw shows no card held.
            this.holdingCard = null;
            Recycle(card);
            RefreshView();
        }

        private void OnConfirmClick()
        {
            if (!this.isPlaying)
            {
                return;
            }

            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            this.holdingCard = null;
            // Ends the wait loop in PlayProcess; offered cards still in the row are then recycled.
            this.isPlaying = false;
        }
        #endregion
    }
}
