using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using DrabeVan;

namespace Survivor
{
    /// <summary>
    /// Owns the player's cards: the deck kept between fights, the item pack, and in a fight the
    /// draw pile, the hand, the discard pile and the exhaust pile. A fight starts from a shuffled
    /// copy of the deck, so cards made during a fight never reach the deck. Also draws the reward
    /// and store offers from the card database.
    /// </summary>
    public class CardController : MonoBehaviour, IDebugDrawable
    {
        [SerializeField] private CardDatabase cardDB;
        [SerializeField] public ItemDatabase itemDB;

        /// <summary>
        /// Status cards enemies put into the hand; wound hurts at round end and lighting after
        /// each action while held (by their CostHp value, else 1).
        /// </summary>
        [SerializeField] private CardData stunCardData;
        [SerializeField] private CardData woundCardData;
        [SerializeField] private CardData lightingCardData;

        public List<ItemPackInfo> itemPack = new List<ItemPackInfo>();
        public int itemPackLimit { get; private set; }

        private GamePlayController gamePlayCtrl;

        private List<Card> deck = new List<Card>();
        private List<Card> drawPile = new List<Card>();
        private List<Card> handCards = new List<Card>();
        private List<Card> discardPile = new List<Card>();
        private List<Card> exhaustPile = new List<Card>();

        public int deckCardCount => this.deck.Count;
        public int handCardCount => this.handCards.Count;
        public int drawPileCount => this.drawPile.Count;
        public int discardPileCount => this.discardPile.Count;
        public int exhaustPileCount => this.exhaustPile.Count;

        #region Init
        /// <summary>
        /// A new run takes the deck and item pack of the start setting (act cards without a hand,
        /// then the left and right ones) and the unlocked item pack size; a run going on takes
        /// them from the save.
        /// </summary>
        public void Init(GamePlayController gamePlayCtrl, GameProgress gp, StartCharacterSetting setting, bool isDebugQuickFight)
        {
            this.gamePlayCtrl = gamePlayCtrl;
            if (this.cardDB == null)
            {
                this.cardDB = MainController.instance.cardDB;
            }

            if (this.itemDB == null)
            {
                this.itemDB = MainController.instance.itemDB;
            }

            this.Free();

            List<Card> packCards = new List<Card>();
            if (gp.status == GameProgressStatus.New)
            {
                this.AddStartCards(setting.cardsOfStartAct, CardAttackColor.None);
                this.AddStartCards(setting.cardsOfStartLeft, CardAttackColor.Left);
                this.AddStartCards(setting.cardsOfStartRight, CardAttackColor.Right);

                foreach (CardData data in setting.itemPack)
                {
                    if (data != null)
                    {
                        packCards.Add(new Card(data));
                    }
                }

                if (isDebugQuickFight || MainController.instance.unlockedInfo == null)
                {
                    this.itemPackLimit = Mathf.Max(1, packCards.Count);
                }
                else
                {
                    this.itemPackLimit = MainController.instance.unlockedInfo.itemPackLimit;
                }
            }
            else
            {
                this.deck.AddRange(gp.GetDeckCards(this.cardDB));
                packCards.AddRange(gp.GetItemPackCardsFromDB(this.itemDB));
                this.itemPackLimit = gp.itemPackLimit;
            }

            int slotCnt = Mathf.Max(this.itemPackLimit, packCards.Count);
            for (int i = 0; i < slotCnt; i++)
            {
                ItemPackInfo info = new ItemPackInfo();
                info.card = i < packCards.Count ? packCards[i] : null;
                this.itemPack.Add(info);
            }

            Debug.LogFormat("[CardController] Init deck[{0}] itemPack[{1}/{2}]", this.deck.Count, packCards.Count, this.itemPackLimit);
        }

        private void AddStartCards(List<CardData> datas, CardAttackColor attColor)
        {
            foreach (CardData data in datas)
            {
                if (data == null)
                {
                    continue;
                }

                Card card = new Card(data, new CardInfo(data.name));
                card.SetCardColor(attColor);
                this.deck.Add(card);
            }
        }

        public void Free()
        {
            this.deck.Clear();
            this.drawPile.Clear();
            this.handCards.Clear();
            this.discardPile.Clear();
            this.exhaustPile.Clear();
            this.itemPack.Clear();
        }
        #endregion

