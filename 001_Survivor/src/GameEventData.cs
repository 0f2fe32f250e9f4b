/*
 * Holds one game event as an editor-created asset: a title, a description, a cost, a loop flag, a
 * stage and a list of selections, each carrying an ordered array of content entries. The text
 * getters return the attached localized string when one is present and fall back to the serialized
 * originals otherwise. When a selection is chosen, DoEvent walks its content entries in order and
 * hands each to ExecuteEvent. ExecuteEvent dispatches on the content kind to a handler, which
 * branches again on the entry's function. Handlers change hero HP, coins, deck or equipment
 * through GamePlayController and play the matching UI effect or animation. Coroutine handlers are
 * yielded, so each entry finishes before the next one starts, and the coin and card counters are
 * refreshed once at the end.
 */
using DrabeVan;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Makes the event asset creatable from the editor's Create menu; each asset describes one
    /// event.
    /// </summary>
    [CreateAssetMenu]
    public class GameEventData : ScriptableObject
    {
        /// <summary>
        /// This translation exists only at runtime, because NonSerialized keeps it out of the
        /// asset. It is null after load until something assigns it, and CleanLocalization sets it
        /// back to null, after which the text getters return the original fields.
        /// </summary>
        [NonSerialized]
        public GameEventDataLocalization localization;

        public Sprite image;
        [SerializeField]
        public string title;
        /// <summary>
        /// Raw description shown in the inspector as an 8 to 40 line text box; GetDesc returns it
        /// when no localization is attached.
        /// </summary>
        [TextArea(8, 40), SerializeField]
        public string desc;
        [SerializeField]
        public bool isLoop;
        [SerializeField]
        public int moneyNeeded;
        [SerializeField]
        public GameEventUsingStage usingStage;
        [SerializeField]
        public LocalizationStatus localizationStatus;
        /// <summary>
        /// Indexed by the selection index given to GetSelectionDesc, IsExitLoopSelection,
        /// CanInteractable and DoEvent. The localized selection arrays are matched to it by
        /// position, so their order must follow this array.
        /// </summary>
        [SerializeField]
        public GameEventSelectionData[] selections;

        /// <summary>
        /// Only the runtime translation is dropped; the serialized fields are untouched, so later
        /// text lookups return the originals.
        /// </summary>
        public void CleanLocalization()
        {
            localization = null;
        }

        public string GetTitle()
        {
            // The localized title wins whenever a localization is attached, even if its title is
            // null or empty.
            if (localization != null)
                return localization.title;
            return title;
        }

        /// <summary>
        /// Bypasses localization; GameEventDataLocalization uses it to seed itself with the source
        /// text.
        /// </summary>
        public string GetOriginTitle()
        {
            return title;
        }

        /// <summary>
        /// Builds a help text that lists, one per line, the placeholder tags selection texts may
        /// contain and what each maps to. A "Keyword Tag:" line follows, then every keyword tag
        /// from KeywordDatabase on one line separated by spaces. For example, with two keywords A
        /// and B the last line reads "A B " with a trailing space.
        /// </summary>
        public string GetDescInfoStr()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(GameEventSelectionData.TAG_VALUE + " = value");
            sb.AppendLine(GameEventSelectionData.TAG_VE + " = caculate gameplay value");
            sb.AppendLine(GameEventSelectionData.TAG_EQ_TITLE + " = equipment.title");
            sb.AppendLine(GameEventSelectionData.TAG_CARD_TITLE + " = CardDataRef.title");
            sb.AppendLine(GameEventSelectionData.TAG_CARD_AMOUNT + " = CardDataRef.amount");
            sb.AppendLine(GameEventSelectionData.TAG_CHARACTER_FLAG_TITLE + " = CharacterFlag.Title");
            sb.AppendLine(GameEventSelectionData.TAG_CHARACTER_FLAG_AMOUNT + " = CharacterFlag.amount");

            sb.AppendLine("Keyword Tag:");
            // KeywordDatabase.instance must already be set up; its datas list is read in stored
            // order.
            var datas = KeywordDatabase.instance.datas;
            for (int i = 0; i < datas.Count; ++i)
            {
                var data = datas[i];
                sb.AppendFormat("{0} ", data.tagStr);
            }

            return sb.ToString();
        }

        public string GetDesc()
        {
            // The localized description replaces the original as a whole whenever a localization
            // is attached.
            if (localization != null)
                return localization.eventDesc;
            return desc;
        }

        public string GetOriginDesc()
        {
            return desc;
        }

        /// <summary>
        /// Starts from the selection's own desc and detail and replaces each with the localized
        /// entry at the same index, but only when that localized array is long enough. A shorter
        /// translation therefore falls back item by item: with 3 selections and 2 localized descs,
        /// index 2 keeps its original desc. The chosen strings go to the selection, which fills in
        /// its tags using the optional character and arena info. i must be a valid selections
        /// index, because this method does no bounds check.
        /// </summary>
        public string GetSelectionDesc(int i, CharacterBase character = null, ArenaInfo arenaInfo = null)
        {
            string descStr = selections[i].desc;
            string detail = selections[i].detail;
            // When a localization is attached, its selectionDescs and selectionDetails arrays are
            // expected to be non-null, since their Length is read directly.
            if (localization != null && i < localization.selectionDescs.Length)
                descStr = localization.selectionDescs[i];
            if (localization != null && i < localization.selectionDetails.Length)
                detail = localization.selectionDetails[i];

            return selections[i].GetSelectionDesc(descStr, detail, character, arenaInfo);
        }

        /// <summary>
        /// Projects each selection's desc in selection order into a new array; editing the result
        /// does not change the selections.
        /// </summary>
        public string[] GetOriginSelectionDescs()
        {
            return selections.Select(o => o.desc).ToArray();
        }

        public string[] GetOriginSelectionDetails()
        {
            return selections.Select(o => o.detail).ToArray();
        }

        /// <summary>
        /// An out-of-range index logs a warning and returns false instead of throwing; a valid
        /// index defers to the selection itself.
        /// </summary>
        public bool IsExitLoopSelection(int idx)
        {
            if (idx < 0 || idx >= selections.Length)
            {
                Debug.LogWarningFormat("[GameEventData] IsExitLoopSelection fail, GE[{0}], idx error[{1}], ",
                    this.name, idx);
                return false;
            }
            return selections[idx].IsExitLoopSelection();
        }

        /// <summary>
        /// Uses the same index guard as IsExitLoopSelection; the selection decides interactivity
        /// from the controller's current state.
        /// </summary>
        public bool CanInteractable(int idx, GamePlayController gamePlayCtrl)
        {
            if (idx < 0 || idx >= selections.Length)
            {
                Debug.LogWarningFormat("[GameEventData] CanInteractable fail, GE[{0}], idx error[{1}], ",
                    this.name, idx);
                return false;
            }
            return selections[idx].CanInteractable(gamePlayCtrl);
        }

        // 事件實際效果
        public IEnumerator DoEvent(int idx, GamePlayController gamePlayCtrl, 
            UISelectGameEventItemInfo itemInfo)
        {
            // A bad index ends the coroutine at once, so no effects are applied and the counters
            // are not refreshed.
            if (idx < 0 || idx >= selections.Length)
            {
                Debug.LogWarningFormat("[GameEventData] DoEvent fail, GE[{0}], idx error[{1}], ",
                    this.name, idx);
                yield break;
            }

            GameEventSelectionData selectionData = selections[idx];

            GameEventContentData[] datas = selectionData.contentDatas;
            // Entries run strictly in array order. Each is yielded, so a handler that drives a UI
            // flow finishes before the next entry starts. For example, a selection holding a Money
            // Sub entry followed by an AddCard entry shows the coin loss before the new-card
            // animation.
            for (int i = 0; i < datas.Length; i++)
            {
                var eventContentData = datas[i];
                yield return ExecuteEvent(eventContentData, gamePlayCtrl, itemInfo);
            }

            // Refreshing after all entries are done means the coin and deck counters show the
            // final totals once, not after every step.
            gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateCoinNumber(gamePlayCtrl.arenaInfo.coinAmount);
            gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateOwnCardNumber(gamePlayCtrl.cardCtrl.deckCardCount);
        }

        /// <summary>
        /// Dispatches one entry by its content kind. Handlers that only change numbers are called
        /// directly, while handlers that drive UI flows are yielded so the caller waits for them. A
        /// content kind with no case here does nothing.
        /// </summary>
        IEnumerator ExecuteEvent(GameEventContentData data, GamePlayController gamePlayCtrl, 
            UISelectGameEventItemInfo itemInfo)
        {
            switch (data.gameEvent)
            {
                case GameEventContent.Hp:
                    {
                        DoHpFunction(data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.HpMaxPercent:
                    {
                        DoHpMaxPercentFunction(data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.HpMax:
                    {
                        DoHpMaxFuction(data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.HpCurrentPercent:
                    {
                        DoHpCurrentPercentFunction(data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.Money:
                    {
                        DoMoneyFunction(data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.MoneyPercent:
                    {
                        DoMoneyPercentFunction(data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.AddItems:
                    {
                        yield return DoAddItemsFunction(data, gamePlayCtrl, itemInfo);
                        break;
                    }
                case GameEventContent.AddEquipments:
                    {
                        yield return DoAddEquipmentsFunction(data, gamePlayCtrl, itemInfo);
                        break;
                    }
                case GameEventContent.RemoveCard:
                    {
                        yield return DoRemoveCardFunction(data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.AddCard:
                    {
                        yield return DoAddCardFunction(data, gamePlayCtrl, itemInfo);
                        break;
                    }
                case GameEventContent.LevelupCard:
                    {
                        yield return DoLevelupCardFunction(data, gamePlayCtrl);
                        break;
                    }

                // The left and right equipment kinds share one handler and differ only in which
                // hand slot they target.
                case GameEventContent.EquipmentLeft:
                    {
                        DoEquipment(CardAttackColor.Left, data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.EquipmentRight:
                    {
                        DoEquipment(CardAttackColor.Right, data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.AddCharacterFlag:
                    {
                        DoAddCharacterKeepInfo(data, gamePlayCtrl);
                        break;
                    }
                case GameEventContent.CloneCard:
                    {
                        yield return DoCloneCard(data, gamePlayCtrl);
                        break;
                    }
            }
        }

        // 複製場上卡牌
        IEnumerator DoCloneCard(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // An empty deck ends the step with a log instead of opening the clone UI. Only the
            // Select function is handled.
            if(gamePlayCtrl.cardCtrl.deckCardCount <= 0)
            {
                Debug.Log("[GameEventData] DoCloneCard fail, no card can clone");
                yield break;
            }
            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Select:
                    {
                        var uiDeckCtrl = gamePlayCtrl.uiRootCtrl.uiDeckCtrl;
                        // Waits until the deck UI's clone flow completes before the next entry
                        // runs.
                        yield return uiDeckCtrl.PlayCloneCardNoExit();
                        break;
                    }
                default:
                    {
                        Debug.LogWarning("[GameEventData] DoCloneCard fail, no this function: " + function);
                        break;
                    }
            }
            // Waits one extra frame at the end; this also happens after the default branch logs
            // its warning.
            yield return null;
        }

        // 增加角色旗標
        void DoAddCharacterKeepInfo(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // The hero is checked only for presence. The flag itself is stored on the current game
            // progress, not on the character.
            var charaBase = gamePlayCtrl.charaCtrl.GetHero();
            if (charaBase == null)
            {
                Debug.LogWarning("[GameEventData] DoAddCharacterKeepInfo fail, charaBase is null");
                return;
            }

            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Add:
                    {
                        // The amount comes from the flag reference, not from data.value.
                        int amount = data.charaFlagDataRef.amount;
                        var flagData = data.charaFlagDataRef.flagData;
                        if (flagData == null)
                        {
                            Debug.LogWarning("[GameEventData] DoAddCharacterKeepInfo fail, charaFlagDataRef is null: " + function);
                            return;
                        }
                        // A missing flag asset returns before this line, so nothing is added.
                        gamePlayCtrl.gameProgressCtrl.currentGameProgress.AddCharacterFlagKeepInfo(flagData, amount);
                        break;
                    }
                default:
                    {
                        Debug.LogWarning("[GameEventData] DoAddCharacterKeepInfo fail, no this function: " + function);
                        break;
                    }
            }
        }

        /// <summary>
        /// Only Sub is handled, and it frees the card held in the given hand. A missing or empty
        /// hand logs a warning and leaves the equipment unchanged.
        /// </summary>
        void DoEquipment(CardAttackColor dstHand, GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            var charaBase = gamePlayCtrl.charaCtrl.GetHero();
            if (charaBase == null)
            {
                Debug.LogWarning("[GameEventData] DoEquipment fail, charaBase is null");
                return;
            }
            var equipment = charaBase.GetEquipment(dstHand);
            if (equipment == null || equipment.IsEmptyHand())
            {
                Debug.LogWarning("[GameEventData] DoEquipment fail, charaBase is null");
                return;
            }

            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Sub:
                    // A two-handed card is cleared from both the left and right slots, whichever
                    // hand the entry named.
                    if (equipment.card.isRequireTwoHands)
                    {
                        charaBase.GetEquipment(CardAttackColor.Left).FreeCard();
                        charaBase.GetEquipment(CardAttackColor.Right).FreeCard();
                    }
                    else
                    {
                        equipment.FreeCard();
                    }
                    break;
                default:
                    {
                        Debug.LogWarning("[GameEventData] DoEquipment fail, no this function: " + function);
                        break;
                    }
            }
        }

        // 添加遊戲卡牌
        IEnumerator DoAddItemsFunction(GameEventContentData data,
            GamePlayController gamePlayCtrl, UISelectGameEventItemInfo itemInfo)
        {
            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Random:
                    {
                        // data.value is a float cast to int, which truncates toward zero; for
                        // example, 2.9 yields 2 items.
                        int amount = (int)data.value;
                        CardRare[] cardRares = data.cardRares;
                        // The item controller draws the given number of item cards, limited to the
                        // listed rarities.
                        var itemCards = gamePlayCtrl.itemCtrl.GetItemCardDatas(amount, cardRares);

                        var deckAndEquipment = gamePlayCtrl.uiRootCtrl.uiDeckEquipCtrl;
                        // The drawn cards are handed to the deck-and-equipment UI, and the step
                        // waits for that flow to finish.
                        yield return deckAndEquipment.PlayGameEvent(itemCards);
                        break;
                    }
                case GameEventContentFunction.Add:
                    {
                        // Both the reference and its card data must be present, or the step ends
                        // with a warning.
                        if (data.cardDataRef == null || data.cardDataRef.cardData == null)
                        {
                            Debug.LogWarning("[GameEventData] DoAddItemsFunction fail, cardDataRef is null");
                            yield break;
                        }

                        int amount = data.cardDataRef.amount;
                        var cardData = data.cardDataRef.cardData;
                        var itemCards = new List<CardData>();
                        // Repeats the same card data amount times. An amount of 0 or below gives
                        // an empty list, which is still passed to the UI.
                        for (int i = 0; i < amount; i++)
                        {
                            itemCards.Add(cardData);
                        }
                        var deckAndEquipment = gamePlayCtrl.uiRootCtrl.uiDeckEquipCtrl;
                        yield return deckAndEquipment.PlayGameEvent(itemCards);
                        break;
                    }
                case GameEventContentFunction.AddByPreRandom:
                    {
                        // AddByPreRandom grants the card that was previewed when the event was
                        // offered, held in itemInfo.sampleCard, so the player receives exactly
                        // what was shown.
                        var sampleCard = itemInfo.sampleCard;
                        if(sampleCard == null || sampleCard.data == null)
                        {
                            Debug.LogWarning("[GameEventData] DoAddItemsFunction fail, sampleCard is null");
                            yield break;
                        }
                        var itemCards = new List<CardData>();
                        itemCards.Add(sampleCard.data);
                        var deckAndEquipment = gamePlayCtrl.uiRootCtrl.uiDeckEquipCtrl;
                        yield return deckAndEquipment.PlayGameEvent(itemCards);
                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoAddItemsFunction fail, no this function: " + function);
                    break;
            }
        }

        // 添加遊戲裝備
        IEnumerator DoAddEquipmentsFunction(GameEventContentData data,
            GamePlayController gamePlayCtrl, UISelectGameEventItemInfo itemInfo)
        {
            // Mirrors the item handler branch for branch; the only difference is that Random draws
            // from the equipment pool through GetEquipmentCardDatas.
            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Random:
                    {
                        int amount = (int)data.value;
                        CardRare[] cardRares = data.cardRares;
                        // Draws the given number of equipment cards, limited to the listed
                        // rarities, using the truncated value as the count.
                        var itemCards = gamePlayCtrl.itemCtrl.GetEquipmentCardDatas(amount, cardRares);

                        var deckAndEquipment = gamePlayCtrl.uiRootCtrl.uiDeckEquipCtrl;
                        yield return deckAndEquipment.PlayGameEvent(itemCards);
                        break;
                    }
                case GameEventContentFunction.Add:
                    {
                        if (data.cardDataRef == null || data.cardDataRef.cardData == null)
                        {
                            Debug.LogWarning("[GameEventData] DoAddEquipmentsFunction fail, cardDataRef is null");
                            yield break;
                        }

                        int amount = data.cardDataRef.amount;
                        var cardData = data.cardDataRef.cardData;
                        var itemCards = new List<CardData>();
                        for (int i = 0; i < amount; i++)
                        {
                            itemCards.Add(cardData);
                        }
                        var deckAndEquipment = gamePlayCtrl.uiRootCtrl.uiDeckEquipCtrl;
                        yield return deckAndEquipment.PlayGameEvent(itemCards);
                        break;
                    }
                case GameEventContentFunction.AddByPreRandom:
                    {
                        var sampleCard = itemInfo.sampleCard;
                        if (sampleCard == null || sampleCard.data == null)
                        {
                            Debug.LogWarning("[GameEventData] DoAddEquipmentsFunction fail, sampleCard is null");
                            yield break;
                        }
                        var itemCards = new List<CardData>();
                        itemCards.Add(sampleCard.data);
                        var deckAndEquipment = gamePlayCtrl.uiRootCtrl.uiDeckEquipCtrl;
                        yield return deckAndEquipment.PlayGameEvent(itemCards);
                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoAddEquipmentsFunction fail, no this function: " + function);
                    break;
            }
        }

        // 添加遊戲牌組卡牌
        IEnumerator DoAddCardFunction(GameEventContentData data,
            GamePlayController gamePlayCtrl, UISelectGameEventItemInfo itemInfo)
        {
            // Unlike items and equipment, these cards are put into the deck with
            // cardCtrl.AddCardsToDeck before the gain animation plays.
            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Random:
                    {
                        // Draws the standard reward set of ConstValue.REWARD_CARD_COUNT candidates
                        // and keeps one of them at random. A null or empty set ends the step.
                        var rewardsDatas = gamePlayCtrl.GetRewardCardDatas(ConstValue.REWARD_CARD_COUNT);
                        if(rewardsDatas == null || rewardsDatas.Count <= 0)
                        {
                            Debug.LogWarning("[GameEventData] DoAddCardFunction fail, rewards is null");
                            yield break;
                        }
                        var cardItem = new Card(rewardsDatas.GetRandomOne(), null);

                        gamePlayCtrl.cardCtrl.AddCardsToDeck(cardItem);
                        var uiPlayCardGotoCtrl = gamePlayCtrl.uiRootCtrl.uiPlayCardGotoCtrl;
                        yield return uiPlayCardGotoCtrl.Play(UIPlayCardGotoMode.GetNewCard, cardItem);
                        break;
                    }
                case GameEventContentFunction.Add:
                    {
                        // Add makes its copies from the previewed sample card; cardDataRef only
                        // supplies the count. For example, an amount of 3 adds three copies of the
                        // previewed card.
                        var sampleCard = itemInfo.sampleCard;
                        if (sampleCard == null)
                        {
                            Debug.LogWarning("[GameEventData] DoAddCardFunction fail, sampleCard is null");
                            yield break;
                        }

                        if (data.cardDataRef == null || data.cardDataRef.cardData == null)
                        {
                            Debug.LogWarning("[GameEventData] DoAddCardFunction fail, cardDataRef is null");
                            yield break;
                        }

                        int amount = data.cardDataRef.amount;
                        var cards = new List<Card>();
                        for (int i = 0; i < amount; i++)
                        {
                            var cardItem = new Card(sampleCard);
                            cards.Add(cardItem);
                        }

                        // Stops when amount was 0 or less: the list is then empty, and cards[0]
                        // below could not be read.
                        if (cards == null || cards.Count <= 0) yield break;

                        gamePlayCtrl.cardCtrl.AddCardsToDeck(cards);
                        var uiPlayCardGotoCtrl = gamePlayCtrl.uiRootCtrl.uiPlayCardGotoCtrl;
                        // Only the first copy is animated, even when several were added.
                        yield return uiPlayCardGotoCtrl.Play(UIPlayCardGotoMode.GetNewCard, cards[0]);
                        break;
                    }
                case GameEventContentFunction.AddByPreRandom:
                    {
                        // 直接把選擇遊戲事件時 預覽的卡牌 加到玩家牌組裡
                        var sampleCard = itemInfo.sampleCard;
                        if (sampleCard == null || sampleCard.data == null)
                        {
                            Debug.LogWarning("[GameEventData] DoAddCardFunction fail, sampleCard is null");
                            yield break;
                        }
                        // A new Card is built from the sample, so the deck gets its own instance
                        // rather than the preview object.
                        var cardItem = new Card(sampleCard);
                        gamePlayCtrl.cardCtrl.AddCardsToDeck(cardItem);
                        var uiPlayCardGotoCtrl = gamePlayCtrl.uiRootCtrl.uiPlayCardGotoCtrl;
                        yield return uiPlayCardGotoCtrl.Play(UIPlayCardGotoMode.GetNewCard, cardItem);
                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoAddCardFunction fail, no this function: " + function);
                    break;
            }
        }

        // 移除牌組卡牌
        IEnumerator DoRemoveCardFunction(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // An empty deck ends the step quietly, before any branch runs.
            if (gamePlayCtrl.cardCtrl.deckCardCount <= 0) yield break;

            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Select:
                    {
                        var uiDeckCtrl = gamePlayCtrl.uiRootCtrl.uiDeckCtrl;
                        // Select hands the choice of card to the deck UI and waits for that flow
                        // to finish.
                        yield return uiDeckCtrl.PlayRemoveCardNoExit();
                        break;
                    }
                case GameEventContentFunction.Random:
                    {
                        // The chosen card is animated out first and taken from the deck only after
                        // the animation returns.
                        var card = gamePlayCtrl.cardCtrl.GetRandomCardFromDeck();
                        var uiPlayCardGotoCtrl = gamePlayCtrl.uiRootCtrl.uiPlayCardGotoCtrl;
                        yield return uiPlayCardGotoCtrl.Play(UIPlayCardGotoMode.RemoveCard, card);
                        gamePlayCtrl.cardCtrl.RemoveCardsFromDeck(card);
                        break;
                    }
                case GameEventContentFunction.RandomByCardType:
                    {
                        // Restricts the candidates to deck cards of the listed types before one is
                        // picked at random.
                        CardType[] cardTypes = data.cardTypes;
                        var cards = gamePlayCtrl.cardCtrl.GetDeckCards(cardTypes);
                        // When the deck holds no card of those types, the step logs and stops
                        // without any animation.
                        if (cards.Count <= 0)
                        {
                            Debug.Log("[GameEventData] DoRemoveCardFunction fail, no card of these types");
                            yield break;
                        }
                        var card = cards.GetRandomOne();
                        var uiPlayCardGotoCtrl = gamePlayCtrl.uiRootCtrl.uiPlayCardGotoCtrl;
                        yield return uiPlayCardGotoCtrl.Play(UIPlayCardGotoMode.RemoveCard, card);
                        gamePlayCtrl.cardCtrl.RemoveCardsFromDeck(card);
                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoRemoveCardFunction fail, no this function: " + function);
                    break;
            }
        }

        // 提升卡牌技能等級
        IEnumerator DoLevelupCardFunction(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // The candidates are the deck cards that have not yet been leveled up. When none
            // remain, the step ends before either branch, including Select.
            List<Card> cards = gamePlayCtrl.cardCtrl.GetNotLevelupCardsFromDeck();
            if (cards == null || cards.Count <= 0)
            {
                Debug.Log("[GameEventData] DoLevelupCardFunction fail, no card can levelup");
                yield break;
            }

            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Random:
                    {
                        var card = cards.GetRandomOne();
                        var uiPlayCardGotoCtrl = gamePlayCtrl.uiRootCtrl.uiPlayCardGotoCtrl;
                        yield return uiPlayCardGotoCtrl.Play(UIPlayCardGotoMode.LevelupCard, card);
                        // The level-up is applied after the animation finishes.
                        card.LevelupCard();
                        break;
                    }
                case GameEventContentFunction.Select:
                    {
                        var uiDeckCtrl = gamePlayCtrl.uiRootCtrl.uiDeckCtrl;
                        // Select lets the player choose a card through the deck UI instead of
                        // picking one at random.
                        yield return uiDeckCtrl.PlayLevelupCardNoExit();
                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoLevelupCardFunction fail, no this function: " + function);
                    break;
            }
        }

        #region Hp

        // 最大生命值
        void DoHpMaxFuction(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // Add and Sub change maximum HP by the value truncated to an integer. Add shows the
            // gain effect; Sub shows the hurt effect with the same number.
            var charaBase = gamePlayCtrl.charaCtrl.GetHero();
            if (charaBase == null)
            {
                Debug.LogWarning("[GameEventData] DoHpMaxFuction fail, charaBase is null");
                return;
            }

            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Add:
                    {
                        int value = (int)data.value;
                        charaBase.AddHpMax(value);
                        PlayEffectAddHpMax(gamePlayCtrl, charaBase, value);

                        break;
                    }
                case GameEventContentFunction.Sub:
                    {
                        int value = (int)data.value;
                        // The hurt effect afterwards shows the requested amount, not an amount
                        // reported back by the character.
                        charaBase.SubHpMax(value);
                        PlayEffectHurt(gamePlayCtrl, charaBase, value);
                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoHpMaxFuction fail, no this function: " + function);
                    break;
            }
        }

        // 最大生命值比例
        void DoHpMaxPercentFunction(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // The value is a fraction passed unchanged to the character, which returns the HP
            // actually changed. The effect shows that returned amount, not the fraction.
            var charaBase = gamePlayCtrl.charaCtrl.GetHero();
            if (charaBase == null)
            {
                Debug.LogWarning("[GameEventData] DoHpMaxPercentFunction fail, charaBase is null");
                return;
            }

            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Add:
                    {
                        float value = data.value;
                        int addHp = charaBase.AddHpByMaxPercent(value);
                        PlayEffectHeal(gamePlayCtrl, charaBase, addHp);
                        break;
                    }
                case GameEventContentFunction.Sub:
                    {
                        float value = data.value;
                        int subHp = charaBase.SubHpByMaxPercent(value);
                        // A percentage loss never kills the hero here: HP at or below zero is
                        // raised back to 1 before the effect plays.
                        if (charaBase.hp <= 0)
                        {
                            charaBase.SetHp(1);
                        }
                        PlayEffectHurt(gamePlayCtrl, charaBase, subHp);
                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoHpMaxPercentFunction fail, no this function: " + function);
                    break;
            }
        }

        // 當前生命值比例
        void DoHpCurrentPercentFunction(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // Works like the max-percent handler, but the percentage is taken through the
            // current-HP methods of the character.
            var charaBase = gamePlayCtrl.charaCtrl.GetHero();
            if (charaBase == null)
            {
                Debug.LogWarning("[GameEventData] DoHpPercentFunction fail, charaBase is null");
                return;
            }

            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Add:
                    {
                        float value = data.value;
                        int addHp = charaBase.AddHpByCurrentPercent(value);
                        PlayEffectHeal(gamePlayCtrl, charaBase, addHp);
                        break;
                    }
                case GameEventContentFunction.Sub:
                    {
                        float value = data.value;
                        int subHp = charaBase.SubHpByCurrentPercent(value);
                        // Uses the same 1 HP floor as the max-percent handler, so this loss also
                        // leaves the hero alive.
                        if (charaBase.hp <= 0)
                        {
                            charaBase.SetHp(1);
                        }
                        PlayEffectHurt(gamePlayCtrl, charaBase, subHp);
                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoHpPercentFunction fail, no this function: " + function);
                    break;
            }
        }

        // 當前生命值
        public void DoHpFunction(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // Add heals by the truncated value and shows the amount AddHp reports. Sub deals
            // TrueAttack damage and shows the requested value. Unlike the percent handlers, Sub
            // has no 1 HP floor here.
            var charaBase = gamePlayCtrl.charaCtrl.GetHero();
            if (charaBase == null)
            {
                Debug.LogWarning("[GameEventData] DoEventHpFunction fail, charaBase is null");
                return;
            }

            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Add:
                    {
                        int value = (int)data.value;
                        // AddHp returns the amount it actually applied, and that amount is what
                        // the heal effect shows.
                        int legalHp = charaBase.AddHp(value);
                        PlayEffectHeal(gamePlayCtrl, charaBase, legalHp);
                        break;
                    }
                case GameEventContentFunction.Sub:
                    {
                        int value = (int)data.value;
                        charaBase.TrueAttack(value);
                        PlayEffectHurt(gamePlayCtrl, charaBase, value);
                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoEventHpFunction fail, no this function: " + function);
                    break;
            }
        }

        /// <summary>
        /// Shared feedback for every heal: the HP bar is refreshed from the character first, then
        /// the number effect floats and the heal sound plays.
        /// </summary>
        void PlayEffectHeal(GamePlayController gamePlayCtrl, CharacterBase charaBase, int value)
        {
            gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(charaBase);
            gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.PlayAddNumEffToHpBar(value);
            gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.Heal);
        }

        void PlayEffectAddHpMax(GamePlayController gamePlayCtrl, CharacterBase charaBase, int value)
        {
            gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(charaBase);
            // Same as the heal effect, except that the number effect receives the extra Vector3
            // argument (1, 0, 0).
            gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.PlayAddNumEffToHpBar(value, new Vector3(1, 0, 0));
            gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.Heal);
        }

        void PlayEffectHurt(GamePlayController gamePlayCtrl, CharacterBase charaBase, int value)
        {
            // The bar is refreshed first, then the subtracted number appears and the self-hurt
            // sound plays.
            gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.UpdateHpBar(charaBase);
            gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.PlaySubNumEffToHpBar(value);
            gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.HurtSelf);
        }

        #endregion

        #region Money

        // 增減金幣
        void DoMoneyFunction(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // For Add, the effect and sound play only when AddCoin reports a positive amount
            // actually added. For Sub, CostCoin is charged the full value, and that value is shown
            // every time.
            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Add:
                    {
                        int value = (int)data.value;
                        // The number shown is AddCoin's returned amount, which can differ from the
                        // requested value.
                        int addValue = gamePlayCtrl.arenaInfo.AddCoin(value);
                        if(addValue > 0)
                        {
                            var pos = gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.GetCoinAmountPos();
                            gamePlayCtrl.uiRootCtrl.uiEffectCtrl.ShowAddNumberEffect(pos, addValue);
                            gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.CoinGet);
                        }
                        break;
                    }
                case GameEventContentFunction.Sub:
                    {
                        int value = (int)data.value;
                        // The effect shows the requested cost, not a figure returned by CostCoin.
                        gamePlayCtrl.arenaInfo.CostCoin(value);
                        var pos = gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.GetCoinAmountPos();
                        gamePlayCtrl.uiRootCtrl.uiEffectCtrl.ShowSubNumberEffect(pos, value);
                        gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.CoinUse);
                    }
                    break;
                default:
                    Debug.LogWarning("[GameEventData] DoMoneyFunction fail, no this function: " + function);
                    break;
            }
        }

        // 減少金幣百分比
        void DoMoneyPercentFunction(GameEventContentData data, GamePlayController gamePlayCtrl)
        {
            // Only Sub is handled. The value is a fraction of the current coin balance; if it
            // falls outside 0 to 1, a warning is logged and it is clamped into that range.
            var function = data.function;
            switch (function)
            {
                case GameEventContentFunction.Sub:
                    {
                        float value = data.value;
                        if (value < 0 || value > 1)
                        {
                            Debug.LogWarning("DoMoneyPercentFunction Sub, error value: " + value);
                            if (value < 0) value = 0;
                            if (value > 1) value = 1;
                        }

                        // Rounds the fraction of the current balance. For example, 37 coins at 0.5
                        // gives RoundToInt(18.5) = 18, because Mathf.RoundToInt rounds halves to
                        // the even number; 10 coins at 0.25 gives 2.5, which becomes 2.
                        int subValue = Mathf.RoundToInt(gamePlayCtrl.arenaInfo.coinAmount * value);
                        gamePlayCtrl.arenaInfo.CostCoin(subValue);
                        var pos = gamePlayCtrl.uiRootCtrl.uiPlayerInfoCtrl.GetCoinAmountPos();
                        gamePlayCtrl.uiRootCtrl.uiEffectCtrl.ShowSubNumberEffect(pos, subValue);
                        gamePlayCtrl.audioCtrl.PlaySFX(GameSFX.CoinUse);

                        break;
                    }
                default:
                    Debug.LogWarning("[GameEventData] DoMoneyPercentFunction fail, no this function: " + function);
                    break;
            }
        }

        #endregion
    }
}
