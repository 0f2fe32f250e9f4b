/*
 * Drives the deck screen over card lists from the card controller and from the card and item
 * databases. Callers yield the coroutine entry points (Play..., PlayCollection...), while the
 * Show... methods start the same work through ShowProcess and pass the picked cards to a callback.
 * Every path ends in PlayProcess, which fills pooled card items, fades in and waits while
 * isPlaying is true. The card, confirm and exit callbacks set selectingItem, isConfirmed and
 * isPlaying, and the loop reads them. A confirmed pick goes through DoModeAction, and only an
 * applied action adds the card to selectedCards and closes the screen.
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
    /// The deck screen: shows a list of cards to read, or to pick one from for an action
    /// (remove, swap colour, level up, upgrade, clone, select). The action is carried out here
    /// before the picked card is handed back.
    /// </summary>
    public class UIDeckController : UIDeckScreenBase
    {
        #region Fields
        [SerializeField] private TextMeshProUGUI hintText;
        [SerializeField] private ObjectPool cardItemPool;
        [SerializeField] private UIButton confirmBtn;
        [SerializeField] private CanvasGroup confirmCanvasGroup;
        [SerializeField] private UIButton exitBtn;

        private UILevelupCardController uiLvupCardCtrl;
        private UIPlayCardGotoController uiPlayCardGotoCtrl;

        /// <summary>
        /// Pooled items now on screen; FreeCards clears and recycles them.
        /// </summary>
        private List<UICardItem> usingItems = new List<UICardItem>();
        /// <summary>
        /// Read by the click handler, DoModeAction, UpdateConfirmBtn and the confirm label; set at
        /// the start of each PlayProcess.
        /// </summary>
        private UIDeckMode mode = UIDeckMode.Read;
        /// <summary>
        /// Set only by the two upgrade Show methods and cleared when PlayProcess ends; CanPay skips
        /// the coin check while it is null.
        /// </summary>
        private ArenaInfo usingArenaInfo;
        /// <summary>
        /// The highlighted item; null means nothing is picked and the confirm button is hidden.
        /// </summary>
        private UICardItem selectingItem;
        /// <summary>
        /// Gates OnExitClick; the NoExit and SelectCard paths set it to false, so the player must
        /// pick a card.
        /// </summary>
        private bool isCanExit;
        /// <summary>
        /// Tells confirm apart from exit once isPlaying drops, since both of them end the inner
        /// wait.
        /// </summary>
        private bool isConfirmed;
        #endregion

        #region Init
        public void Init(UIRootController uiRootCtrl)
        {
            // The screen base is set up before the level-up and card-goto controllers are taken
            // from the root controller.
            InitScreen(uiRootCtrl);
            this.uiLvupCardCtrl = uiRootCtrl.uiLvupCardCtrl;
            this.uiPlayCardGotoCtrl = uiRootCtrl.uiPlayCardGotoCtrl;

            this.confirmBtn.SetCallback(OnConfirmClick);
            this.exitBtn.SetCallback(OnExitClick);
        }

        public void FreeOnGamePlay()
        {
            // GetHeroEquipments reads gamePlayCtrl, so the upgrade screens need a game play
            // controller set again after this call.
            this.gamePlayCtrl = null;
            this.usingArenaInfo = null;
        }
        #endregion

        #region Play (coroutines)
        /// <summary>
        /// Shows the cards and waits for the player. In a picking mode the picked card gets the
        /// action of the mode and is added to selectedCards (may be null). isCanExit lets the
        /// player leave without picking.
        /// </summary>
        public IEnumerator Play(string title, string subTitle, string hint, UIDeckMode mode, List<Card> cards, List<Card> selectedCards, bool isCanExit)
        {
            // No number environment is passed, so the card numbers are drawn without one.
            yield return PlayProcess(title, subTitle, hint, mode, cards, selectedCards, isCanExit, null);
        }

        public IEnumerator PlaySelectCard(List<Card> cards, string title, CardNumberEnvironment env, List<Card> selectedCards)
        {
            string subTitle = GetLocString(StringDB_UI_Keys.UIDeck_SelectCardTitle);
            // Exit is off, and the environment is passed on so each card's main number is drawn
            // for that arena and owner.
            yield return PlayProcess(title, subTitle, string.Empty, UIDeckMode.SelectCard, cards, selectedCards, false, env);
        }

        public IEnumerator PlayRemoveCard(List<Card> selectedCards)
        {
            yield return PlayMode(UIDeckMode.RemoveCard, GetCardCtrl().GetDeckCards(), selectedCards, true);
        }

        public IEnumerator PlayRemoveCardNoExit()
        {
            // The NoExit variants pass no result list and forbid exit, so the pick is applied but
            // never reported back.
            yield return PlayMode(UIDeckMode.RemoveCard, GetCardCtrl().GetDeckCards(), null, false);
        }

        public IEnumerator PlaySwapCard(List<Card> selectedCards)
        {
            // Only cards coloured Left or Right are offered; with none, PlayProcess skips the
            // screen.
            yield return PlayMode(UIDeckMode.SwapCard, GetSwappableCards(), selectedCards, true);
        }

        public IEnumerator PlayLevelupCard(List<Card> selectedCards)
        {
            yield return PlayMode(UIDeckMode.LevelupCard, GetCardCtrl().GetNotLevelupCardsFromDeck(), selectedCards, true);
        }

        public IEnumerator PlayLevelupCardNoExit()
        {
            yield return PlayMode(UIDeckMode.LevelupCard, GetCardCtrl().GetNotLevelupCardsFromDeck(), null, false);
        }

        public IEnumerator PlayCloneCardNoExit()
        {
            yield return PlayMode(UIDeckMode.CloneCard, GetCardCtrl().GetDeckCards(), null, false);
        }

        private IEnumerator PlayMode(UIDeckMode mode, List<Card> cards, List<Card> selectedCards, bool isCanExit)
        {
            string title;
            string subTitle;
            GetModeTitles(mode, out title, out subTitle);
            yield return PlayProcess(title, subTitle, string.Empty, mode, cards, selectedCards, isCanExit, null);
        }

        private void GetModeTitles(UIDeckMode mode, out string title, out string subTitle)
        {
            switch (mode)
            {
                case UIDeckMode.RemoveCard:
                    title = GetLocString(StringDB_UI_Keys.UIDeck_RemoveCardsTitle);
                    subTitle = GetLocString(StringDB_UI_Keys.UIDeck_RemoveCardsSubTitle);
                    break;
                case UIDeckMode.SwapCard:
                    title = GetLocString(StringDB_UI_Keys.UIDeck_SwapCardsTitle);
                    subTitle = GetLocString(StringDB_UI_Keys.UIDeck_SwapCardsSubTitle);
                    break;
                case UIDeckMode.LevelupCard:
                    title = GetLocString(StringDB_UI_Keys.UIDeck_LevelupCardsTitle);
                    subTitle = GetLocString(StringDB_UI_Keys.UIDeck_LevelupCardsSubTitle);
                    break;
                case UIDeckMode.UpgradeEquipment:
                    title = GetLocString(StringDB_UI_Keys.UIDeck_UpgradeEquipmentTitle);
                    subTitle = GetLocString(StringDB_UI_Keys.UIDeck_UpgradeEquipmentSubTitle);
                    break;
                case UIDeckMode.UpgradeIncrease:
                    title = GetLocString(StringDB_UI_Keys.UIDeck_UpgradeIncreaseTitle);
                    subTitle = GetLocString(StringDB_UI_Keys.UIDeck_UpgradeIncreaseSubTitle);
                    break;
                case UIDeckMode.CloneCard:
                    title = GetLocString(StringDB_UI_Keys.UIDeck_CloneCardsTitle);
                    subTitle = GetLocString(StringDB_UI_Keys.UIDeck_CloneCardsSubTitle);
                    break;
                default:
                    title = GetLocString(StringDB_UI_Keys.UIDeck_Deck);
                    subTitle = GetLocString(StringDB_UI_Keys.UIDeck_DeckSub);
                    break;
            }
        }
        #endregion

        #region Collections (main menu)
        public IEnumerator PlayCollectionCard()
        {
            MainController mainCtrl = MainController.instance;
            List<CardData> unlocked = new List<CardData>();
            // The total counts every database entry, including null ones that IsUnlocked rejects.
            List<CardData> all = mainCtrl.cardDB.GetAllDatas();
            foreach (CardData data in all)
            {
                if (IsUnlocked(data))
                {
                    unlocked.Add(data);
                }
            }
            yield return PlayCollection(StringDB_UI_Keys.UIDeck_CollectionCards, unlocked, all.Count);
        }

        public IEnumerator PlayCollectionEquipemnt()
        {
            yield return PlayCollectionOfItems(StringDB_UI_Keys.UIDeck_CollectionEquipment, CardType.Equipment);
        }

        public IEnumerator PlayCollectionItem()
        {
            yield return PlayCollectionOfItems(StringDB_UI_Keys.UIDeck_CollectionItem, CardType.Item);
        }

        public IEnumerator PlayCollectionTrinket()
        {
            yield return PlayCollectionOfItems(StringDB_UI_Keys.UIDeck_CollectionTrinket, CardType.Trinket);
        }

        private IEnumerator PlayCollectionOfItems(string titleKey, CardType cardType)
        {
            List<CardData> unlocked = new List<CardData>();
            // Same as the card collection, but over one item type of the item database.
            List<CardData> all = MainController.instance.itemDB.GetAllDatas(cardType);
            foreach (CardData data in all)
            {
                if (IsUnlocked(data))
                {
                    unlocked.Add(data);
                }
            }
            yield return PlayCollection(titleKey, unlocked, all.Count);
        }

        /// <summary>
        /// Cards that need no unlock, and the locked ones the player has unlocked.
        /// </summary>
        private bool IsUnlocked(CardData data)
        {
            if (data == null)
            {
                return false;
            }
            // A card counts as unlocked if it has no lock flag, or if it is locked and the
            // player's unlock record holds it.
            return !data._isLock || MainController.instance.unlockedInfo.IsUnlocked(data);
        }

        /// <summary>
        /// Only unlocked cards are shown; the subtitle counts them against the total.
        /// </summary>
        private IEnumerator PlayCollection(string titleKey, List<CardData> unlockedDatas, int totalCount)
        {
            List<Card> cards = new List<Card>();
            foreach (CardData data in unlockedDatas)
            {
                // Fresh Card instances are built from the data and sorted, so the collection never
                // shows live deck cards.
                cards.Add(new Card(data));
            }
            cards.Sort(Card.CompareInDeck);

            string title = GetLocString(titleKey);
            string subTitle = string.Format(GetLocString(StringDB_UI_Keys.UIDeck_CollectionSubTotal), cards.Count, totalCount);
            // Example: 30 unlocked of 40 puts 30 and 40 into the subtitle format, and because 30 <
            // 40 the lock hint is shown.
            string hint = cards.Count < totalCount ? GetLocString(StringDB_UI_Keys.UIDeck_CollectionSubLock) : string.Empty;
            // Read mode with exit allowed and no result list: the player can only browse.
            yield return PlayProcess(title, subTitle, hint, UIDeckMode.Read, cards, null, true, null);
        }
        #endregion

        #region Show (callbacks)
        public void ShowOwnCards(Action<List<Card>> onEnd)
        {
            List<Card> cards = GetCardCtrl().GetDeckCards();
            cards.Sort(Card.CompareInDeck);
            ShowRead(StringDB_UI_Keys.UIDeck_Deck, StringDB_UI_Keys.UIDeck_DeckSub, cards, onEnd);
        }

        public void ShowFightingCards(Action<List<Card>> onEnd)
        {
            List<Card> cards = GetCardCtrl().GetTotalFightingCards(true);
            cards.Sort(Card.CompareInDeck);
            ShowRead(StringDB_UI_Keys.UIDeck_DeckInFighting, StringDB_UI_Keys.UIDeck_DeckInFightingSub, cards, onEnd);
        }

        /// <summary>
        /// The draw pile is shown sorted, so its order is not given away.
        /// </summary>
        public void ShowDrawPile(Action<List<Card>> onEnd)
        {
            List<Card> cards = GetCardCtrl().GetDrawPile();
            cards.Sort(Card.CompareInDeck);
            ShowRead(StringDB_UI_Keys.UIDeck_DrawPile, StringDB_UI_Keys.UIDeck_DrawPileSub, cards, onEnd);
        }

        public void ShowDiscardPile(Action<List<Card>> onEnd)
        {
            // The discard and exhaust piles are shown in the order the card controller returns
            // them, unsorted.
            ShowRead(StringDB_UI_Keys.UIDeck_DiscardPile, StringDB_UI_Keys.UIDeck_DiscardPileSub, GetCardCtrl().GetDiscardPile(), onEnd);
        }

        public void ShowExhaustPile(Action<List<Card>> onEnd)
        {
            ShowRead(StringDB_UI_Keys.UIDeck_ExhaustPile, StringDB_UI_Keys.UIDeck_ExhaustPileSub, GetCardCtrl().GetExhaustPile(), onEnd);
        }

        public void ShowRemoveCard(Action<List<Card>> onEnd)
        {
            ShowMode(UIDeckMode.RemoveCard, GetCardCtrl().GetDeckCards(), onEnd);
        }

        public void ShowSwapCard(Action<List<Card>> onEnd)
        {
            ShowMode(UIDeckMode.SwapCard, GetSwappableCards(), onEnd);
        }

        /// <summary>
        /// The hero's equipment; the store charges for the upgrade afterwards.
        /// </summary>
        public void ShowUpgradeEquipemnt(ArenaInfo arenaInfo, Action<List<Card>> onEnd)
        {
            // Kept for the price checks in CanPay and for the upgrade view, and cleared again when
            // PlayProcess ends.
            this.usingArenaInfo = arenaInfo;
            ShowMode(UIDeckMode.UpgradeEquipment, GetHeroEquipments(false), onEnd);
        }

        /// <summary>
        /// The hero's equipment that has a power (increase) to upgrade.
        /// </summary>
        public void ShowUpgradeIncrease(ArenaInfo arenaInfo, Action<List<Card>> onEnd)
        {
            this.usingArenaInfo = arenaInfo;
            // The equipment list is filtered to cards whose data shows an increase.
            ShowMode(UIDeckMode.UpgradeIncrease, GetHeroEquipments(true), onEnd);
        }

        private void ShowRead(string titleKey, string subTitleKey, List<Card> cards, Action<List<Card>> onEnd)
        {
            IEnumerator process = PlayProcess(GetLocString(titleKey), GetLocString(subTitleKey), string.Empty, UIDeckMode.Read, cards, null, true, null);
            // Read mode picks nothing, so onEnd gets a new empty list.
            StartScreen(process, new List<Card>(), onEnd);
        }

        private void ShowMode(UIDeckMode mode, List<Card> cards, Action<List<Card>> onEnd)
        {
            // PlayProcess fills this same list, and onEnd receives it after the screen closes; it
            // stays empty if the player leaves.
            List<Card> selectedCards = new List<Card>();
            StartScreen(PlayMode(mode, cards, selectedCards, true), selectedCards, onEnd);
        }

        private void StartScreen(IEnumerator process, List<Card> selectedCards, Action<List<Card>> onEnd)
        {
            // The lambda runs after the process has ended, and the ?. lets onEnd be null.
            StartCoroutine(ShowProcess(process, () => onEnd?.Invoke(selectedCards)));
        }
        #endregion

        #region Process
        private IEnumerator PlayProcess(string title, string subTitle, string hint, UIDeckMode mode, List<Card> cards, List<Card> selectedCards,
            bool isCanExit, CardNumberEnvironment env)
        {
            // Nothing to pick from: a screen that cannot be left would never end.
            if (mode != UIDeckMode.Read && (cards == null || cards.Count <= 0))
            {
                Debug.Log("[UIDeckController] Play skipped, no card for mode " + mode.ToString());
                yield break;
            }

            // If the screen cannot be opened, the process ends before any of the screen's state is
            // changed.
            if (!TryOpen())
            {
                yield break;
            }
            // These must be set before ShowCards and the callbacks run, because both read mode and
            // selectingItem.
            this.mode = mode;
            this.isCanExit = isCanExit;
            this.selectingItem = null;

            this.titleText.text = title;
            this.subTitleText.text = subTitle;
            this.hintText.text = hint;
            this.exitBtn.gameObject.SetActive(isCanExit);
            this.confirmBtn.SetText(GetConfirmText(mode));
            // With selectingItem just cleared, this hides the confirm button until a card is
            // picked.
            UpdateConfirmBtn();

            ShowCards(cards, env);
            yield return FadeInScreen();

            bool isDone = false;
            while (!isDone)
            {
                // Both flags are reset on every pass, so a confirm whose action was refused cannot
                // end the next pass.
                this.isPlaying = true;
                this.isConfirmed = false;
                while (this.isPlaying)
                {
                    yield return null;
                }

                // Exit leaves isConfirmed false, so the screen closes without an action and
                // selectedCards stays unchanged.
                if (!this.isConfirmed || this.selectingItem == null)
                {
                    break;
                }

                Card card = this.selectingItem.GetCard();
                // Input stays off while the action's animation or dialog runs.
                this.rootCanvasGroup.DisableInteractable();
                this.uiKeywordCtrl.Hide();

                // A one-slot array carries the result back, because an iterator method cannot have
                // out or ref parameters.
                bool[] isApplied = new bool[1];
                yield return DoModeAction(card, isApplied);
                if (isApplied[0])
                {
                    if (selectedCards != null)
                    {
                        // For CloneCard this is the picked original, not the new copy.
                        selectedCards.Add(card);
                    }
                    isDone = true;
                }
                else
                {
                    // After a refused action the pick is kept highlighted and the loop waits
                    // again, so the player can confirm, pick another card or leave.
                    this.rootCanvasGroup.EnableInteractable();
                }
            }

            yield return FadeOutScreen();
            FreeCards();
            // The arena info is dropped so a later screen does not price upgrades against this
            // arena.
            this.usingArenaInfo = null;
        }

        /// <summary>
        /// Carries out the mode on the picked card; isApplied[0] tells whether it was done (a
        /// cancelled level-up or an upgrade that cannot be paid goes back to the list).
        /// </summary>
        private IEnumerator DoModeAction(Card card, bool[] isApplied)
        {
            // The default is applied, so Remove, Swap and Clone always succeed, and SelectCard,
            // which has no case, just hands the pick back.
            isApplied[0] = true;
            switch (this.mode)
            {
                case UIDeckMode.RemoveCard:
                    // The goto animation plays first, and the card is removed from the deck only
                    // after it.
                    yield return this.uiPlayCardGotoCtrl.Play(UIPlayCardGotoMode.RemoveCard, card);
                    GetCardCtrl().RemoveCardsFromDeck(card);
                    break;
                case UIDeckMode.SwapCard:
                    yield return this.uiPlayCardGotoCtrl.Play(UIPlayCardGotoMode.SwapCard, card);
                    card.SwapCardColor();
                    break;
                case UIDeckMode.CloneCard:
                    {
                        Card newCard = GetCardCtrl().CreateNewCard(card.data, card);
                        yield return this.uiPlayCardGotoCtrl.Play(UIPlayCardGotoMode.GetNewCard, newCard);
                        GetCardCtrl().AddCardsToDeck(newCard);
                        break;
                    }
                case UIDeckMode.LevelupCard:
                    yield return this.uiLvupCardCtrl.PlayLevelupCard(card, UILevelupCardController.UILevelupMode.LevelupCard);
                    // The level-up dialog's result decides whether the card is levelled and
                    // whether the screen closes.
                    isApplied[0] = this.uiLvupCardCtrl.GetResult();
                    if (isApplied[0])
                    {
                        card.LevelupCard();
                    }
                    break;
                case UIDeckMode.UpgradeEquipment:
                    // The price is checked before the upgrade dialog opens; if the player can't
                    // pay, the dialog is never shown.
                    if (!CanPay(card.GetPriceOfUpgradeEquipment(this.usingArenaInfo, false)))
                    {
                        isApplied[0] = false;
                        break;
                    }
                    yield return this.uiLvupCardCtrl.PlayUpgradeEquipement(card, this.usingArenaInfo);
                    isApplied[0] = this.uiLvupCardCtrl.GetResult();
                    if (isApplied[0])
                    {
                        card.UpgradeEquipment();
                    }
                    break;
                case UIDeckMode.UpgradeIncrease:
                    if (!CanPay(card.GetPriceOfUpgradeIncrease(this.usingArenaInfo, false)))
                    {
                        isApplied[0] = false;
                        break;
                    }
                    yield return this.uiLvupCardCtrl.PlayUpgradeIncrease(card, this.usingArenaInfo);
                    isApplied[0] = this.uiLvupCardCtrl.GetResult();
                    if (isApplied[0])
                    {
                        card.UpgradeIncrease();
                    }
                    break;
            }
        }

        private bool CanPay(int price)
        {
            // A null arena info skips the check. Otherwise, for example, 50 coins against a price
            // of 60 plays the error sound, shows the not-enough-money text at the picked item and
            // returns false.
            if (this.usingArenaInfo == null || this.usingArenaInfo.coinAmount >= price)
            {
                return true;
            }

            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
            this.uiEffectCtrl.ShowTextEffect(this.selectingItem.GetEffTextPos(), GetLocString(StringDB_UI_Keys.UI_NotEnoughMoney));
            return false;
        }

        private string GetConfirmText(UIDeckMode mode)
        {
            switch (mode)
            {
                // Only Remove and Swap have their own label; every other mode uses the generic
                // confirm text.
                case UIDeckMode.RemoveCard:
                    return GetLocString(StringDB_UI_Keys.UIDeck_ConfirmBtn_Remove);
                case UIDeckMode.SwapCard:
                    return GetLocString(StringDB_UI_Keys.UIDeck_ConfirmBtn_Swap);
                default:
                    return GetLocString(StringDB_UI_Keys.UI_Confirm);
            }
        }
        #endregion

        #region Cards
        private void ShowCards(List<Card> cards, CardNumberEnvironment env)
        {
            // The previous items are released first, so a null list ends with an empty screen.
            FreeCards();
            if (cards == null)
            {
                return;
            }

            ArenaInfo arenaInfo = env != null ? env.arenaInfo : null;
            CharacterBase owner = env != null ? env.owner : null;
            foreach (Card card in cards)
            {
                if (card == null)
                {
                    continue;
                }

                UICardItem item = this.cardItemPool.GetPoolObject<UICardItem>();
                // Moving each item to last sibling lays them out in list order; the resets below
                // clear state left over from the item's earlier use.
                item.transform.SetAsLastSibling();
                item.ResetAnchoredPostion();
                item.ResetDestroyAni();
                item.SetDeselect(true);
                item.HideLightBorder();
                item.HideHotkey();
                item.SetCard(card);
                item.ShowCard();
                item.UpdateCardVisual(card, false, false, arenaInfo, owner);
                if (env != null)
                {
                    // The environment's main number is applied over the normal visual only when an
                    // environment is given.
                    item.UpdateMainNumberByEnvironment(card, env);
                }
                item.SetCallbacks(OnCardEnter, OnCardExit, OnCardClick);
                item.EnableInteractable();
                this.usingItems.Add(item);
            }
        }

        private void FreeCards()
        {
            foreach (UICardItem item in this.usingItems)
            {
                // Callbacks are cleared before recycling, so reused items no longer call into this
                // screen.
                item.ClearAllCallbacks();
                item.FreeCard();
                item.HideLightBorder();
            }
            this.usingItems.Clear();
            this.cardItemPool.RecycleAllPoolObjects();
            this.selectingItem = null;
        }

        private List<Card> GetSwappableCards()
        {
            // Cards of any other attack colour are excluded from swapping.
            return GetCardCtrl().GetDeckCards().FindAll(o => o.attColor == CardAttackColor.Left || o.attColor == CardAttackColor.Right);
        }

        private List<Card> GetHeroEquipments(bool isOnlyWithIncrease)
        {
            CharacterBase hero = this.gamePlayCtrl.charaCtrl.GetHero();
            // With no hero the list is empty, and PlayProcess then skips the screen because the
            // mode is not Read.
            List<Card> cards = hero != null ? hero.GetEquipmentUniqueCards() : new List<Card>();
            if (isOnlyWithIncrease)
            {
                cards.RemoveAll(o => !o.data.IsShowIncrease());
            }
            return cards;
        }
        #endregion

        #region UI Callbacks
        /// <summary>
        /// Picks a card (a second click on it drops it again). Reading a card that can level up
        /// shows its level-up.
        /// </summary>
        private void OnCardClick(UICardItem item, PointerEventData eventData)
        {
            // Clicks are ignored while no pick is being awaited, such as during fades or a running
            // action.
            if (!this.isPlaying || item == null)
            {
                return;
            }

            Card card = item.GetCard();
            if (this.mode == UIDeckMode.Read)
            {
                // In Read mode nothing is picked; only cards that can level up react, by showing
                // their level-up preview.
                if (card != null && card.CanLevelup())
                {
                    this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
                    StartCoroutine(ReadLevelupProcess(card));
                }
                return;
            }

            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            // Clicking the picked item again drops it; any other item replaces the pick, and only
            // the picked item keeps its light border.
            this.selectingItem = this.selectingItem == item ? null : item;
            foreach (UICardItem usingItem in this.usingItems)
            {
                if (usingItem == this.selectingItem)
                {
                    usingItem.ShowLightBorder();
                }
                else
                {
                    usingItem.HideLightBorder();
                }
            }
            UpdateConfirmBtn();
        }

        private IEnumerator ReadLevelupProcess(Card card)
        {
            // The screen is made non-interactable while the preview runs, then turned back on.
            this.rootCanvasGroup.DisableInteractable();
            yield return this.uiLvupCardCtrl.PlayLevelupCard(card, UILevelupCardController.UILevelupMode.ReadLevelup);
            this.rootCanvasGroup.EnableInteractable();
        }

        private void UpdateConfirmBtn()
        {
            // The confirm button is hidden (alpha 0) and non-interactable in Read mode or when
            // nothing is picked.
            bool isShow = this.mode != UIDeckMode.Read && this.selectingItem != null;
            this.confirmCanvasGroup.alpha = isShow ? 1f : 0f;
            if (isShow)
            {
                this.confirmCanvasGroup.EnableInteractable();
            }
            else
            {
                this.confirmCanvasGroup.DisableInteractable();
            }
        }

        private void OnConfirmClick()
        {
            if (!this.isPlaying || this.selectingItem == null)
            {
                return;
            }

            // isConfirmed is set before isPlaying is cleared, so the loop sees a confirm when it
            // wakes.
            this.isConfirmed = true;
            this.isPlaying = false;
        }

        private void OnExitClick()
        {
            if (!this.isPlaying || !this.isCanExit)
            {
                return;
            }

            this.audioCtrl.PlaySFX(GameSFX.UIGeneral_Cancel);
            // Clearing the pick makes PlayProcess close the screen without running an action.
            this.selectingItem = null;
            this.isConfirmed = false;
            this.isPlaying = false;
        }
        #endregion
    }
}
