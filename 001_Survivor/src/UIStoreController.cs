/*
 * Runs a modal shop screen during a game run in three modes: card, item and launch. A show method
 * builds the offer list from the card or item controller and then starts the PlayStoreProcess
 * coroutine. That coroutine resets per-visit state, creates the view from a prefab on first use,
 * sets up the mode's buttons, and waits one frame at a time until an exit handler clears
 * isPlaying. Click callbacks registered with the view check funds with CanPayForPrice, spend
 * through CostCoin (coins, or kill coins when isUseKillCoin is set) and redraw through
 * UpdateAfterUIDeckBack. Usage counts are read from arenaInfo.keepInfo in InitMode and written
 * back in EndMode, and callers collect the visit's results with GetAndClearResultByProcess.
 * InitOnGamePlay must run before any store is shown, because nearly every path dereferences
 * gamePlayCtrl, cardCtrl and arenaInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Store를 플레이하는 컨트롤러입니다.
    /// </summary>
    public class UIStoreController : MonoBehaviour
    {
        /// <summary>
        /// CreateView instantiates this prefab once, as a child of this transform, and the
        /// resulting UIStoreView is reused on every later visit.
        /// </summary>
        [SerializeField]
        private GameObject viewPrefab;

        /// <summary>
        /// Upper bound on offered entries. In card mode it is passed as the requested count, and in
        /// item mode it is used to trim the returned list; the launch mode path does not apply it.
        /// </summary>
        private readonly int MAX_SELL_CNT = 6;

        #region Other Contrellers
        /// <summary>
        /// Init fills these from MainController and the root UI controller. They stay set across
        /// game plays, unlike the service references below, which FreeOnGamePlay clears.
        /// </summary>
        private AudioController audioCtrl = null;
        private UIRootController uiRootCtrl = null;
        private UIEffectController uiEffectCtrl = null;
        private UIDeckController uiDeckCtrl = null;
        private UIKeywordController uiKeywordCtrl = null;
        /// <summary>
        /// Stays null until the first store show, when CreateView instantiates the prefab and
        /// fetches this component.
        /// </summary>
        private UIStoreView view;
        #endregion

        #region Services
        /// <summary>
        /// Assigned by InitOnGamePlay and set back to null by FreeOnGamePlay.
        /// </summary>
        private GamePlayController gamePlayCtrl = null;
        private CardController cardCtrl = null;
        #endregion

        #region DataReferences

        private ArenaInfo arenaInfo = null;
        /// <summary>
        /// Maps each Card built for the current offer to its price in the active currency. The
        /// whole dictionary is replaced on every show and refresh. Keys are freshly created Card
        /// objects, so GetSellPrice only finds cards belonging to the offer that is on screen now.
        /// </summary>
        private Dictionary<Card, int> sellItemInfos = null;

        /// <summary>
        /// Offer cards already bought. OnBuyItemClick checks this list so that a second click on
        /// the same Card object is ignored.
        /// </summary>
        private List<Card> selloutItems = new List<Card>();
        /// <summary>
        /// Data of every purchase made this visit. The list is sent to analytics when the store
        /// closes, is counted as owned trinkets when a launch offer is built, and is handed to
        /// callers by GetAndClearResultByProcess.
        /// </summary>
        private List<CardData> buyedCards = new List<CardData>();

        /// <summary>
        /// Records of deck operations made this visit, filled by the deck UI callbacks. They are
        /// cleared when a store opens and drained by GetAndClearResultByProcess.
        /// </summary>
        private List<CardData> removedCards = new List<CardData>();
        private List<CardData> swappedCards = new List<CardData>();
        private List<CardData> upgradeEquipments = new List<CardData>();
        private List<CardData> upgradeIncreases = new List<CardData>();
        #endregion

        #region UIStore Mode DataReference

        /// <summary>
        /// Loop condition of PlayStoreProcess. It is set true only after the intro animation and
        /// any tutorial have finished, and it is set false by OnExitBtnClick, which ends the visit.
        /// OnSellItemClick ignores clicks while it is false.
        /// </summary>
        private bool isPlaying = false; //key
        /// <summary>
        /// Set true once the store becomes playable, and cleared by any purchase or slot unlock. In
        /// card and item modes, exiting asks for confirmation only while it is still true, that is,
        /// when nothing has been bought or unlocked.
        /// </summary>
        private bool isWarningExit = false;
        private UIStoreMode storeMode = UIStoreMode.Card;

        /// <summary>
        /// Added to the arena coin balance each time the card or item store is shown; the launch
        /// store does not add it.
        /// </summary>
        [SerializeField]
        public int testAddCoin = 333;
        /// <summary>
        /// Initial prices. InitMode overwrites the refresh, remove, swap and kill-coin refresh
        /// prices from arenaData. Nothing here reassigns the three unlock prices, so they keep
        /// these initializer values.
        /// </summary>
        private int priceRefreshCards = 75;
        private int priceRemoveCard = 100;
        private int priceSwapCard = 100;
        private int priceKillCoinRefreshCards = 1;
        private int priceUnlockFirstItemPack = 3;
        private int priceUnlockSecondItemPack = 6;
        private int priceUnlockTrinketSlot = 6;

        /// <summary>
        /// Each count scales a base price as base * (1 + count). The refresh count restarts at zero
        /// every visit. The remove, swap and upgrade counts are loaded from arenaInfo.keepInfo and
        /// saved back to it, so their prices keep rising across visits.
        /// </summary>
        private int refreshCardUsedCnt = 0;
        private int removeCardUsedCnt = 0;
        private int swapCardUsedCnt = 0;
        private int upgradeEquipmentUsedCnt = 0;
        private int upgradeIncreaseUsedCnt = 0;

        /// <summary>
        /// True only in launch mode. It selects kill-coin prices, payment and the refresh price.
        /// CanPayForPrice switches on storeMode instead, which agrees with this flag because
        /// PlayStoreProcess sets both together.
        /// </summary>
        private bool isUseKillCoin = false;
        /// <summary>
        /// Set when an item-pack slot or trinket slot is bought. It makes EndMode copy the new
        /// limits into UnlockedInfo and save them.
        /// </summary>
        private bool isUnlockedAnything = false;
        /// <summary>
        /// Number of unlocked trinket slots. InitMode loads it from MainController's unlockedInfo,
        /// and each slot purchase increases it by one.
        /// </summary>
        private int trinketLimit = 0;

        /// <summary>
        /// Slot numbers of the function buttons, shared between modes. Slot 0 is remove in card
        /// mode and upgrade equipment in item mode, slot 1 is swap or upgrade increase, and slot 2
        /// is sell in both modes.
        /// </summary>
        private readonly int removeFuncIndex = 0;
        private readonly int upgradeEquipmentFuncIndex = 0;
        private readonly int swapFuncIndex = 1;
        private readonly int sellFuncIndx = 2;
        private readonly int upgradeIncreaseFuncIndex = 1;

        /// <summary>
        /// The equipment or item-pack entry currently selected for use outside combat; the floating
        /// use button is placed at it. CancalConfirmedCard clears it.
        /// </summary>
        private IUIEquippable confirmedCard = null;
        /// <summary>
        /// Removal and swap are limited to one use per visit. Once one of these flags is set, the
        /// matching button shows the sold-out text and further clicks only show a message.
        /// </summary>
        private bool isUsedRemovedCard = false;
        private bool isUsedSwapCard = false;
        /// <summary>
        /// Recomputed at the start of every visit from the hero's DisableRemoveCardByStore flag.
        /// While it is set, the remove button shows a message instead of opening the deck.
        /// </summary>
        private bool disableRemoveCardFunction = false;
        #endregion

        #region Initialize
        /// <summary>
        /// Caches the audio controller and the sibling UI controllers. It needs only the root UI
        /// controller and does not depend on a running game.
        /// </summary>
        public void Init(UIRootController uiRootCtrl)
        {
            this.audioCtrl = MainController.instance.audioCtrl;

            this.uiRootCtrl = uiRootCtrl;
            this.uiDeckCtrl = uiRootCtrl.uiDeckCtrl;
            this.uiEffectCtrl = uiRootCtrl.uiEffectCtrl;
            this.uiKeywordCtrl = uiRootCtrl.uiKeywordCtrl;
        }

        /// <summary>
        /// Binds the store to a running game. Every show method and most click handlers use
        /// gamePlayCtrl, arenaInfo and cardCtrl, so this must be called before a store opens.
        /// </summary>
        public void InitOnGamePlay(GamePlayController gamePlayCtrl)
        {
            this.gamePlayCtrl = gamePlayCtrl;

            this.arenaInfo = gamePlayCtrl.arenaInfo;

            this.cardCtrl = gamePlayCtrl.cardCtrl;
        }

        /// <summary>
        /// Drops the game references and empties the per-visit records. InitOnGamePlay has to run
        /// again before the next store can open.
        /// </summary>
        public void FreeOnGamePlay()
        {
            this.gamePlayCtrl = null;
            this.cardCtrl = null;

            this.arenaInfo = null;
            this.sellItemInfos = null;

            this.selloutItems.Clear();
            this.buyedCards.Clear();

            this.removedCards.Clear();
            this.swappedCards.Clear();
            this.upgradeEquipments.Clear();
            this.upgradeIncreases.Clear();
        }
        #endregion

        #region Show Store.(External call.)
        /// <summary>
        /// Asks cardCtrl for MAX_SELL_CNT card datas suited to the current stage index and level,
        /// and copies them into a new list. This method is public so callers can build the offer
        /// before starting PlayStoreProcess themselves.
        /// </summary>
        public List<CardData> CreateSellDatasForCardStoreMode()
        {
            List<CardData> resultSellDatas = new List<CardData>();

            int indexOfStage = gamePlayCtrl.gameProgressCtrl.currentGameProgress.indexOfStage;
            int levelOfStage = gamePlayCtrl.gameProgressCtrl.currentGameProgress.levelOfStage;
            List<CardData> cardSellDatas = this.cardCtrl.GetStoreCardDatas(MAX_SELL_CNT, indexOfStage, levelOfStage);
            resultSellDatas.AddRange(cardSellDatas);

            return resultSellDatas;
        }

        /// <summary>
        /// Requests the store items for the current stage index. If more than MAX_SELL_CNT come
        /// back, it logs a warning and removes entries from the end; for example, 8 returned gives
        /// moreCnt 2, which drops the last two and keeps the first six.
        /// </summary>
        public List<CardData> CreateSellDatasForItemStoreMode()
        {
            ItemController itemCtrl = gamePlayCtrl.itemCtrl;

            int indexOfStage = gamePlayCtrl.gameProgressCtrl.currentGameProgress.indexOfStage;

            List<CardData> itemSellDatas = itemCtrl.GetSellItemsForStore(indexOfStage);
            if (itemSellDatas.Count > MAX_SELL_CNT)
            {
                Debug.LogWarning("[UIStoreCtrl] CreateSellDatasForItemStoreMode sellCnt too much: " + itemSellDatas.Count);
                int moreCnt = itemSellDatas.Count - MAX_SELL_CNT;
                for (int i = 0; i <moreCnt; ++i)
                {
                    itemSellDatas.RemoveAt(itemSellDatas.Count - 1);
                }
            }

            return itemSellDatas;
        }

        /// <summary>
        /// Builds the launch offer in a fixed order: equipment first, then cards, each fetched with
        /// the argument 3, and finally trinkets. The trinket fetch receives the owned-trinket list
        /// built below.
        /// </summary>
        public List<CardData> CreateSellDatasForLaunchStoreMode()
        {
            ItemController itemCtrl = gamePlayCtrl.itemCtrl;

            List<CardData> resultSellDatas = new List<CardData>();

            itemCtrl.FetchEquipmentDatasForLaunchStore(ref resultSellDatas, 3);
            cardCtrl.FetchCardDatasForLaunchStore(ref resultSellDatas, 3);

            // Starts from every entry in buyedCards and adds the trinkets in the current offer.
            // When ShowPlayLaunchStore calls this method, it runs before PlayStoreProcess resets
            // these collections, so it sees what the previous visit left in them. During a refresh
            // it sees this visit's purchases and the offer being replaced.
            List<CardData> ownedTrinkets = new List<CardData>(this.buyedCards);
            if (sellItemInfos != null)
            {
                foreach (var pair in sellItemInfos)
                {
                    Card card = pair.Key;
                    if (card != null && card.data != null && card.data.cardType == CardType.Trinket)
                    {
                        ownedTrinkets.Add(card.data);
                    }
                }
            }
            itemCtrl.FetchTrinketDatasForLaunchStore(ref resultSellDatas, ownedTrinkets);

            return resultSellDatas;
        }

        /// <summary>
        /// Adds the test coins, builds a card offer and starts the store process. When the process
        /// ends, the gameplay coin display is updated with the new balance.
        /// </summary>
        private void ShowPlayCardStore()
        {
            #region Test
            this.arenaInfo.AddCoin(this.testAddCoin);
            #endregion

            // Stops every coroutine on this component, including an earlier store process or
            // level-up preview, so that only one store process is driving the view.
            this.StopAllCoroutines();

            List<CardData> sellCardDatas = this.CreateSellDatasForCardStoreMode();
            this.StartCoroutine(PlayStoreProcess(UIStoreMode.Card, sellCardDatas, () =>
            {
                this.gamePlayCtrl.uiGamePlayCtrl.UpdateCoineAmount(this.arenaInfo.coinAmount);
            }));
        }

        /// <summary>
        /// Same flow as the card store, but the offer comes from the item controller.
        /// </summary>
        private void ShowPlayItemStore()
        {
            #region Test
            this.arenaInfo.AddCoin(this.testAddCoin);
            #endregion

            this.StopAllCoroutines();

            List<CardData> sellItemDatas = this.CreateSellDatasForItemStoreMode();
            this.StartCoroutine(PlayStoreProcess(UIStoreMode.Item, sellItemDatas, () =>
            {
                this.gamePlayCtrl.uiGamePlayCtrl.UpdateCoineAmount(this.arenaInfo.coinAmount);
            }));
        }

        /// <summary>
        /// Launch store: no test coins are added. When the process ends, the hero's flags and the
        /// arena global info are recomputed, which is the same reset the trinket purchase path
        /// performs.
        /// </summary>
        private void ShowPlayLaunchStore()
        {
            this.StopAllCoroutines();

            List<CardData> sellItemDatas = this.CreateSellDatasForLaunchStoreMode();
            this.StartCoroutine(PlayStoreProcess(UIStoreMode.Launch, sellItemDatas, () =>
            {
                CharacterBase hero = this.gamePlayCtrl.charaCtrl.GetHero();
                this.gamePlayCtrl.ResetHeroCharacterFlags(hero);
                this.gamePlayCtrl.arenaInfo.ResetArenaGlobalInfo(hero);
            }));
        }

        /// <summary>
        /// Drives one visit from opening to closing: it resets state, prepares the view for the
        /// mode, plays a 0.5 second show with input locked, plays the tutorial in launch mode, then
        /// waits until exit. After exit it sends analytics, saves counts in EndMode, invokes onEnd
        /// and hides the view. A caller can yield on this coroutine to wait until the store closes.
        /// </summary>
        public IEnumerator PlayStoreProcess(UIStoreMode mode, List<CardData> sellCardDatas, Action onEnd = null)
        {
            CharacterBase hero = this.gamePlayCtrl.charaCtrl.GetHero();
            // Reset before reading the hero's flags, so a restriction from an earlier visit does
            // not carry over when the flag is absent or there is no hero.
            this.disableRemoveCardFunction = false;
            #region Init Before Display
            if (hero != null)
            {
                if(hero.usingCharaFlags.HasFlag(CharacterFlagType.DisableRemoveCardByStore))
                {
                    this.disableRemoveCardFunction = true;
                }     
            }

            this.storeMode = mode;
            this.isUseKillCoin = false;
            this.isUnlockedAnything = false;

            // Loads prices and carried-over counts before any button price is drawn.
            InitMode(this.arenaInfo);

            this.confirmedCard = null;

            // Clears the previous visit's offer and records. buyedCards and the other lists are
            // emptied here, so results must be read with GetAndClearResultByProcess before the
            // next store opens.
            this.sellItemInfos = null;
            this.selloutItems.Clear();
            this.buyedCards.Clear();
            this.removedCards.Clear();
            this.swappedCards.Clear();
            this.upgradeEquipments.Clear();
            this.upgradeIncreases.Clear();

            // CreateView returns early if the view already exists. The following calls strip
            // everything mode-specific, and the switch below re-enables only what the chosen mode
            // uses.
            this.CreateView();
            this.view.FreeAllSellItems();
            this.view.HideSellTrinketsPanel();
            this.view.HideAllFuncBtns();
            this.view.HideAndDisableAllFuncBtnPrice();
            this.view.DisableLauchCloth();

            // Card and item modes set up three function buttons. Launch mode shows no function
            // buttons but turns on kill-coin pricing, the cloth and the trinket panel.
            // isUseKillCoin must be set before CreateSellCardItems runs, because it selects which
            // price each card gets.
            switch (mode)
            {
                case UIStoreMode.Card:
                    {
                        this.view.SetTitle(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreCardTitle));
                        this.SetFuncBtns(mode);
                    }
                    break;
                case UIStoreMode.Item:
                    {
                        this.view.SetTitle(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_StoreEquipTitle));
                        this.SetFuncBtns(mode);
                    }
                    break;
                case UIStoreMode.Launch:
                    {
                        this.isUseKillCoin = true;
                        this.view.SetTitle(StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UISelectEvent_LaunchStroeTitle));
                        this.view.EnableLaunchCloth();
                        this.view.ShowSellTrinketsPanel();
                    }
                    break;
            }

            #region Play UIParts
            // Prices are taken here, after the mode switch has settled which currency applies.
            this.sellItemInfos = CreateSellCardItems(sellCardDatas);
            float playTime = 0.5f;

            this.view.useItemBtn.Hide(0);
            view.Show(playTime);
            this.view.ResetSellCardItems(this.sellItemInfos, this.isUseKillCoin);
            // The third argument is true only on this first fill; refresh and slot unlock pass
            // false.
            this.view.ResetTrinketItems(this.sellItemInfos, this.isUseKillCoin, true, this.trinketLimit, this.priceUnlockTrinketSlot);
            this.UpdateEquippableViews();
            this.UpdateHpBar(true);
            this.UpdateCoinNumber();
            this.view.SetOwnCardNumber(this.cardCtrl.deckCardCount);
            this.UpdateAllFuncBtnsPriceAndInteractable();

            audioCtrl.PlaySFX(GameSFX.UIStore_Enter);

            // Input stays locked for the same 0.5 seconds the show animation takes.
            this.view.DisableInteractable();
            yield return new WaitForSeconds(playTime);
            this.view.EnableInteractable();
            #endregion

            #region Launch Store Tutorial
            if (mode == UIStoreMode.Launch)
            {
                yield return PlayLaunchStoreTutorial();
            }
            #endregion

            // Armed only now, so any purchase or unlock made from here on clears it and lets the
            // player exit without a prompt.
            this.isWarningExit = true;

            #region Play End Process
            // Waits one frame per iteration until OnExitBtnClick sets isPlaying to false.
            this.isPlaying = true;
            while (this.isPlaying)
            {
                yield return null;
            }
            #endregion

            DrabeVan.Singleton<AnalyticsController>.instance.SendBuyedCardsAtStore(buyedCards, this.gamePlayCtrl);

            this.audioCtrl.PlaySFX(GameSFX.UIStore_Exit);

            // Counts and unlocks are saved before onEnd runs and before the view is hidden.
            this.EndMode(this.arenaInfo);

            this.view.DisableInteractable();

            if (onEnd != null)
            {
                onEnd();
            }
            this.view.End();
            view.Hide(playTime);
            #endregion
        }

        /// <summary>
        /// Runs only if the launch store tutorial is not yet complete and its data exists. The
        /// store input is locked while the tutorial plays, and the tutorial progress is saved
        /// afterwards.
        /// </summary>
        private IEnumerator PlayLaunchStoreTutorial()
        {
            TutorialController tutorialCtrl = this.gamePlayCtrl.tutorialCtrl;
            SaveGameController saveGameCtrl = this.gamePlayCtrl.saveGameCtrl;

            if (tutorialCtrl.IsCompleteTutorial(TutorialType.Tute_LaunchStore) == false)
            {
                TutorialData data = tutorialCtrl.GetTutorialData(TutorialType.Tute_LaunchStore);
                if (data != null)
                {
                    this.view.DisableInteractable();
                    yield return tutorialCtrl.PlayTutorialProcess(data);
                    saveGameCtrl.SaveTutorialInfo(tutorialCtrl.saveInfo);
                    this.view.EnableInteractable();
                }
            }
        }

        #endregion

        #region UIStore Mode Process
        /// <summary>
        /// Takes the prices from arenaData. The refresh count restarts at zero, while the other
        /// counts continue from earlier visits; for example, priceRemoveCard 100 with
        /// removeCardUsedCnt 2 carried over gives a removal price of 100 * 3 = 300.
        /// </summary>
        private void InitMode(ArenaInfo arenaInfo)
        {
            this.priceRefreshCards = arenaInfo.arenaData.priceOfRefreshCards;
            this.priceRemoveCard = arenaInfo.arenaData.priceOfRemoveCard;
            this.priceSwapCard = arenaInfo.arenaData.priceOfSwapCard;

            this.priceKillCoinRefreshCards = arenaInfo.arenaData.priceKillCoinRefreshCards;

            this.refreshCardUsedCnt = 0;
            this.removeCardUsedCnt = arenaInfo.keepInfo.removeCardCntAtStore;
            this.swapCardUsedCnt = arenaInfo.keepInfo.swapCardCntAtStore;
            this.upgradeEquipmentUsedCnt = arenaInfo.keepInfo.upgradeEquipementCntAtStore;
            this.upgradeIncreaseUsedCnt = arenaInfo.keepInfo.upgradeIncreaseCntAtStore;

            this.isUsedRemovedCard = false;
            this.isUsedSwapCard = false;

            // Taken from the global unlocked info rather than from the arena, and EndMode saves it
            // back there after a slot purchase.
            this.trinketLimit = MainController.instance.unlockedInfo.trinketLimit;
        }

        /// <summary>
        /// Writes the visit's usage counts back into keepInfo so the next visit's prices continue
        /// from them.
        /// </summary>
        private void EndMode(ArenaInfo arenaInfo)
        {
            arenaInfo.keepInfo.removeCardCntAtStore = this.removeCardUsedCnt;
            arenaInfo.keepInfo.swapCardCntAtStore = this.swapCardUsedCnt;
            arenaInfo.keepInfo.upgradeEquipementCntAtStore = this.upgradeEquipmentUsedCnt;
            arenaInfo.keepInfo.upgradeIncreaseCntAtStore = this.upgradeIncreaseUsedCnt;

            // Only after an unlock purchase: copies cardCtrl's item-pack limit and the trinket
            // limit into unlockedInfo and saves it.
            if (this.isUnlockedAnything == true)
            {
                UnlockedInfo unlockedInfo = MainController.instance.unlockedInfo;
                unlockedInfo.UpdateItemPackLimit(this.gamePlayCtrl.cardCtrl.itemPackLimit);
                unlockedInfo.UpdateTrinketLimit(this.trinketLimit);
                MainController.instance.saveGameCtrl.SaveUnlockedInfo(unlockedInfo);
            }
        }

        /// <summary>
        /// Shows the hero's left and right equipment cards, or null for either one when the hero or
        /// that equipment is missing. It then redraws the item pack; in launch mode the pack view
        /// also receives the current limit and the bonus limit.
        /// </summary>
        private void UpdateEquippableViews()
        {
            #region Update Equips
            Card leftEquip = null;
            Card rightEquip = null;

            CharacterBase hero = this.gamePlayCtrl.charaCtrl.GetHero();
            if (hero != null)
            {
                CharacterEquipment leftCharacterEquip = hero.GetEquipment(CardAttackColor.Left);
                CharacterEquipment rightCharacterEquip = hero.GetEquipment(CardAttackColor.Right);
                leftEquip = leftCharacterEquip?.card;
                rightEquip = rightCharacterEquip?.card;
            }
            this.view.SetEquipItems(leftEquip, rightEquip);
            #endregion

            #region Update ItemPack
            if (this.cardCtrl != null)
            {
                if (this.isUseKillCoin)
                {
                    int currentItemPackLimit = this.cardCtrl.itemPackLimit;
                    // The bonus is the total of the values of the hero's SubItemPackLimit flags.
                    int bounsItemPackLimit = hero.usingCharaFlags.GetTotalValueOfFlagInfos(CharacterFlagType.SubItemPackLimit);
                    this.view.itemPackView.UpdateItemPackViewForLaunchStore(cardCtrl.itemPack, currentItemPackLimit, bounsItemPackLimit);
                }
                else
                {
                    this.view.itemPackView.UpdateItemPackView(cardCtrl.itemPack);
                }
            }
            #endregion
        }

        /// <summary>
        /// Does nothing when there is no hero. isImmediate is passed through to the root
        /// controller: it is true on open and after deck screens, and false after a heal item is
        /// used.
        /// </summary>
        private void UpdateHpBar(bool isImmediate)
        {
            CharacterBase hero = this.gamePlayCtrl.charaCtrl.GetHero();
            if (hero == null)
            { return; }
            this.uiRootCtrl.UpdateHpBar(this.view.hpBarView, hero, isImmediate);
        }

        /// <summary>
        /// Card and item modes show the coin balance. Launch mode shows kill coins and also
        /// refreshes the item-pack unlock price. In both cases the sell items are told the current
        /// balance of the active currency.
        /// </summary>
        private void UpdateCoinNumber()
        {
            switch (this.storeMode)
            {
                case UIStoreMode.Card:
                case UIStoreMode.Item:
                    {
                        this.view.SetCoinType(CoinType.Coin);
                        this.view.SetCoinNumber(this.arenaInfo.coinAmount);
                        this.view.UpdateAllSellItemsStatus(this.arenaInfo.coinAmount);
                    }
                    break;
                case UIStoreMode.Launch:
                    {
                        this.view.SetCoinType(CoinType.KillCoin);
                        this.view.SetCoinNumber(this.arenaInfo.killCoin);
                        this.view.UpdateAllSellItemsStatus(this.arenaInfo.killCoin);
                        this.view.UpdateItemPackUnlockedPrice(this.arenaInfo.killCoin, this.GetPriceOfUnlockItemPack());
                    }
                    break;
            }
        }

        /// <summary>
        /// Binds the mode's three buttons to their click handlers. A price label is enabled only
        /// for remove and swap; the item-mode upgrade buttons get none, since their cost depends on
        /// each chosen card.
        /// </summary>
        private void SetFuncBtns(UIStoreMode mode)
        {
            int index = 0;
            switch (mode)
            {
                case UIStoreMode.Card:
                    {
                        index = removeFuncIndex;
                        view.ShowFuncBtn(index);
                        view.SetFuncBtnIcon(index, UIStoreFunctions.RemoveCard);
                        view.SetFuncBtnText(index, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_RemoveCards));
                        view.SetFuncBtnCallback(index, OnRemoveCardClick);
                        this.view.EnableFuncBtnPrice(index);

                        index = swapFuncIndex;
                        view.ShowFuncBtn(index);
                        view.SetFuncBtnIcon(index, UIStoreFunctions.SwapCard);
                        view.SetFuncBtnText(index, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_SwapCards));
                        view.SetFuncBtnCallback(index, OnSwapCardClick);
                        this.view.EnableFuncBtnPrice(index);

                        index = sellFuncIndx;
                        view.ShowFuncBtn(index);
                        view.SetFuncBtnIcon(index, UIStoreFunctions.SellCards);
                        view.SetFuncBtnText(index, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_SellCards));
                        view.SetFuncBtnCallback(index, OnSellCardClick);
                    }
                    break;
                case UIStoreMode.Item:
                    {
                        index = upgradeEquipmentFuncIndex;
                        view.ShowFuncBtn(index);
                        view.SetFuncBtnIcon(index, UIStoreFunctions.UpgradeEquipment);
                        view.SetFuncBtnText(index, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_UpgradeEquipment));
                        view.SetFuncBtnCallback(index, OnUpgradeEquipmentClick);

                        index = upgradeIncreaseFuncIndex;
                        view.ShowFuncBtn(index);
                        view.SetFuncBtnIcon(index, UIStoreFunctions.UpgradeIncrease);
                        view.SetFuncBtnText(index, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_UpgradeIncrease));
                        view.SetFuncBtnCallback(index, OnUpgradeIncreaseClick);

                        index = sellFuncIndx;
                        view.ShowFuncBtn(index);
                        view.SetFuncBtnIcon(index, UIStoreFunctions.SellCards);
                        view.SetFuncBtnText(index, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_SellCards));
                        view.SetFuncBtnCallback(index, OnSellCardClick);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only card mode writes prices on the function buttons, and it switches a button to the
        /// sold-out text once its single use per visit is taken. The refresh button is then priced
        /// in the active currency for every mode.
        /// </summary>
        private void UpdateAllFuncBtnsPriceAndInteractable()
        {
            switch (this.storeMode)
            {
                case UIStoreMode.Card:
                    {
                        if (this.isUsedRemovedCard == true)
                        {
                            this.view.SetFuncBtnSellout(this.removeFuncIndex, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_Sellout));
                        }
                        else
                        {
                            int price = this.GetPriceOfRemoveCard();
                            this.view.SetFuncBtnPrice(this.removeFuncIndex, price, this.arenaInfo.coinAmount);
                        }

                        if (this.isUsedSwapCard == true)
                        {
                            this.view.SetFuncBtnSellout(this.swapFuncIndex, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_Sellout));
                        }
                        else
                        {
                            int price = this.GetPriceOfSwapCard();
                            this.view.SetFuncBtnPrice(this.swapFuncIndex, price, this.arenaInfo.coinAmount);
                        }
                    }
                    break;
                case UIStoreMode.Item:
                case UIStoreMode.Launch:
                    break;
            }

            if (this.isUseKillCoin)
            {
                int refreshPrice = this.GetPriceOfRefreshCards();
                this.view.UpdateRefreshPriceAndInteractable(this.arenaInfo.killCoin, refreshPrice, this.isUseKillCoin);
            }
            else
            {
                int refreshPrice = this.GetPriceOfRefreshCards();
                this.view.UpdateRefreshPriceAndInteractable(this.arenaInfo.coinAmount, refreshPrice, this.isUseKillCoin);
            }
        }

        /// <summary>
        /// Grows linearly within a visit. For example, with priceRefreshCards 75 the first refresh
        /// costs 75, the second 150 and the third 225.
        /// </summary>
        private int GetPriceOfRefreshCards()
        {
            if (this.isUseKillCoin)
            {
                return this.priceKillCoinRefreshCards * (1 + this.refreshCardUsedCnt);
            }
            else
            {
                return this.priceRefreshCards * (1 + this.refreshCardUsedCnt);
            }
        }

        /// <summary>
        /// Uses the count carried over in keepInfo, so the price rises across visits.
        /// </summary>
        private int GetPriceOfSwapCard()
        {
            return this.priceSwapCard * (1 + this.swapCardUsedCnt);
        }

        private int GetPriceOfRemoveCard()
        {
            return this.priceRemoveCard * (1 + this.removeCardUsedCnt);
        }

        /// <summary>
        /// Shows the spent amount as a subtraction number at the coin counter. Every spending path
        /// calls it just before CostCoin.
        /// </summary>
        private void PlayCoseCoinEffect(int subCoinCnt)
        {
            Vector3 coinEffectPos = this.view.GetCoinAmountPos();
            this.uiRootCtrl.uiEffectCtrl.ShowSubNumberEffect(coinEffectPos, subCoinCnt);
        }

        /// <summary>
        /// Deducts from kill coins in launch mode and from coins otherwise. It does not check the
        /// balance itself, so callers check first with CanPayForPrice.
        /// </summary>
        private void CostCoin(int cost)
        {
            if (this.isUseKillCoin)
            {
                arenaInfo.CostKillCoin(cost);
            }
            else
            {
                arenaInfo.CostCoin(cost);
            }
        }

        #region Remove Mode
        /// <summary>
        /// Guards run in order: removal disabled, already used this visit, not enough money. Each
        /// failure shows a message and an error sound. The deck screen then lets the player choose;
        /// nothing is charged when it returns null or an empty selection, and in that case only
        /// input is restored.
        /// </summary>
        private void OnRemoveCardClick()
        {
            Vector3 msgPos = this.view.GetFuncBtnPos(removeFuncIndex);
            if (disableRemoveCardFunction == true)
            {
                this.uiEffectCtrl.ShowTextEffect(msgPos, StringDB_General.instance.GetLocString(StringDB_General_Keys.MSG_DisableRemoveCard));
                audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);                
                return;
            }

            if (isUsedRemovedCard == true)
            {
                this.uiEffectCtrl.ShowTextEffect(msgPos, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_Sellout));
                audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
                return;
            }

            if (CanPayForPrice(GetPriceOfRemoveCard(), msgPos) == false)
            {
                return;
            }

            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            this.view.DisableInteractable();

            this.uiDeckCtrl.ShowRemoveCard((selectedCards) =>
            {
                if (selectedCards != null && selectedCards.Count > 0)
                {
                    audioCtrl.PlaySFX(GameSFX.CoinUse);

                    // The price is recomputed when the callback runs and the count is increased
                    // only after paying. For example, with base 100 and count 0 the player pays
                    // 100, and the count becomes 1, so the next visit charges 200.
                    int priceOfRemoveCard = GetPriceOfRemoveCard();
                    PlayCoseCoinEffect(priceOfRemoveCard);
                    CostCoin(priceOfRemoveCard);

                    removeCardUsedCnt++;
                    isUsedRemovedCard = true;
                    // Redraws balances and button states before recording which cards were
                    // removed.
                    UpdateAfterUIDeckBack();

                    foreach (Card card in selectedCards)
                    {
                        this.removedCards.Add(card.data);
                    }

                    DrabeVan.Singleton<AnalyticsController>.instance.SendRemoveCardAtStore(selectedCards, removeCardUsedCnt, this.gamePlayCtrl);
                }

                this.view.EnableInteractable();
            });
        }
        #endregion

        #region Swap Mode
        /// <summary>
        /// Same flow as removal, without the disable check. Payment happens only when the swap
        /// screen returns at least one card.
        /// </summary>
        private void OnSwapCardClick()
        {
            Vector3 msgPos = this.view.GetFuncBtnPos(swapFuncIndex);
            if (isUsedSwapCard == true)
            {
                this.uiEffectCtrl.ShowTextEffect(msgPos, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_Sellout));
                audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
                return;
            }

            if (CanPayForPrice(GetPriceOfSwapCard(), msgPos) == false)
            {
                return;
            }

            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            this.view.DisableInteractable();

            this.uiDeckCtrl.ShowSwapCard((selectedCards) =>
            {
                if (selectedCards != null && selectedCards.Count > 0)
                {
                    audioCtrl.PlaySFX(GameSFX.CoinUse);

                    int priceOfSwapCard = GetPriceOfSwapCard();
                    PlayCoseCoinEffect(priceOfSwapCard);
                    CostCoin(priceOfSwapCard);
                    
                    swapCardUsedCnt++;
                    isUsedSwapCard = true;
                    UpdateAfterUIDeckBack();

                    foreach (Card card in selectedCards)
                    {
                        this.swappedCards.Add(card.data);
                    }

                    DrabeVan.Singleton<AnalyticsController>.instance.SendSwapCardAtStore(selectedCards, swapCardUsedCnt, this.gamePlayCtrl);
                }

                this.view.EnableInteractable();
            });
        }
        #endregion

        #region Upgrade Equipment Mode
        /// <summary>
        /// No funds check is made here; the arena info is passed to the deck screen instead. Each
        /// returned card is charged its own upgrade price, while the used count increases by one
        /// per confirmed selection however many cards it holds.
        /// </summary>
        private void OnUpgradeEquipmentClick()
        {
            Vector3 msgPos = this.view.GetFuncBtnPos(upgradeEquipmentFuncIndex);

            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            this.view.DisableInteractable();

            this.uiDeckCtrl.ShowUpgradeEquipemnt(this.arenaInfo, (selectedCards) =>
            {
                if (selectedCards != null && selectedCards.Count > 0)
                {
                    foreach (Card card in selectedCards)
                    {
                        this.upgradeEquipments.Add(card.data);
                        audioCtrl.PlaySFX(GameSFX.CoinUse);

                        int priceOfUpgradeEquipment = card.GetPriceOfUpgradeEquipment(this.arenaInfo, true);
                        PlayCoseCoinEffect(priceOfUpgradeEquipment);
                        CostCoin(priceOfUpgradeEquipment);
                    }

                    this.upgradeEquipmentUsedCnt++;
                    UpdateAfterUIDeckBack();

                    DrabeVan.Singleton<AnalyticsController>.instance.SendUpgradeEquipmentAtStore(selectedCards, upgradeEquipmentUsedCnt, this.gamePlayCtrl);
                }

                this.view.EnableInteractable();
            });
        }
        #endregion

        #region Upgrade Increase Mode
        /// <summary>
        /// Same flow as the equipment upgrade: a per-card price from GetPriceOfUpgradeIncrease, and
        /// the count increases by one per confirmed selection.
        /// </summary>
        private void OnUpgradeIncreaseClick()
        {
            Vector3 msgPos = this.view.GetFuncBtnPos(upgradeIncreaseFuncIndex);

            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            this.view.DisableInteractable();

            this.uiDeckCtrl.ShowUpgradeIncrease(this.arenaInfo, (selectedCards) =>
            {
                if (selectedCards != null && selectedCards.Count > 0)
                {
                    foreach (Card card in selectedCards)
                    {
                        this.upgradeIncreases.Add(card.data);
                        audioCtrl.PlaySFX(GameSFX.CoinUse);

                        int priceOfUpgradeIncrease = card.GetPriceOfUpgradeIncrease(this.arenaInfo, true);
                        PlayCoseCoinEffect(priceOfUpgradeIncrease);
                        CostCoin(priceOfUpgradeIncrease);
                    }

                    this.upgradeIncreaseUsedCnt++;
                    UpdateAfterUIDeckBack();

                    DrabeVan.Singleton<AnalyticsController>.instance.SendUpgradeIncreaseAtStore(selectedCards, upgradeIncreaseUsedCnt, this.gamePlayCtrl);
                }

                this.view.EnableInteractable();
            });
        }
        #endregion

        #region Sell Mode
        /// <summary>
        /// Selling is handled entirely by the deck equipment screen, and no coins change hands
        /// here. When that screen closes, the store redraws its balances and buttons.
        /// </summary>
        private void OnSellCardClick()
        {
            audioCtrl.PlaySFX(GameSFX.UIGeneral_Click);
            this.view.DisableInteractable();

            this.uiRootCtrl.uiDeckEquipCtrl.ShowSellCardsMode(() =>
            {
                UpdateAfterUIDeckBack();
                this.view.EnableInteractable();
            });
        }

        /// <summary>
        /// Common redraw after any change to the deck, the balance or the equipment. It also drops
        /// any pending use-item selection and stops the use button.
        /// </summary>
        private void UpdateAfterUIDeckBack()
        {
            this.UpdateEquippableViews();
            this.UpdateHpBar(true);
            this.UpdateCoinNumber();
            this.view.SetOwnCardNumber(this.cardCtrl.deckCardCount);
            this.UpdateAllFuncBtnsPriceAndInteractable();

            this.CancalConfirmedCard();
        }
        #endregion 
        #endregion

        #region Create & Init View
        /// <summary>
        /// Builds the view once; later calls reuse it. The callback order must match the parameter
        /// order of UIStoreView.Init.
        /// </summary>
        private void CreateView()
        {
            if (this.view != null)
            {
                return;
            }

            GameObject viewObj = GameObject.Instantiate<GameObject>(this.viewPrefab, this.transform);

            this.view = viewObj.GetComponent<UIStoreView>();
            this.view.Init(
                OnExitBtnClick,
                OnOwnCardClick,
                OnSellItemClick,
                OnCardEnter,
                OnCardExit,
                OnBuyItemClick,
                OnItemPackEnter,
                OnItemPackExit,
                OnRefreshClick,
                OnRefreshEnter,
                OnRefreshExit,
                OnEquipDown,
                OnItemPackDown,
                OnItemPackUnlockEnter,
                OnItemPackUnlockExit,
                OnItemPackUnlockClick,
                OnTrinketUnlockEnter,
                OnTrinketUnlockExit,
                OnTrinketItemUnlock);

            // Moves the use-item button 1.5 units below each equipment card.
            this.view.leftEquip.cardItem.useItemPosOffset = new Vector3(0f, -1.5f, 0f);
            this.view.rightEquip.cardItem.useItemPosOffset = new Vector3(0f, -1.5f, 0f);

            this.view.useItemBtn.Init(OnUseItemBtnClick);
        }

        private void OnRefreshExit(GameObject obj)
        {
            this.uiKeywordCtrl.Hide();
        }

        /// <summary>
        /// Shows the refresh tooltip one unit to the right of the button.
        /// </summary>
        private void OnRefreshEnter(GameObject obj)
        {
            Vector3 pos = obj.transform.position;
            pos.x += 1;
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_RefreshTitle);
            string desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_RefreshDesc);
            this.uiKeywordCtrl.Show(pos, title, desc);
        }

        /// <summary>
        /// Charges the current refresh price and increases the count before rebuilding the offer.
        /// The rebuilt offer creates new Card objects, so entries in selloutItems no longer match
        /// anything on display.
        /// </summary>
        private void OnRefreshClick()
        {
            int price = GetPriceOfRefreshCards();
            if (CanPayForPrice(price, view.refreshBtn.transform.position) == false)
            {
                return;
            }

            audioCtrl.PlaySFX(GameSFX.CoinUse);
            PlayCoseCoinEffect(price);
            CostCoin(price);

            this.refreshCardUsedCnt++;
            this.UpdateSellItems();
        }

        /// <summary>
        /// Regenerates the offer for the current mode, replaces sellItemInfos, redraws the sell and
        /// trinket items, then runs the common redraw.
        /// </summary>
        private void UpdateSellItems()
        {
            List<CardData> sellDatas = null;
            switch (this.storeMode)
            {
                case UIStoreMode.Card:
                    sellDatas = CreateSellDatasForCardStoreMode();
                    break;
                case UIStoreMode.Item:
                    sellDatas = CreateSellDatasForItemStoreMode();
                    break;
                case UIStoreMode.Launch:
                    sellDatas = CreateSellDatasForLaunchStoreMode();
                    break;
            }
            this.sellItemInfos = this.CreateSellCardItems(sellDatas);
            this.view.ResetSellCardItems(this.sellItemInfos, this.isUseKillCoin);
            this.view.ResetTrinketItems(this.sellItemInfos, this.isUseKillCoin, false, this.trinketLimit, this.priceUnlockTrinketSlot);
            UpdateAfterUIDeckBack();
        }

        private void OnItemPackExit(UISmallCard smallItem, UnityEngine.EventSystems.PointerEventData eventData)
        {
            this.uiKeywordCtrl.Hide();
        }

        private void OnItemPackEnter(UISmallCard smallItem, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (smallItem == null)
            { return; }
            this.uiKeywordCtrl.ShowCard(smallItem);
        }

        private void OnCardExit(UICardItem cardItem, UnityEngine.EventSystems.PointerEventData eventData)
        {
            this.uiKeywordCtrl.Hide();
        }

        private void OnCardEnter(UICardItem cardItem, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (cardItem == null)
            { return; }
            this.uiKeywordCtrl.ShowCard(cardItem);
        }

        /// <summary>
        /// Wraps each data entry in a new Card priced in kill coins or by GetPrice(true). Every key
        /// is a new object, so duplicate data entries become separate offers with their own prices.
        /// </summary>
        private Dictionary<Card, int> CreateSellCardItems(List<CardData> cardDatas)
        {
            Dictionary<Card, int> sellItems = new Dictionary<Card, int>();
            for (int index = 0; index < cardDatas.Count; ++index)
            {
                CardData cardData = cardDatas[index];

                Card card = new Card(cardData);
                int price = 0;
                if (this.isUseKillCoin)
                {
                    price = cardData.GetKillCoinPrice();
                }
                else
                {
                    price = cardData.GetPrice(true);
                }

                sellItems.Add(card, price);
            }

            return sellItems;
        }

        /// <summary>
        /// In launch mode, the store closes at once when no kill coins are left; otherwise it asks
        /// for confirmation through the prefer-no dialog. In card and item modes, it closes at once
        /// once something has been bought or unlocked, and asks only otherwise. Input is locked
        /// while the dialog is open.
        /// </summary>
        private void OnExitBtnClick()
        {
            string msg;
            if (this.isUseKillCoin == true)
            {
                if (this.arenaInfo.killCoin <= 0)
                {
                    this.isPlaying = false;
                    return;
                }

                this.view.DisableInteractable();
                msg = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_ExitLaunchStore);
                this.uiRootCtrl.uiNotificationCtrl.ShowPreferNo(msg, isConfirm =>
                {
                    this.view.EnableInteractable();
                    if (isConfirm)
                    {
                        this.isPlaying = false;
                    }
                });
                return;
            }

            if (!this.isWarningExit)
            {
                this.isPlaying = false;
                return;
            }

            this.view.DisableInteractable();
            msg = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UINoti_ExitStore);
            this.uiRootCtrl.uiNotificationCtrl.ShowPreferNo(msg, isConfirm =>
            {
                this.view.EnableInteractable();
                if (isConfirm)
                {
                    this.isPlaying = false;
                }
            });
        }

        /// <summary>
        /// Picks the balance by storeMode: launch uses kill coins, and every other mode falls to
        /// coins. A balance equal to the price passes, for example 100 against 100. A shortfall
        /// shows the not-enough-money text at msgPos and plays the error sound.
        /// </summary>
        private bool CanPayForPrice(int price, Vector3 msgPos)
        {
           
            int haveMoney = 0;
            switch(storeMode)
            {
                default:
                case UIStoreMode.Card:
                case UIStoreMode.Item:
                    haveMoney = arenaInfo.coinAmount;
                    break;
                case UIStoreMode.Launch:
                    haveMoney = arenaInfo.killCoin;
                    break;
            }
           
            if (haveMoney < price)
            {
                this.uiEffectCtrl.ShowTextEffect(msgPos, StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UI_NotEnoughMoney));
                audioCtrl.PlaySFX(GameSFX.UIGeneral_Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clicking an offer card, as opposed to its buy control, opens a read-only level-up
        /// preview. The click is ignored before the store becomes playable and for cards that
        /// cannot level up.
        /// </summary>
        private void OnSellItemClick(UICardItem cardItem, UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (this.view == null)
            { return; }
            if (this.isPlaying == false)
            { return; }
            if (cardItem == null)
            { return; }
            Card card = cardItem.GetCard();
            if (card == null || card.data == null)
            { return; }
            if (card.CanLevelup() == false)
            { return; }

            this.StartCoroutine(this.DoReadLevelupCard(card));
        }

        /// <summary>
        /// Locks store input while the level-up preview plays.
        /// </summary>
        private IEnumerator DoReadLevelupCard(Card card)
        {
            this.view.DisableInteractable();
            yield return this.uiRootCtrl.uiLvupCardCtrl.PlayLevelupCard(card, UILevelupCardController.UILevelupMode.ReadLevelup);
            this.view.EnableInteractable();
        }

        /// <summary>
        /// Shows the tooltip four units to the left of the slot.
        /// </summary>
        private void OnTrinketUnlockEnter(GameObject obj)
        {
            if (obj == null)
            { return; }

            Vector3 pos = obj.transform.position;
            pos.x -= 4;
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_UnlockTrinketSlotTitle);
            string desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_UnlockTrinketSlotDesc);
            this.uiKeywordCtrl.Show(pos, title, desc);
        }

        private void OnTrinketUnlockExit(GameObject obj)
        {
            this.uiKeywordCtrl.Hide();
        }

        /// <summary>
        /// A locked slot is bought for priceUnlockTrinketSlot in the active currency; this
        /// increases trinketLimit, redraws the trinket items, marks an unlock and clears the exit
        /// warning. An unlocked slot passes its item to the normal purchase path instead.
        /// </summary>
        private void OnTrinketItemUnlock(UIStoreTrinketItem trinketItem)
        {
            if(trinketItem == null)
            {
                Debug.LogError("[UIStoreController] OnTrinketItemUnlock fail, trinketItem is null");
                return;
            }

            this.uiKeywordCtrl.Hide();
            if(trinketItem.isLocked)
            {
                int price = this.priceUnlockTrinketSlot;
                if(this.CanPayForPrice(price, trinketItem.transform.position) == false)
                { return; }

                isUnlockedAnything = true;
                this.trinketLimit++;
                // The slots are redrawn with the new limit before the charge; the balance redraw
                // follows after CostCoin.
                view.ResetTrinketItems(sellItemInfos, this.isUseKillCoin, false, this.trinketLimit, this.priceUnlockTrinketSlot);

                isWarningExit = false;

                audioCtrl.PlaySFX(GameSFX.CoinUse);
                PlayCoseCoinEffect(price);
                CostCoin(price);

                UpdateCoinNumber();
                UpdateAllFuncBtnsPriceAndInteractable();
            }
            else
            {
                OnBuyItemClick(trinketItem.item);
            }
        }

        /// <summary>
        /// A purchase is ignored for an already bought card, fails with a log when the card has no
        /// price in the current offer, and is refused without enough funds. After payment it
        /// branches three ways: items open the new-equipment screen, trinkets are applied at once,
        /// and other cards are copied into the deck.
        /// </summary>
        private void OnBuyItemClick(UIStoreSellItem sellItem)
        {
            Card card = sellItem.GetCard();
            if (card == null)
            {
                Debug.LogError("[UIStoreController] OnBuyClick fail, sellItem.Card is null: " + sellItem.name);
                return;
            }

            bool isTrinket = false;
            if (card.data.cardType == CardType.Trinket)
            {
                isTrinket = true;
            }

            // A repeat click on a bought card is silently ignored.
            if (this.selloutItems.Contains(card))
            {
                return;
            }

            // -1 means the card is not a key of the current offer.
            int price = this.GetSellPrice(card);
            if (price < 0)
            {
                Debug.LogError("[UIStoreController] OnBuyClick fail, no find price: " + card.title);
                return;
            }

            if (this.CanPayForPrice(price, sellItem.transform.position) == false)
            {
                return;
            }

            // Any purchase lets the player leave without a confirmation prompt.
            isWarningExit = false;

            audioCtrl.PlaySFX(GameSFX.CoinUse);
            PlayCoseCoinEffect(price);
            CostCoin(price);

            UpdateCoinNumber();
            UpdateAllFuncBtnsPriceAndInteractable();

            // Recorded only after the payment has gone through.
            this.selloutItems.Add(card);
            this.buyedCards.Add(card.data);

            // IsItem is tested first, so the trinket branch is reached only for cards that IsItem
            // rejects.
            if (card.data.IsItem())
            {
                sellItem.Hide();

                List<CardData> cards = new List<CardData> { card.data };

                this.view.DisableInteractable();
                this.uiRootCtrl.uiDeckEquipCtrl.ShowNewEquipMode(cards, () =>
                    {
                        this.UpdateAfterUIDeckBack();
                        this.view.EnableInteractable();
                    });
            }
            else if(isTrinket)
            {
                string msg = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_Equipped);
                sellItem.SetSoldOut(msg);
                // The trinket is added to the arena, then the hero's flags, the arena global info
                // and the item pack are recomputed in that order.
                this.arenaInfo.AddTrinkets(card.data);
                this.view.SetOwnCardNumber(this.cardCtrl.deckCardCount);

                CharacterBase hero = this.gamePlayCtrl.charaCtrl.GetHero();
                this.gamePlayCtrl.ResetHeroCharacterFlags(hero);
                this.gamePlayCtrl.arenaInfo.ResetArenaGlobalInfo(hero);
                List<Card> returnedItemPackCards = this.cardCtrl.ResetItemPack(hero);
                // When ResetItemPack returns cards, they are shown in the lost item pack screen,
                // and the redraw waits until that screen closes.
                if (returnedItemPackCards != null && returnedItemPackCards.Count > 0)
                {
                    this.view.DisableInteractable();
                    this.uiRootCtrl.uiDeckEquipCtrl.ShowLostItemPackMode(returnedItemPackCards, () =>
                    {
                        this.UpdateAfterUIDeckBack();
                        this.view.EnableInteractable();
                    });
                }
                else
                {
                    this.UpdateAfterUIDeckBack();
                }
                
            }
            else
            {
                sellItem.Hide();

                // Copies the offer card, so the deck holds a different instance from the
                // sellItemInfos key.
                Card newCard = new Card(card);
                this.cardCtrl.AddCardsToDeck(newCard);
                this.view.SetOwnCardNumber(this.cardCtrl.deckCardCount);

                #region ShowGetNewCardEffect
                Vector3 makeFromPos = sellItem.GetCardItemPosition();
                float playTime = 0.5F;
                GameObject aimTarget = this.view.ownCardBtn.icon.gameObject;
                this.uiRootCtrl.uiEffectLightLineCtrl.PlayGetNewCardEffectInStore(makeFromPos, aimTarget, playTime);
                #endregion
            }
        }

        /// <summary>
        /// Returns copies of the five records and then empties the originals, so a second call
        /// returns empty lists.
        /// </summary>
        public void GetAndClearResultByProcess(
            out List<CardData> buyeds,
            out List<CardData> removeds,
            out List<CardData> swappeds,
            out List<CardData> upgradeEs,
            out List<CardData> upgradeIs)
        {
            buyeds = new List<CardData>(this.buyedCards);
            removeds = new List<CardData>(this.removedCards);
            swappeds = new List<CardData>(this.swappedCards);
            upgradeEs = new List<CardData>(this.upgradeEquipments);
            upgradeIs = new List<CardData>(this.upgradeIncreases);

            this.buyedCards.Clear();
            this.removedCards.Clear();
            this.swappedCards.Clear();
            this.upgradeEquipments.Clear();
            this.upgradeIncreases.Clear();
        }

        /// <summary>
        /// Returns the stored price, or -1 when the card is not a key of sellItemInfos.
        /// </summary>
        private int GetSellPrice(Card card)
        {
            int price = -1;
            if (this.sellItemInfos.TryGetValue(card, out price))
            {
                return price;
            }

            return -1;
        }

        /// <summary>
        /// Opens the deck as a viewer only. The selection is ignored, and the callback just
        /// restores input.
        /// </summary>
        private void OnOwnCardClick()
        {
            if(uiDeckCtrl == null)
            {
                Debug.LogError("[UIStorCtrl] OnOwnCardClick fail, uiDeckCtrl is null");
                return;
            }

            this.view.DisableInteractable();
            this.uiDeckCtrl.ShowOwnCards(selectedCard =>
            {
                this.view.EnableInteractable();
            });
        }

        private void OnItemPackDown(UISmallCard smallItem, UnityEngine.EventSystems.PointerEventData eventData)
        {
            this.ConfirmedCard(smallItem);
        }

        private void OnEquipDown(UICardItem cardItem, UnityEngine.EventSystems.PointerEventData eventData)
        {
            this.ConfirmedCard(cardItem);
        }

        /// <summary>
        /// Acts as a toggle: the previous selection is always cancelled first, and pressing the
        /// same entry again leaves nothing selected. A new entry is selected only if it holds a
        /// card that can be used outside combat; the use button then appears at its position.
        /// </summary>
        private void ConfirmedCard(IUIEquippable equippable)
        {
            IUIEquippable olderEquippable = this.confirmedCard;
            this.CancalConfirmedCard();

            if (olderEquippable != null && olderEquippable == equippable)
            {
                return;
            }

            if (equippable == null)
            {
                return;
            }

            Card card = equippable.GetCard();
            if (card == null)
            {
                return;
            }

            if (UsingCardFlags.CanUseItemInNotFighting(card) == false)
            {
                return;
            }


            this.confirmedCard = equippable;
            this.confirmedCard.SetSelect();
            this.confirmedCard.ShowLightBorder();

            this.view.useItemBtn.Play(this.confirmedCard.GetUseItemPos());
        }

        /// <summary>
        /// Stops the use button even when nothing is selected, then clears the highlight and the
        /// selection.
        /// </summary>
        private void CancalConfirmedCard()
        {
            this.view.useItemBtn.Stop();

            if (this.confirmedCard == null)
            {
                return;
            }

            this.confirmedCard.HideLightBorder();
            this.confirmedCard.SetDeselect();
            this.confirmedCard = null;
        }

        /// <summary>
        /// Applies the selected card as a heal outside combat. On success it redraws the equipment
        /// and HP bar, plays the heal effect using the returned subIndex and drops the selection.
        /// On failure the selection stays in place.
        /// </summary>
        private void OnUseItemBtnClick()
        {
            if (gamePlayCtrl == null)
            {
                return;
            }

            CardController cardCtrl = gamePlayCtrl.cardCtrl;
            if (this.confirmedCard == null)
            {
                return;
            }

            CharacterBase hero = this.gamePlayCtrl.charaCtrl.GetHero();
            if (hero == null)
            {
                return;
            }

            Card card = this.confirmedCard.GetCard();
            
            int subIndex = 0;
            if (UsingCardFlags.UseHealItemOnNotFighting(card, hero, cardCtrl, out subIndex))
            {
                this.UpdateEquippableViews();
                this.UpdateHpBar(false);

                Vector3 cureHpPos = this.view.hpBarView.GetTextEffectPos();
                this.uiRootCtrl.PlayHealEffByUsePotion(cureHpPos, subIndex);

                this.CancalConfirmedCard();
            }
        }

        /// <summary>
        /// A limit of 0 or 1 uses the first unlock price, and any higher limit uses the second.
        /// With the initializer values, a limit of 1 costs 3 and, after one unlock, a limit of 2
        /// costs 6.
        /// </summary>
        private int GetPriceOfUnlockItemPack()
        {
            if(cardCtrl.itemPackLimit <= 1)
            {
                return this.priceUnlockFirstItemPack;
            }
            else
            {
                return this.priceUnlockSecondItemPack;
            }
        }

        private void OnItemPackUnlockEnter(GameObject obj)
        {
            Vector3 pos = obj.transform.position;
            pos.x -= 4;
            string title = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_UnlockItemPackTitle);
            string desc = StringDB_UI.instance.GetLocString(StringDB_UI_Keys.UIStore_UnlockItemPackDesc);
            this.uiKeywordCtrl.Show(pos, title, desc);
        }

        private void OnItemPackUnlockExit(GameObject item)
        {
            this.uiKeywordCtrl.Hide();
        }

        /// <summary>
        /// Buys one more item-pack slot in the active currency (kill coins in launch mode). The
        /// index is only written to the log.
        /// </summary>
        private void OnItemPackUnlockClick(int index, UISmallItem item)
        {
            Debug.Log("OnItemPackUnlockClick: " + index);

            if (item == null)
            {
                Debug.LogWarning("OnItemPackUnlockClick fail, item is null: " + index);
                return;
            }

            // The price is computed before the limit increases, so the player pays for the tier
            // that was shown.
            int price = this.GetPriceOfUnlockItemPack();
            if(this.CanPayForPrice(price, item.transform.position) == false)
            { return; }

            // Raises the limit by one and rebuilds the pack for the hero before charging, and
            // marks the unlock so EndMode saves it.
            this.cardCtrl.SetItemPackLimit(this.cardCtrl.itemPackLimit+1);
            CharacterBase hero = gamePlayCtrl.charaCtrl.GetHero();
            this.cardCtrl.ResetItemPack(hero);

            isUnlockedAnything = true;
            isWarningExit = false;


            audioCtrl.PlaySFX(GameSFX.CoinUse);
            this.PlayCoseCoinEffect(price);
            this.CostCoin(price);

            UpdateEquippableViews();
            UpdateCoinNumber();
            UpdateAllFuncBtnsPriceAndInteractable();
            uiKeywordCtrl.Hide();
        }
        #endregion
    }
}
