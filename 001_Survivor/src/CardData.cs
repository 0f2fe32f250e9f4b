using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// Definition of one card: texts and picture, kind and rarity, numbers, flags, the status
    /// flags it gives, the action it runs and its shop prices. A Card is one copy of it in play.
    /// </summary>
    [CreateAssetMenu]
    public class CardData : ScriptableObject
    {
        [SerializeField] private string title = string.Empty;
        [TextArea]
        [SerializeField] private string desc = string.Empty;
        public Sprite cardImage;

        public CardType cardType;
        public CardRare cardRare = CardRare.Basic;
        /// <summary>
        /// Short or Long: a combat card uses the equipment of its hand only when both have the same
        /// combat type.
        /// </summary>
        public CardSubType cardCombatType;
        public CharacterEquipmentVisualType equipVisual;
        public ActionMethod actionMethod;

        #region Numbers
        public int energy;
        public int move;
        public int attack;
        public int defend;
        /// <summary>
        /// Equipment: uses of the increase power per fight.
        /// </summary>
        public int increase;
        /// <summary>
        /// Equipment: numbers and flags added while the increase power is on.
        /// </summary>
        public CardData increaseData;
        #endregion

        public List<CardFlag> cardFlags = new List<CardFlag>();
        public List<AddableCharacterFlagData> addCharaFlagsToSrcChara = new List<AddableCharacterFlagData>();
        public List<AddableCharacterFlagData> addCharaFlagsToDstCharas = new List<AddableCharacterFlagData>();

        #region Levelup
        public CardData levelupCard;
        /// <summary>
        /// This data is the levelled-up form of another card.
        /// </summary>
        public bool isLevelupCard;
        #endregion

        /// <summary>
        /// Trinket kept in the single charm slot.
        /// </summary>
        public bool isTrinketCharm;
        /// <summary>
        /// Offered only once unlocked (UnlockedInfo).
        /// </summary>
        public bool _isLock;
        public int price;
        public int killCoinPrice;

        static readonly string TAG_ATTACK = "<ATK>";
        static readonly string TAG_DEFEND = "<DEF>";
        static readonly string TAG_MOVE = "<MOV>";

        public string GetTitle()
        {
            return this.title;
        }

        /// <summary>
        /// The description with its number tags filled: the card's adjusted numbers when a card
        /// is given, else the data's own.
        /// </summary>
        public string GetDesc(Card card)
        {
            StringBuilder stb = new StringBuilder(this.desc);
            stb.Replace(TAG_ATTACK, (card != null ? card.GetAdjustedAttack() : this.attack).ToString());
            stb.Replace(TAG_DEFEND, (card != null ? card.GetAdjustedDefend() : this.defend).ToString());
            stb.Replace(TAG_MOVE, (card != null ? card.GetAdjustedMove() : this.move).ToString());

            foreach (GameSpriteText value in System.Enum.GetValues(typeof(GameSpriteText)))
            {
                stb.Replace(string.Format("<{0}>", value.ToString()), string.Format("<sprite index={0}>", (int)value));
            }

            return stb.ToString();
        }

        /// <summary>
        /// Text of this data used as the increase of an equipment.
        /// </summary>
        public string GetIncreaseDesc()
        {
            return this.GetDesc(null);
        }

        public Sprite GetSprite()
        {
            return this.cardImage;
        }

        public string GetAnalyticCardKey()
        {
            return this.name;
        }

        /// <summary>
        /// Equipment, consumables and traps: what can lie on a tile as an item (trinkets are neither
        /// cards nor items).
        /// </summary>
        public bool IsItem()
        {
            return this.cardType == CardType.Equipment || this.cardType == CardType.Item || this.cardType == CardType.Trap;
        }

        public bool IsEquipment()
        {
            return this.cardType == CardType.Equipment;
        }

        public bool IsTrinket()
        {
            return this.cardType == CardType.Trinket;
        }

        public bool IsTrinketCharm()
        {
            return this.IsTrinket() && this.isTrinketCharm;
        }

        /// <summary>
        /// Consumables with an action can be used from the item pack or an equipment slot.
        /// </summary>
        public bool CanUseActive()
        {
            return this.cardType == CardType.Item && this.actionMethod != null;
        }

        public bool HasIncreaseFunction()
        {
            return this.increaseData != null;
        }

        public bool IsShowIncrease()
        {
            return this.IsEquipment() && this.HasIncreaseFunction();
        }

        public bool HasLevelup()
        {
            return this.levelupCard != null;
        }

        public bool HasAnyCardFlag(CardFlagType flagType)
        {
            return this.cardFlags.Exists(o => o != null && o.flag == flagType);
        }

        /// <summary>
        /// The same card, levelled up or not.
        /// </summary>
        public bool IsSameData(CardData other)
        {
            if (other == null)
            {
                return false;
            }

            return other == this || other.levelupCard == this || this.levelupCard == other;
        }

        /// <summary>
        /// Buying price, or with isBuy false the selling price (half).
        /// </summary>
        public int GetPrice(bool isBuy)
        {
            if (isBuy)
            {
                return this.price;
            }

            return this.price / 2;
        }

        public int GetKillCoinPrice()
        {
            return this.killCoinPrice;
        }

        /// <summary>
        /// Draws a rarity by weight: Basic 500 and Normal 100 gives Normal one time in six. No
        /// entry or no weight gives Basic.
        /// </summary>
        public static CardRare GetCardDataByRate(Dictionary<CardRare, int> cardRareRate)
        {
            int totalWeight = 0;
            foreach (var kvp in cardRareRate)
            {
                if (kvp.Value > 0)
                {
                    totalWeight += kvp.Value;
                }
            }

            if (totalWeight <= 0)
            {
                return CardRare.Basic;
            }

            int randomNumber = Random.Range(0, totalWeight);
            int currentWeight = 0;
            foreach (var kvp in cardRareRate)
            {
                if (kvp.Value <= 0)
                {
                    continue;
                }

                currentWeight += kvp.Value;
                if (randomNumber < currentWeight)
                {
                    return kvp.Key;
                }
            }

            return CardRare.Basic;
        }
    }
}
