/*
 * Answers questions about one event choice before it is taken: the text to show with its tags
 * filled in, whether the player can take it now, whether it ends an event loop, and which card and
 * flags it would give, for a preview. GetSelectionDesc walks contentDatas in order and fills one
 * occurrence of a tag for each matching step through ReplaceFirst, so the order of tags in the
 * text must follow the order of steps. CanInteractable and CreateSampleCard read the run through
 * the GamePlayController passed in, and nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DrabeVan;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// One choice of a GameEventData: its texts and the content steps it runs. Descriptions may
    /// hold the TAG_* tags, filled from the content steps in order (the n-th tag of a kind takes
    /// the n-th step that has that value).
    /// </summary>
    [Serializable]
    public class GameEventSelectionData
    {
        /// <summary>
        /// Tags are found by ordinal search; a tag with no step left to fill it stays in the text
        /// as written.
        /// </summary>
        public static readonly string TAG_VALUE = "<V>";
        /// <summary>
        /// Filled through GetCalculatedValueStr, while TAG_VALUE always shows the configured value
        /// cast to int.
        /// </summary>
        public static readonly string TAG_VE = "<VE>";
        public static readonly string TAG_EQ_TITLE = "<EQT>";
        public static readonly string TAG_CARD_TITLE = "<CT>";
        public static readonly string TAG_CARD_AMOUNT = "<CA>";
        public static readonly string TAG_CHARACTER_FLAG_TITLE = "<CFT>";
        public static readonly string TAG_CHARACTER_FLAG_AMOUNT = "<CFA>";

        [TextArea]
        public string desc;
        [TextArea]
        public string detail;
        /// <summary>
        /// Starts as an empty array, so a new choice has no steps and every loop over it does
        /// nothing.
        /// </summary>
        public GameEventContentData[] contentDatas = new GameEventContentData[0];

        /// <summary>
        /// Fills the tags of desc and detail; the detail goes on its own line under the desc.
        /// character and arenaInfo may be null (history screen): calculated values then show as
        /// the configured value, or as a percent for percent steps.
        /// </summary>
        public string GetSelectionDesc(string descStr, string detailStr, CharacterBase character, ArenaInfo arenaInfo)
        {
            StringBuilder stb = new StringBuilder();
            stb.Append(descStr);
            // Without a detail, the text is the desc alone, with no trailing newline.
            if (!string.IsNullOrEmpty(detailStr))
            {
                stb.Append("\n");
                stb.Append(detailStr);
            }

            string text = stb.ToString();
            // Example: the desc "Lose <V> coins, gain <V> HP" with a Money step and then an Hp
            // step fills the first <V> from Money and the second from Hp; swapping the steps swaps
            // the numbers.
            foreach (GameEventContentData data in this.contentDatas)
            {
                if (IsValueContent(data.gameEvent))
                {
                    // The cast truncates toward zero: a value of 0.25 shows as 0 and -3.7 shows as
                    // -3.
                    text = ReplaceFirst(text, TAG_VALUE, ((int)data.value).ToString());
                    text = ReplaceFirst(text, TAG_VE, GetCalculatedValueStr(data, character, arenaInfo));
                }

                // With no character, or with an empty hand, the equipment title tag is left as
                // written.
                if ((data.gameEvent == GameEventContent.EquipmentLeft || data.gameEvent == GameEventContent.EquipmentRight) && character != null)
                {
                    CardAttackColor hand = data.gameEvent == GameEventContent.EquipmentLeft ? CardAttackColor.Left : CardAttackColor.Right;
                    CharacterEquipment equipment = character.GetEquipment(hand);
                    if (equipment != null && equipment.card != null)
                    {
                        text = ReplaceFirst(text, TAG_EQ_TITLE, equipment.card.title);
                    }
                }

                // Any step that carries a card reference fills the card tags, whatever its kind.
                if (data.cardDataRef != null && data.cardDataRef.cardData != null)
                {
                    text = ReplaceFirst(text, TAG_CARD_TITLE, data.cardDataRef.cardData.GetTitle());
                    text = ReplaceFirst(text, TAG_CARD_AMOUNT, data.cardDataRef.amount.ToString());
                }

                // Only AddCharacterFlag steps fill the flag tags, even if another kind of step
                // carries a flag reference.
                if (data.gameEvent == GameEventContent.AddCharacterFlag && data.charaFlagDataRef != null && data.charaFlagDataRef.flagData != null)
                {
                    text = ReplaceFirst(text, TAG_CHARACTER_FLAG_TITLE, data.charaFlagDataRef.flagData.GetKeyword());
                    text = ReplaceFirst(text, TAG_CHARACTER_FLAG_AMOUNT, data.charaFlagDataRef.amount.ToString());
                }
            }

            return text;
        }

        /// <summary>
        /// True when any step is ExitLoop, whatever its position and whatever the other steps are.
        /// </summary>
        public bool IsExitLoopSelection()
        {
            return this.contentDatas.Any(o => o.gameEvent == GameEventContent.ExitLoop);
        }

        /// <summary>
        /// A choice is refused when one of its steps cannot be paid or has nothing to work on:
        /// losing more coins than held, dropping an empty hand, removing, cloning or levelling up
        /// cards the deck does not have.
        /// </summary>
        public bool CanInteractable(GamePlayController gamePlayCtrl)
        {
            // Each step is checked on its own against the current state, and costs are not added
            // up: two steps that each take 50 coins both pass with 60 coins held.
            foreach (GameEventContentData data in this.contentDatas)
            {
                switch (data.gameEvent)
                {
                    case GameEventContent.Money:
                        // Only Sub is checked, and the value is truncated first, so Sub 10.9 needs
                        // at least 10 coins.
                        if (data.function == GameEventContentFunction.Sub && gamePlayCtrl.arenaInfo.coinAmount < (int)data.value)
                        {
                            return false;
                        }
                        break;
                    case GameEventContent.RemoveCard:
                    case GameEventContent.CloneCard:
                        // Removing and cloning only need a non-empty deck, not any particular
                        // card.
                        if (gamePlayCtrl.cardCtrl.deckCardCount <= 0)
                        {
                            return false;
                        }
                        break;
                    case GameEventContent.LevelupCard:
                        // Level-up needs at least one deck card that has not been levelled up yet.
                        if (gamePlayCtrl.cardCtrl.GetNotLevelupCardsFromDeck().Count <= 0)
                        {
                            return false;
                        }
                        break;
                    case GameEventContent.EquipmentLeft:
                    case GameEventContent.EquipmentRight:
                        {
                            // A missing hero counts like an empty hand and refuses the choice.
                            CharacterBase hero = gamePlayCtrl.charaCtrl.GetHero();
                            CardAttackColor hand = data.gameEvent == GameEventContent.EquipmentLeft ? CardAttackColor.Left : CardAttackColor.Right;
                            CharacterEquipment equipment = hero == null ? null : hero.GetEquipment(hand);
                            if (equipment == null || equipment.IsEmptyHand())
                            {
                                return false;
                            }
                        }
                        break;
                }
            }

            // Step kinds not listed in the switch never block the choice.
            return true;
        }

        /// <summary>
        /// The card this choice will give, made when the event is shown so the preview and the
        /// reward are the same card: the referenced card, or for AddByPreRandom a random one of
        /// the step's rarities. Null when the choice gives no card.
        /// </summary>
        public Card CreateSampleCard(GamePlayController gamePlayCtrl)
        {
            // Steps are tried in order and the first one that yields a card decides the result;
            // later card steps are not previewed.
            foreach (GameEventContentData data in this.contentDatas)
            {
                CardData cardData = null;
                switch (data.gameEvent)
                {
                    case GameEventContent.AddCard:
                        if (data.function == GameEventContentFunction.AddByPreRandom)
                        {
                            // Draws REWARD_CARD_COUNT reward candidates and keeps those of the
                            // step's rarities; when none matches, or cardRares is null, any
                            // candidate may be taken.
                            List<CardData> rewards = gamePlayCtrl.GetRewardCardDatas(ConstValue.REWARD_CARD_COUNT);
                            List<CardData> ofRares = rewards.FindAll(o => data.cardRares != null && data.cardRares.Contains(o.cardRare));
                            cardData = ofRares.Count > 0 ? ofRares.GetRandomOne() : rewards.GetRandomOne();
                        }
                        else if (data.cardDataRef != null)
                        {
                            cardData = data.cardDataRef.cardData;
                        }
                        break;
                    case GameEventContent.AddItems:
                        if (data.function == GameEventContentFunction.AddByPreRandom)
                        {
                            // FirstOrDefault gives null when no item of those rarities comes back,
                            // and the loop then moves on to the next step.
                            cardData = gamePlayCtrl.itemCtrl.GetItemCardDatas(1, data.cardRares).FirstOrDefault();
                        }
                        else if (data.cardDataRef != null)
                        {
                            cardData = data.cardDataRef.cardData;
                        }
                        break;
                    case GameEventContent.AddEquipments:
                        if (data.function == GameEventContentFunction.AddByPreRandom)
                        {
                            cardData = gamePlayCtrl.itemCtrl.GetEquipmentCardDatas(1, data.cardRares).FirstOrDefault();
                        }
                        else if (data.cardDataRef != null)
                        {
                            cardData = data.cardDataRef.cardData;
                        }
                        break;
                }

                if (cardData != null)
                {
                    // Each call makes a new Card instance from the data.
                    return new Card(cardData);
                }
            }

            return null;
        }

        /// <summary>
        /// The flags this choice adds to the hero, for the keyword preview; null when none.
        /// </summary>
        public List<CharacterFlagInfo> CreateSampleCharaFlagInfos()
        {
            // Stays null until a usable flag step is found, so a choice without flags returns null
            // rather than an empty list.
            List<CharacterFlagInfo> infos = null;
            foreach (GameEventContentData data in this.contentDatas)
            {
                if (data.gameEvent != GameEventContent.AddCharacterFlag)
                {
                    continue;
                }

                if (data.charaFlagDataRef == null || data.charaFlagDataRef.flagData == null)
                {
                    continue;
                }

                if (infos == null)
                {
                    infos = new List<CharacterFlagInfo>();
                }

                CharacterFlagData flagData = data.charaFlagDataRef.flagData;
                // Two steps with the same flag give two separate entries; their amounts are not
                // merged.
                infos.Add(new CharacterFlagInfo(flagData.name, flagData, data.charaFlagDataRef.amount));
            }

            return infos;
        }

        /// <summary>
        /// The step kinds whose value fills TAG_VALUE and TAG_VE; steps of other kinds leave those
        /// tags for later steps.
        /// </summary>
        static bool IsValueContent(GameEventContent gameEvent)
        {
            switch (gameEvent)
            {
                case GameEventContent.Hp:
                case GameEventContent.HpMax:
                case GameEventContent.HpMaxPercent:
                case GameEventContent.HpCurrentPercent:
                case GameEventContent.Money:
                case GameEventContent.MoneyPercent:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// With a character, a percent step becomes the amount for that character; without one, a
        /// value of 0.25 shows as "25%".
        /// </summary>
        static string GetCalculatedValueStr(GameEventContentData data, CharacterBase character, ArenaInfo arenaInfo)
        {
            switch (data.gameEvent)
            {
                case GameEventContent.HpMaxPercent:
                    if (character != null)
                    {
                        return character.GetValueByHpMaxPercent(data.value).ToString();
                    }
                    return Mathf.RoundToInt(data.value * 100) + "%";
                case GameEventContent.HpCurrentPercent:
                    if (character != null)
                    {
                        return character.GetValueByHpCurrentPercent(data.value).ToString();
                    }
                    return Mathf.RoundToInt(data.value * 100) + "%";
                case GameEventContent.MoneyPercent:
                    if (arenaInfo != null)
                    {
                        // The fraction is clamped to 0..1: with 120 coins, 0.25 shows 30 and 1.5
                        // shows 120. Without arenaInfo no clamp applies, so 1.5 shows "150%".
                        return Mathf.RoundToInt(arenaInfo.coinAmount * Mathf.Clamp01(data.value)).ToString();
                    }
                    return Mathf.RoundToInt(data.value * 100) + "%";
            }

            // Hp, HpMax and Money fall through to the truncated configured value, the same as
            // TAG_VALUE.
            return ((int)data.value).ToString();
        }

        static string ReplaceFirst(string text, string tag, string value)
        {
            // Ordinal comparison, so culture settings cannot change where a tag matches.
            int index = text.IndexOf(tag, StringComparison.Ordinal);
            if (index < 0)
            {
                return text;
            }

            // Only the first occurrence is replaced: "<V>/<V>" with the value 5 gives "5/<V>".
            return text.Substring(0, index) + value + text.Substring(index + tag.Length);
        }
    }
}