        #region Deck
        public List<Card> GetDeckCards()
        {
            return new List<Card>(this.deck);
        }

        public List<Card> GetDeckCards(CardType[] cardTypes)
        {
            if (cardTypes == null)
            {
                return new List<Card>();
            }

            return this.deck.FindAll(o => cardTypes.Contains(o.data.cardType));
        }

        /// <summary>
        /// Trinkets are worn, not played: a confirmed trinket reward comes here too, but only
        /// its trinket slot (UIDeckEquipController) takes it.
        /// </summary>
        public void AddCardsToDeck(params Card[] cards)
        {
            foreach (Card card in cards)
            {
                if (card != null && !card.data.IsTrinket() && !this.deck.Contains(card))
                {
                    this.deck.Add(card);
                }
            }
        }

        public void AddCardsToDeck(List<Card> cards)
        {
            this.AddCardsToDeck(cards.ToArray());
        }

        public void RemoveCardsFromDeck(params Card[] cards)
        {
            foreach (Card card in cards)
            {
                this.deck.Remove(card);
            }
        }

        public Card GetRandomCardFromDeck()
        {
            return this.deck.GetRandomOne();
        }

        public List<Card> GetNotLevelupCardsFromDeck()
        {
            return this.deck.FindAll(o => o.CanLevelup());
        }

        public Card CreateNewCard(CardData cardData, Card srcCard)
        {
            if (srcCard == null)
            {
                return new Card(cardData);
            }

            return new Card(cardData, srcCard.cardInfo);
        }

        public Card[] CreateNewCards(CardData cardData, int amount)
        {
            Card[] cards = new Card[Mathf.Max(0, amount)];
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i] = new Card(cardData);
            }

            return cards;
        }
        #endregion

        #region Piles in fight
        /// <summary>
        /// The draw pile becomes the deck shuffled, with Innate cards on top; hand, discard and
        /// exhaust piles are emptied.
        /// </summary>
        public void ResetAllPilesOnStartFight(CharacterBase hero)
        {
            this.handCards.Clear();
            this.discardPile.Clear();
            this.exhaustPile.Clear();

            // ResortByRandom empties the list it is given, so the deck is shuffled as a copy.
            List<Card> shuffled = new List<Card>(this.deck).ResortByRandom();
            List<Card> innateCards = shuffled.FindAll(o => o.HasCardFlag(CardFlagType.Innate));
            shuffled.RemoveAll(o => innateCards.Contains(o));

            this.drawPile.Clear();
            this.drawPile.AddRange(innateCards);
            this.drawPile.AddRange(shuffled);

            Debug.LogFormat("[CardController] ResetAllPilesOnStartFight drawPile[{0}] innate[{1}]", this.drawPile.Count, innateCards.Count);
        }

        /// <summary>
        /// Every card of the fight; the exhausted ones only with isIncludeExhaust.
        /// </summary>
        public List<Card> GetTotalFightingCards(bool isIncludeExhaust = false)
        {
            List<Card> cards = new List<Card>();
            cards.AddRange(this.drawPile);
            cards.AddRange(this.handCards);
            cards.AddRange(this.discardPile);
            if (isIncludeExhaust)
            {
                cards.AddRange(this.exhaustPile);
            }

            return cards;
        }

        public int GetCardCountFromDeckInFighting(CardData cardData)
        {
            return this.GetTotalFightingCards().Count(o => o.data.IsSameData(cardData));
        }

        public List<Card> GetDrawPile()
        {
            return new List<Card>(this.drawPile);
        }

        public List<Card> GetDiscardPile()
        {
            return new List<Card>(this.discardPile);
        }

        public List<Card> GetExhaustPile()
        {
            return new List<Card>(this.exhaustPile);
        }

        public List<Card> GetCardsFromDiscardPile(CardFlagType flagType)
        {
            return this.discardPile.FindAll(o => o.HasCardFlag(flagType));
        }

        /// <summary>
        /// Shuffles the cards into the draw pile at random places.
        /// </summary>
        public void AddCardsToDrawPile(Card[] cards)
        {
            foreach (Card card in cards)
            {
                this.InsertCardToDrawPile(card, Random.Range(0, this.drawPile.Count + 1));
            }
        }

        /// <summary>
        /// Index 0 is the top: the next card drawn.
        /// </summary>
        public void InsertCardToDrawPile(Card card, int index)
        {
            if (card == null)
            {
                return;
            }

            index = Mathf.Clamp(index, 0, this.drawPile.Count);
            this.drawPile.Insert(index, card);
        }

        public void RemoveCardsFromDrawPile(Card[] cards)
        {
            foreach (Card card in cards)
            {
                this.drawPile.Remove(card);
            }
        }

        public void RemoveCardsFromDiscardPile(Card[] cards)
        {
            foreach (Card card in cards)
            {
                this.discardPile.Remove(card);
            }
        }

        public void RemoveCardsFromExhaustPile(Card[] cards)
        {
            foreach (Card card in cards)
            {
                this.exhaustPile.Remove(card);
            }
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws from the top of the draw pile into the hand. An empty draw pile takes the
        /// discard pile shuffled (isResetDrawPile); drawing stops when both are empty or the hand
        /// is full. AutoExhaust and AutoDestroy cards go to the exhaust pile or away instead of the
        /// hand. Each status card drawn draws plusForStatus more, in the next info of the chain.
        /// With isNotifyFull, a full hand is reported in isFull.
        /// </summary>
        public DrawCardsInfo DrawCards(int count, int plusForStatus, bool isNotifyFull = false)
        {
            DrawCardsInfo info = new DrawCardsInfo();
            int handLimit = this.gamePlayCtrl.arenaInfo.handLimit;
            int extraCount = 0;

            for (int i = 0; i < count; i++)
            {
                if (this.handCards.Count >= handLimit)
                {
                    info.isFull = isNotifyFull;
                    break;
                }

                if (this.drawPile.Count <= 0)
                {
                    if (this.discardPile.Count <= 0)
                    {
                        break;
                    }

                    info.isResetDrawPile = true;
                    info.resetDrawPileCardCnt += this.discardPile.Count;
                    this.drawPile.AddRange(this.discardPile.ResortByRandom());
                    this.discardPile.Clear();
                }

                Card card = this.drawPile[0];
                this.drawPile.RemoveAt(0);

                if (card.HasCardFlag(CardFlagType.AutoDestroy))
                {
                    continue;
                }

                if (card.HasCardFlag(CardFlagType.AutoExhaust))
                {
                    this.exhaustPile.Add(card);
                    continue;
                }

                this.handCards.Add(card);
                info.drawCards.Add(card);

                if (card.data.cardType == CardType.Status)
                {
                    extraCount += plusForStatus;
                }
            }

            if (extraCount > 0)
            {
                info.next = this.DrawCards(extraCount, plusForStatus, isNotifyFull);
            }

            return info;
        }
        #endregion

        #region Hand
        public List<Card> GetCardsFromHand()
        {
            return new List<Card>(this.handCards);
        }

        public Card[] GetCardsFromHandArray()
        {
            return this.handCards.ToArray();
        }

        /// <summary>
        /// Hand cards holding any of the flags.
        /// </summary>
        public Card[] GetCardsFromHandArrayBy(params CardFlagType[] flagTypes)
        {
            return this.handCards.FindAll(o => flagTypes.Any(f => o.HasCardFlag(f))).ToArray();
        }

        public List<Card> GetCardsFromHandByGreaterThanZero(ArenaInfo arenaInfo, CharacterBase chara)
        {
            return this.handCards.FindAll(o => o.GetAdjustedEnergy(arenaInfo, chara) > 0);
        }

        public List<Card> GetCardsFromHandByGreaterThanOne(ArenaInfo arenaInfo, CharacterBase chara)
        {
            return this.handCards.FindAll(o => o.GetAdjustedEnergy(arenaInfo, chara) > 1);
        }

        public int GetCardCountFromHand(CardData cardData)
        {
            return this.handCards.Count(o => o.data.IsSameData(cardData));
        }

        public bool ContainsInHandCards(Card card)
        {
            return this.handCards.Contains(card);
        }

        public bool HasAnyDefendCardsInHand()
        {
            return this.handCards.Exists(o =>
                o.data.defend > 0 ||
                (o.data.actionMethod != null && o.data.actionMethod.cardActMap == CardActionMap.Defend));
        }

        public bool HasAnyCanPlayCard(ArenaInfo arenaInfo, CharacterBase chara)
        {
            return this.handCards.Exists(o => o.HasEnoughEnergyToPlay(arenaInfo, chara));
        }

        /// <summary>
        /// Puts the cards into the hand while it has room; the rest go to the discard pile (a
        /// general move card goes away). Returns the cards that reached the hand.
        /// </summary>
        public List<Card> AddCardsToHands(Card[] cards)
        {
            List<Card> added = new List<Card>();
            if (cards == null)
            {
                return added;
            }

            int handLimit = this.gamePlayCtrl.arenaInfo.handLimit;
            foreach (Card card in cards)
            {
                if (card == null)
                {
                    continue;
                }

                if (this.handCards.Count < handLimit)
                {
                    this.handCards.Add(card);
                    added.Add(card);
                }
                else if (card.data.cardType != CardType.GeneralMove)
                {
                    this.discardPile.Add(card);
                }
            }

            return added;
        }

        public List<Card> AddStunCardToPlayer(int count)
        {
            if (this.stunCardData == null)
            {
                Debug.LogWarning("[CardController] AddStunCardToPlayer fail, stunCardData is null");
                return new List<Card>();
            }

            return this.AddCardsToHands(this.CreateNewCards(this.stunCardData, count));
        }

        /// <summary>
        /// Where a played hand card goes: the general move and Destroy cards go away, Exhaust and
        /// power cards to the exhaust pile, the rest to the discard pile.
        /// </summary>
        public PlayedCardToType GetPlayHandCardTo(Card card)
        {
            if (card.data.cardType == CardType.GeneralMove || card.HasCardFlag(CardFlagType.Destroy))
            {
                return PlayedCardToType.Destroy;
            }

            if (card.data.cardType == CardType.Power || card.HasCardFlag(CardFlagType.Exhaust))
            {
                return PlayedCardToType.ExhaustPile;
            }

            return PlayedCardToType.DiscardPile;
        }

        public PlayedCardToType PlayHandCard(Card card)
        {
            PlayedCardToType playedTo = this.GetPlayHandCardTo(card);
            this.handCards.Remove(card);
            this.MoveCardTo(card, playedTo);
            return playedTo;
        }

        /// <summary>
        /// A FirstCard card leaves the hand for the discard pile once the round's first card is
        /// played; a FirstCardDestroy card goes away.
        /// </summary>
        public PlayedCardToType PlayFirstCard(Card card)
        {
            PlayedCardToType playedTo = card.HasCardFlag(CardFlagType.FirstCardDestroy) ? PlayedCardToType.Destroy : PlayedCardToType.DiscardPile;
            this.handCards.Remove(card);
            this.MoveCardTo(card, playedTo);
            return playedTo;
        }

        private void MoveCardTo(Card card, PlayedCardToType playedTo)
        {
            switch (playedTo)
            {
                case PlayedCardToType.DiscardPile:
                    this.discardPile.Add(card);
                    break;
                case PlayedCardToType.ExhaustPile:
                    this.exhaustPile.Add(card);
                    break;
                case PlayedCardToType.DrawPile:
                    this.InsertCardToDrawPile(card, 0);
                    break;
            }
        }

        /// <summary>
        /// Moves the cards from the hand to the discard pile and takes them off the hand view.
        /// </summary>
        public void DiscardHandCards(Card[] cards)
        {
            foreach (Card card in cards)
            {
                if (!this.handCards.Remove(card))
                {
                    continue;
                }

                this.discardPile.Add(card);
                this.gamePlayCtrl.uiGamePlayCtrl.PlayAndRecycleCardFromHand(card, PlayedCardToType.DiscardPile);
            }
        }
        #endregion

        #region Round end
        /// <summary>
        /// Wound cards held at the end of the player's round hurt the hero. Returns the command
        /// showing it, or null when nothing hurt.
        /// </summary>
        public VisualActionsCommand DoHurtByWoundOnRoundEnd(CharacterBase hero, GamePlayController gamePlayCtrl, ref ShowSymbolTextInfos symbolTexts)
        {
            int damage = this.GetHurtOfHeldCards(this.woundCardData);
            if (hero == null || damage <= 0)
            {
                return null;
            }

            hero.TrueAttack(damage);
            VisualActionsCommand visualCmd = new VisualActionsCommand();
            visualCmd.Add(this.PlayHurtProcess(gamePlayCtrl, hero, damage));
            return visualCmd;
        }

        /// <summary>
        /// Lighting cards held hurt the hero each time an action is done.
        /// </summary>
        public void DoHurtByLightingOnFinishAction(CharacterBase hero, ref ShowSymbolTextInfos symbolTexts, VisualActionsCommand visualCmd)
        {
            int damage = this.GetHurtOfHeldCards(this.lightingCardData);
            if (hero == null || damage <= 0)
            {
                return;
            }

            hero.TrueAttack(damage);
            visualCmd.Add(this.PlayHurtProcess(this.gamePlayCtrl, hero, damage));
        }

        private int GetHurtOfHeldCards(CardData hurtCardData)
        {
            if (hurtCardData == null)
            {
                return 0;
            }

            int damage = 0;
            foreach (Card card in this.handCards)
            {
                if (!card.data.IsSameData(hurtCardData))
                {
                    continue;
                }

                int value = (int)new UsingCardFlags(card).GetTotalValueOfFlag(CardFlagType.CostHp);
                damage += value > 0 ? value : 1;
            }

            return damage;
        }

        private IEnumerator PlayHurtProcess(GamePlayController gamePlayCtrl, CharacterBase hero, int damage)
        {
            gamePlayCtrl.symbolCtrl.ShowDamageNumber(hero.transform.position, damage, GameColorData.instance.COLOR_ATTACK);
            hero.UpdateHpViews(hero.hp);
            gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(hero);
            yield break;
        }

        /// <summary>
        /// Unplayable cards held at round end run their after-use flag: Exhaust ones go to the
        /// exhaust pile and Destroy ones go away.
        /// </summary>
        public void ExecuteHandCardsOnPlayerRoundEnd()
        {
            foreach (Card card in this.handCards.ToArray())
            {
                if (!card.HasCardFlag(CardFlagType.Unplayable))
                {
                    continue;
                }

                if (card.HasCardFlag(CardFlagType.Destroy))
                {
                    this.handCards.Remove(card);
                    this.gamePlayCtrl.uiGamePlayCtrl.PlayAndRecycleCardFromHand(card, PlayedCardToType.Destroy);
                }
                else if (card.HasCardFlag(CardFlagType.Exhaust))
                {
                    this.handCards.Remove(card);
                    this.exhaustPile.Add(card);
                    this.gamePlayCtrl.uiGamePlayCtrl.PlayAndRecycleCardFromHand(card, PlayedCardToType.ExhaustPile);
                }
            }
        }

        /// <summary>
        /// Empties the hand at round end: the general move goes away, the rest go to the discard
        /// pile, except (when the fight goes on) Retain cards and keepCnt more cards.
        /// </summary>
        public IEnumerator DiscardHandCardsOnRoundEndProcess(bool isEndFight, int keepCnt)
        {
            int kept = 0;
            foreach (Card card in this.handCards.ToArray())
            {
                if (card.data.cardType == CardType.GeneralMove)
                {
                    this.handCards.Remove(card);
                    this.gamePlayCtrl.uiGamePlayCtrl.PlayAndRecycleCardFromHand(card, PlayedCardToType.Destroy);
                    continue;
                }

                if (!isEndFight)
                {
                    if (card.HasCardFlag(CardFlagType.Retain))
                    {
                        continue;
                    }

                    if (kept < keepCnt)
                    {
                        kept++;
                        continue;
                    }
                }

                this.handCards.Remove(card);
                this.discardPile.Add(card);
                this.gamePlayCtrl.uiGamePlayCtrl.PlayAndRecycleCardFromHand(card, PlayedCardToType.DiscardPile);
                yield return new WaitForSeconds(0.05f);
            }
        }

        /// <summary>
        /// Cards still in the hand after the round-end discard were retained: their retain
        /// bonuses (damage, defend, energy cost) grow for the rest of the fight.
        /// </summary>
        public void ExecuteRetainHandsCardFlagsOnRoundEnd()
        {
            foreach (Card card in this.handCards)
            {
                UsingCardFlags flags = new UsingCardFlags(card);
                int addAttack = (int)flags.GetTotalValueOfFlag(CardFlagType.AddTempDmgByRetain);
                int addDefend = (int)flags.GetTotalValueOfFlag(CardFlagType.AddTempDefByRetain);
                int subEnergy = (int)flags.GetTotalValueOfFlag(CardFlagType.SubTempEnergyByRetain);
                if (addAttack != 0 || addDefend != 0 || subEnergy != 0)
                {
                    card.AddTempNumbers(CardTempInfoAddTo.Fight, addAttack, addDefend, -subEnergy, 0);
                }
            }
        }
        #endregion

        #region Item pack
        public void SetItemPackLimit(int limit)
        {
            this.itemPackLimit = limit;
        }

        public bool ContainsInItemPack(Card card)
        {
            if (card == null)
            {
                return false;
            }

            return this.itemPack.Exists(o => o != null && o.card == card);
        }

        public void RemoveCardFromItemPacks(Card card)
        {
            foreach (ItemPackInfo info in this.itemPack)
            {
                if (info != null && info.card == card)
                {
                    info.card = null;
                }
            }
        }

        /// <summary>
        /// Sizes the item pack to the limit less the hero's SubItemPackLimit statuses (amount *
        /// value, not below zero). Cards of the slots taken away move into empty slots that are
        /// left; the ones that no longer fit are returned.
        /// </summary>
        public List<Card> ResetItemPack(CharacterBase hero)
        {
            int size = this.itemPackLimit;
            if (hero != null && hero.usingCharaFlags != null)
            {
                size -= hero.usingCharaFlags.GetTotalValueOfFlagInfos(CharacterFlagType.SubItemPackLimit);
            }

            size = Mathf.Max(0, size);

            List<Card> lostCards = new List<Card>();
            while (this.itemPack.Count > size)
            {
                ItemPackInfo last = this.itemPack[this.itemPack.Count - 1];
                this.itemPack.RemoveAt(this.itemPack.Count - 1);
                if (last != null && last.card != null)
                {
                    lostCards.Insert(0, last.card);
                }
            }

            while (this.itemPack.Count < size)
            {
                this.itemPack.Add(new ItemPackInfo());
            }

            foreach (ItemPackInfo info in this.itemPack)
            {
                if (lostCards.Count <= 0)
                {
                    break;
                }

                if (info != null && info.card == null)
                {
                    info.card = lostCards[0];
                    lostCards.RemoveAt(0);
                }
            }

            return lostCards;
        }
        #endregion

        #region Reward and store
        /// <summary>
        /// Cards that can be offered: deck cards (no equipment, item, trinket, status, move or
        /// trap), not Basic, not a levelled-up form, unlocked.
        /// </summary>
        private List<CardData> GetOfferableCardDatas()
        {
            List<CardData> unlocked = MainController.instance.unlockedInfo != null
                ? MainController.instance.unlockedInfo.GetUnlockedCards(this.cardDB)
                : new List<CardData>();

            return this.cardDB.GetAllDatas().FindAll(o =>
            {
                if (o == null || o.isLevelupCard || o.cardRare == CardRare.Basic)
                {
                    return false;
                }

                switch (o.cardType)
                {
                    case CardType.Equipment:
                    case CardType.Item:
                    case CardType.Trinket:
                    case CardType.Status:
                    case CardType.GeneralMove:
                    case CardType.Trap:
                        return false;
                }

                return !o._isLock || unlocked.Contains(o);
            });
        }

        /// <summary>
        /// Weights of the rarities: rare and super rare come more often in later stages and
        /// levels.
        /// </summary>
        private static Dictionary<CardRare, int> GetCardRareRate(int indexOfStage, int levelOfStage)
        {
            Dictionary<CardRare, int> rate = new Dictionary<CardRare, int>();
            rate.Add(CardRare.Normal, 600);
            rate.Add(CardRare.Rare, 250 + indexOfStage * 50 + levelOfStage * 10);
            rate.Add(CardRare.SuperRare, 50 + indexOfStage * 50 + levelOfStage * 5);
            return rate;
        }

        /// <summary>
        /// Picks count different cards: for each, a rarity by weight, then a card of it by
        /// FetchCardHelper (cards already in the deck come less often). A rarity run dry falls back
        /// to the others.
        /// </summary>
        private List<CardData> FetchOfferCardDatas(int count, int indexOfStage, int levelOfStage, List<CardData> exclude)
        {
            List<CardData> offerable = this.GetOfferableCardDatas();
            if (exclude != null)
            {
                offerable.RemoveAll(o => exclude.Contains(o));
            }

            Dictionary<CardRare, FetchCardHelper> helpers = new Dictionary<CardRare, FetchCardHelper>();
            foreach (CardRare rare in new CardRare[] { CardRare.Normal, CardRare.Rare, CardRare.SuperRare })
            {
                FetchCardHelper helper = new FetchCardHelper(offerable.FindAll(o => o.cardRare == rare));
                helper.UpdateChancesByDeck(this.deck);
                helpers.Add(rare, helper);
            }

            Dictionary<CardRare, int> rate = GetCardRareRate(indexOfStage, levelOfStage);
            List<CardData> result = new List<CardData>();
            for (int i = 0; i < count; i++)
            {
                CardRare rare = CardData.GetCardDataByRate(rate);
                CardData one = helpers.ContainsKey(rare) ? helpers[rare].GetOne() : null;
                if (one == null)
                {
                    foreach (FetchCardHelper helper in helpers.Values)
                    {
                        one = helper.GetOne();
                        if (one != null)
                        {
                            break;
                        }
                    }
                }

                if (one == null)
                {
                    break;
                }

                result.Add(one);
            }

            return result;
        }

        /// <summary>
        /// From the second stage on, each offered card may come levelled up, by the arena's
        /// upgrade chance of the stage.
        /// </summary>
        private void TryUpgradeCards(ref List<CardData> cardDatas, int indexOfStage, int levelOfStage, bool isStore)
        {
            ArenaData arenaData = this.gamePlayCtrl.arenaInfo.arenaData;
            UpgradeRewardChance chance = null;
            if (indexOfStage == 1)
            {
                chance = isStore ? arenaData.upgradeStoreChanceStage1 : arenaData.upgradeRewardChanceStage1;
            }
            else if (indexOfStage >= 2)
            {
                chance = isStore ? arenaData.upgradeStoreChanceStage2 : arenaData.upgradeRewardChanceStage2;
            }

            if (chance == null)
            {
                return;
            }

            float currentChance;
            chance.InitCurrentChance(out currentChance, levelOfStage);
            for (int i = 0; i < cardDatas.Count; i++)
            {
                CardData data = cardDatas[i];
                if (data.HasLevelup() && chance.IsUpgrade(ref currentChance, data))
                {
                    cardDatas[i] = data.levelupCard;
                }
            }
        }

        public List<CardData> GetRewardCardDatas(int count, int indexOfStage, int levelOfStage)
        {
            List<CardData> result = this.FetchOfferCardDatas(count, indexOfStage, levelOfStage, null);
            this.TryUpgradeCards(ref result, indexOfStage, levelOfStage, false);
            return result;
        }

        public List<CardData> GetStoreCardDatas(int count, int indexOfStage, int levelOfStage)
        {
            List<CardData> result = this.FetchOfferCardDatas(count, indexOfStage, levelOfStage, null);
            this.TryUpgradeCards(ref result, indexOfStage, levelOfStage, true);
            return result;
        }

        /// <summary>
        /// Adds count cards not yet in result, at first-stage rarities, for the store at the run's
        /// start.
        /// </summary>
        public void FetchCardDatasForLaunchStore(ref List<CardData> result, int count)
        {
            result.AddRange(this.FetchOfferCardDatas(count, 0, 0, new List<CardData>(result)));
        }

        /// <summary>
        /// Every card that has a levelled-up form is replaced by it.
        /// </summary>
        public void ForceUpgradeCards(ref List<CardData> cardDatas)
        {
            for (int i = 0; i < cardDatas.Count; i++)
            {
                if (cardDatas[i] != null && cardDatas[i].HasLevelup())
                {
                    cardDatas[i] = cardDatas[i].levelupCard;
                }
            }
        }
        #endregion

        #region Debug
        string IDebugDrawable.tab { get => "Card"; }

        void IDebugDrawable.DrawStaticInfomation()
        {
            GUILayout.Label(string.Format("deck[{0}] draw[{1}] hand[{2}] discard[{3}] exhaust[{4}]",
                this.deckCardCount, this.drawPileCount, this.handCardCount, this.discardPileCount, this.exhaustPileCount));
        }

        bool IDebugDrawable.DrawDebugContent()
        {
            return false;
        }
        #endregion
    }
}
