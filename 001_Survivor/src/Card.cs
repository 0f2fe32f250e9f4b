using System;
using System.Collections.Generic;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// 卡片类型
    /// </summary>
    public enum CardType
    {
        /// <summary>
        /// Declaration order fixes each member's underlying value, so insert new kinds at the end
        /// if values are stored as numbers.
        /// </summary>
        Action,
        UseEquip,
        Skill,
        Equipment,
        Item,
        GeneralMove,
        Power,
        Status,
        Trap,
        Trinket,
    }

    /// <summary>
    /// 卡片子类型
    /// </summary>
    [Flags]
    public enum CardSubType
    {
        /// <summary>
        /// Flags enum: a card may combine several subtypes, so test with HasFlag or a mask, not
        /// equality.
        /// </summary>
        None                    = 0,
        Attack                  = 1 << 0,
        Defend                  = 1 << 1,
        Move                    = 1 << 2,
        Short                   = 1 << 3,
        Long                    = 1 << 4,
        Draw                    = 1 << 5,
        Control                 = 1 << 6,
    }

    /// <summary>
    /// 卡片稀有度
    /// </summary>
    public enum CardRare
    {
        /// <summary>
        /// Rarity values are spaced by five and explicit, so stored numbers stay stable if a tier
        /// is added between them.
        /// </summary>
        Basic = 5,
        Normal = 10,
        Rare = 15,
        SuperRare = 20,
    }

    /// <summary>
    /// One copy of a card in the run: its CardData, its saved CardInfo (hand colour, upgrades),
    /// the uses of its increase power left in this fight, and the flags and numbers other rules
    /// put on it for a round, a fight or a single action.
    /// </summary>
    public class Card
    {
        /// <summary>
        /// What a rule added to the card for a while: flags, and numbers added to its attack,
        /// defend, energy cost and increase uses.
        /// </summary>
        private class TempInfo
        {
            public List<CardFlag> cardFlags = new List<CardFlag>();
            public int addAttack;
            public int addDefend;
            public int addEnergy;
            public int addIncrease;

            public void Reset()
            {
                this.cardFlags.Clear();
                this.addAttack = 0;
                this.addDefend = 0;
                this.addEnergy = 0;
                this.addIncrease = 0;
            }
        }

        private enum MainNumberType
        {
            None,
            Attack,
            Defend,
            Move,
        }

        public CardData data { get; private set; }
        public CardInfo cardInfo { get; private set; }

        /// <summary>
        /// The increase power is switched on for the next action.
        /// </summary>
        public bool isUsingIncrease { get; private set; }

        private int increaseCount;

        private TempInfo roundTempInfo = new TempInfo();
        private TempInfo fightTempInfo = new TempInfo();
        private TempInfo actionTempInfo = new TempInfo();

        public string title => this.data.GetTitle();

        public CardAttackColor attColor => this.cardInfo.attColor;

        public bool isRequireTwoHands => this.HasCardFlag(CardFlagType.RequireTwoHandsToEquip);

        public Card(CardData data) : this(data, null)
        {
        }

        /// <summary>
        /// The info is copied, so changing this card never changes the card it came from. Without
        /// an info, a combat card gets a random hand colour.
        /// </summary>
        public Card(CardData data, CardInfo cardInfo)
        {
            this.data = data;
            if (cardInfo != null)
            {
                this.cardInfo = cardInfo.ShallowCopy();
            }
            else
            {
                this.cardInfo = new CardInfo();
                if (data != null && data.cardType == CardType.UseEquip)
                {
                    this.cardInfo.attColor = UnityEngine.Random.Range(0, 2) == 0 ? CardAttackColor.Left : CardAttackColor.Right;
                }
            }

            if (data != null)
            {
                this.cardInfo.key = data.name;
            }

            this.RestoreIncreaseTimes();
        }

        /// <summary>
        /// A fresh copy of the same card: data and info, with full increase uses and no temporary
        /// effects.
        /// </summary>
        public Card(Card srcCard) : this(srcCard.data, srcCard.cardInfo)
        {
        }

        /// <summary>
        /// Deck order: by card type, then rarity, then name.
        /// </summary>
        public static int CompareInDeck(Card a, Card b)
        {
            int result = a.data.cardType.CompareTo(b.data.cardType);
            if (result != 0)
            {
                return result;
            }

            result = a.data.cardRare.CompareTo(b.data.cardRare);
            if (result != 0)
            {
                return result;
            }

            return string.CompareOrdinal(a.data.name, b.data.name);
        }

        #region Flags
        /// <summary>
        /// The data's flags, then those of the increase while it is on, then the temporary ones.
        /// </summary>
        public List<CardFlag> GetTotalCardFlags()
        {
            List<CardFlag> flags = new List<CardFlag>(this.data.cardFlags);
            CardData increaseData = this.GetUsingIncreaseData();
            if (increaseData != null)
            {
                flags.AddRange(increaseData.cardFlags);
            }

            flags.AddRange(this.roundTempInfo.cardFlags);
            flags.AddRange(this.fightTempInfo.cardFlags);
            flags.AddRange(this.actionTempInfo.cardFlags);
            flags.RemoveAll(o => o == null);
            return flags;
        }

        public bool HasCardFlag(CardFlagType flagType)
        {
            return this.GetTotalCardFlags().Exists(o => o.flag == flagType);
        }

        public CardFlag GetCardFlag(CardFlagType flagType)
        {
            return this.GetTotalCardFlags().Find(o => o.flag == flagType);
        }

        /// <summary>
        /// Puts a flag of the kind on the card until the round, the fight or the action ends.
        /// Unless isRepeatable, a kind the card already holds there is not added again.
        /// </summary>
        public void AddCardFlagToTempInfo(CardTempInfoAddTo addTo, CardFlagType flagType, bool isRepeatable)
        {
            TempInfo tempInfo = this.GetTempInfo(addTo);
            if (!isRepeatable && tempInfo.cardFlags.Exists(o => o.flag == flagType))
            {
                return;
            }

            tempInfo.cardFlags.Add(new CardFlag(flagType, 1));
        }

        public void ResetRoundTempInfo()
        {
            this.roundTempInfo.Reset();
        }

        public void ResetFightTempInfo()
        {
            this.fightTempInfo.Reset();
        }

        public void ResetActionTempInfo()
        {
            this.actionTempInfo.Reset();
        }

        /// <summary>
        /// Adds numbers to the card until the round, the fight or the action ends.
        /// </summary>
        public void AddTempNumbers(CardTempInfoAddTo addTo, int addAttack, int addDefend, int addEnergy, int addIncrease)
        {
            TempInfo tempInfo = this.GetTempInfo(addTo);
            tempInfo.addAttack += addAttack;
            tempInfo.addDefend += addDefend;
            tempInfo.addEnergy += addEnergy;
            tempInfo.addIncrease += addIncrease;
            this.increaseCount += addIncrease;
            if (this.increaseCount < 0)
            {
                this.increaseCount = 0;
            }
        }

        private TempInfo GetTempInfo(CardTempInfoAddTo addTo)
        {
            switch (addTo)
            {
                case CardTempInfoAddTo.Round:
                    return this.roundTempInfo;
                case CardTempInfoAddTo.Action:
                    return this.actionTempInfo;
                default:
                    return this.fightTempInfo;
            }
        }

        private int GetTempSum(System.Func<TempInfo, int> getter)
        {
            return getter(this.roundTempInfo) + getter(this.fightTempInfo) + getter(this.actionTempInfo);
        }
        #endregion

        #region Use
        /// <summary>
        /// Cards whose action needs no tile picked (defend, use, around oneself, or no action) are
        /// played by dropping them anywhere in the executable area. Equipment never is: played
        /// directly it carries no action (UsingActionMethod), and dropped on its slot it reloads.
        /// </summary>
        public bool CanUseByDropInExecutableArea()
        {
            if (this.data.IsEquipment())
            {
                return false;
            }

            if (this.data.actionMethod == null)
            {
                return true;
            }

            switch (this.data.actionMethod.cardActMap)
            {
                case CardActionMap.None:
                case CardActionMap.Defend:
                case CardActionMap.UseCard:
                case CardActionMap.SelfAround:
                case CardActionMap.Reload:
                    return true;
            }

            return false;
        }

        public bool IsNeedReload()
        {
            return this.HasCardFlag(CardFlagType.NeedReload);
        }

        public void RemoveNeedReload()
        {
            this.roundTempInfo.cardFlags.RemoveAll(o => o.flag == CardFlagType.NeedReload);
            this.fightTempInfo.cardFlags.RemoveAll(o => o.flag == CardFlagType.NeedReload);
            this.actionTempInfo.cardFlags.RemoveAll(o => o.flag == CardFlagType.NeedReload);
        }

        /// <summary>
        /// Energy to play the card: its cost plus temporary changes, zero when a status makes it
        /// free (status cards, the general move, a referenced card), at most one with SetCostOne,
        /// zero with SetCostZero; never below zero.
        /// </summary>
        public int GetAdjustedEnergy(ArenaInfo arenaInfo, CharacterBase chara)
        {
            int energy = this.data.energy + this.GetTempSum(o => o.addEnergy);

            if (chara != null && this.IsMadeCostZeroBy(chara))
            {
                energy = 0;
            }

            if (this.HasCardFlag(CardFlagType.SetCostZero))
            {
                energy = 0;
            }
            else if (this.HasCardFlag(CardFlagType.SetCostOne) && energy > 1)
            {
                energy = 1;
            }

            if (energy < 0)
            {
                energy = 0;
            }

            return energy;
        }

        private bool IsMadeCostZeroBy(CharacterBase chara)
        {
            foreach (CharacterFlagInfo info in chara.usingCharaFlags)
            {
                if (!info.isActive)
                {
                    continue;
                }

                foreach (CharacterFlagFunction function in info.data.functions)
                {
                    switch (function.type)
                    {
                        case CharacterFlagType.MakeStatusCostZero:
                            if (this.data.cardType == CardType.Status)
                            {
                                return true;
                            }
                            break;
                        case CharacterFlagType.MakeMoveGeneralCostZero:
                            if (this.data.cardType == CardType.GeneralMove)
                            {
                                return true;
                            }
                            break;
                        case CharacterFlagType.MakeRefCardCostZero:
                            if (this.data.IsSameData(function.cardDataRef))
                            {
                                return true;
                            }
                            break;
                    }
                }
            }

            return false;
        }

        public bool HasEnoughEnergyToPlay(ArenaInfo arenaInfo, CharacterBase chara)
        {
            if (this.HasCardFlag(CardFlagType.Unplayable))
            {
                return false;
            }

            return this.GetAdjustedEnergy(arenaInfo, chara) <= arenaInfo.energyCnt;
        }
        #endregion

        #region Numbers
        private MainNumberType GetMainNumberType()
        {
            if (this.data.attack > 0)
            {
                return MainNumberType.Attack;
            }

            if (this.data.defend > 0)
            {
                return MainNumberType.Defend;
            }

            if (this.data.move > 0)
            {
                return MainNumberType.Move;
            }

            return MainNumberType.None;
        }

        private int GetUpgradeValueOf(MainNumberType type)
        {
            return this.GetMainNumberType() == type ? this.cardInfo.upgradeValue : 0;
        }

        public int GetAdjustedMove()
        {
            CardData increaseData = this.GetUsingIncreaseData();
            return this.data.move + this.GetUpgradeValueOf(MainNumberType.Move) + (increaseData != null ? increaseData.move : 0);
        }

        public int GetAdjustedAttack()
        {
            CardData increaseData = this.GetUsingIncreaseData();
            return this.data.attack + this.GetUpgradeValueOf(MainNumberType.Attack) + (increaseData != null ? increaseData.attack : 0)
                + this.GetTempSum(o => o.addAttack);
        }

        public int GetAdjustedDefend()
        {
            CardData increaseData = this.GetUsingIncreaseData();
            return this.data.defend + this.GetUpgradeValueOf(MainNumberType.Defend) + (increaseData != null ? increaseData.defend : 0)
                + this.GetTempSum(o => o.addDefend);
        }

        public bool IsShowMainNumber()
        {
            return this.GetMainNumberType() != MainNumberType.None;
        }

        /// <summary>
        /// The main number as the data gives it.
        /// </summary>
        public int GetOriginNumber()
        {
            switch (this.GetMainNumberType())
            {
                case MainNumberType.Attack:
                    return this.data.attack;
                case MainNumberType.Defend:
                    return this.data.defend;
                case MainNumberType.Move:
                    return this.data.move;
            }

            return 0;
        }

        /// <summary>
        /// The main number with upgrades, increase and temporary additions.
        /// </summary>
        public int GetAdjustNumber()
        {
            switch (this.GetMainNumberType())
            {
                case MainNumberType.Attack:
                    return this.GetAdjustedAttack();
                case MainNumberType.Defend:
                    return this.GetAdjustedDefend();
                case MainNumberType.Move:
                    return this.GetAdjustedMove();
            }

            return 0;
        }

        /// <summary>
        /// The main number as it would work now: a combat card adds the numbers of the owner's
        /// equipment for its hand (as UsingActionMethod does), and damage or block is worked out
        /// against the owner's and the target's statuses.
        /// </summary>
        public int GetAdjustNumberByEnvironment(CardNumberEnvironment env)
        {
            CharacterEquipment equipment = env.GetUsingEquipment(this);
            Card equipCard = equipment != null && equipment.card != this && this.data.cardType == CardType.UseEquip ? equipment.card : null;
            UsingCardFlags usingCardFlags = new UsingCardFlags(this, equipment);

            switch (this.GetMainNumberType())
            {
                case MainNumberType.Attack:
                    {
                        int attackPower = this.GetAdjustedAttack() + (equipCard != null ? equipCard.GetAdjustedAttack() : 0);
                        return AttackDamageCalculator.GetAttackDamage(attackPower, env.owner, env.target, usingCardFlags, env.arenaInfo, env.cardCtrl, equipment);
                    }
                case MainNumberType.Defend:
                    {
                        int defendPower = this.GetAdjustedDefend() + (equipCard != null ? equipCard.GetAdjustedDefend() : 0);
                        return DefendValueCalculator.GetDefendValue(defendPower, env.owner, usingCardFlags);
                    }
                case MainNumberType.Move:
                    return this.GetAdjustedMove() + (equipCard != null ? equipCard.GetAdjustedMove() : 0);
            }

            return 0;
        }

        public int GetMultiAttackCount()
        {
            return new UsingCardFlags(this).GetMultiAttackCount();
        }
        #endregion

        #region Increase
        public CardData GetIncreaseData()
        {
            return this.data.increaseData;
        }

        private CardData GetUsingIncreaseData()
        {
            if (!this.isUsingIncrease)
            {
                return null;
            }

            return this.data.increaseData;
        }

        private int GetIncreaseMax()
        {
            if (this.data == null)
            {
                return 0;
            }

            return this.data.increase + this.cardInfo.upgradeIncreaseMax + this.GetTempSum(o => o.addIncrease);
        }

        public int GetOriginIncrease()
        {
            return this.data.increase;
        }

        /// <summary>
        /// Uses of the increase power left in this fight.
        /// </summary>
        public int GetAdjustedIncrease()
        {
            return this.increaseCount;
        }

        public void RestoreIncreaseTimes()
        {
            this.increaseCount = this.GetIncreaseMax();
            if (this.increaseCount < 0)
            {
                this.increaseCount = 0;
            }
        }

        public bool IsUsedAnyIncrease()
        {
            return this.increaseCount < this.GetIncreaseMax();
        }

        public void AddIncreaseCount(int count)
        {
            this.increaseCount = Mathf.Min(this.increaseCount + count, this.GetIncreaseMax());
        }

        /// <summary>
        /// The power can be switched while it has uses left, or off while it is on.
        /// </summary>
        public bool CanUseIncreasePower()
        {
            if (!this.data.HasIncreaseFunction())
            {
                return false;
            }

            return this.isUsingIncrease || this.increaseCount > 0;
        }

        public bool SwitchIncrease()
        {
            if (!this.CanUseIncreasePower())
            {
                return false;
            }

            this.isUsingIncrease = !this.isUsingIncrease;
            return true;
        }

        public void DisableIncrease()
        {
            this.isUsingIncrease = false;
        }

        public void CostIncrease()
        {
            if (this.increaseCount > 0)
            {
                this.increaseCount -= 1;
            }
        }
        #endregion

        #region Upgrade and levelup
        public void UpgradeEquipment()
        {
            this.cardInfo.upgradeValue += 1;
        }

        public void UpgradeIncrease()
        {
            this.cardInfo.upgradeIncreaseMax += 1;
            this.increaseCount += 1;
        }

        /// <summary>
        /// Price of the next equipment upgrade: the base price, and the added price once more for
        /// each upgrade the card already has. With isUpgraded, the card has just been upgraded and
        /// the price of that upgrade is given.
        /// </summary>
        public int GetPriceOfUpgradeEquipment(ArenaInfo arenaInfo, bool isUpgraded)
        {
            int times = this.cardInfo.upgradeValue - (isUpgraded ? 1 : 0);
            if (times < 0)
            {
                times = 0;
            }

            return arenaInfo.arenaData.priceOfUpgradeEquipment + arenaInfo.arenaData.addPriceOfUpgradeEquipment * times;
        }

        public int GetPriceOfUpgradeIncrease(ArenaInfo arenaInfo, bool isUpgraded)
        {
            int times = this.cardInfo.upgradeIncreaseMax - (isUpgraded ? 1 : 0);
            if (times < 0)
            {
                times = 0;
            }

            return arenaInfo.arenaData.priceOfUpgradeIncrease + arenaInfo.arenaData.addPriceOfUpgradeIncrease * times;
        }

        public bool CanLevelup()
        {
            return this.data.HasLevelup();
        }

        /// <summary>
        /// Becomes the levelled-up card, keeping colour and upgrades.
        /// </summary>
        public void LevelupCard()
        {
            if (!this.CanLevelup())
            {
                return;
            }

            this.data = this.data.levelupCard;
            this.cardInfo.key = this.data.name;
            this.RestoreIncreaseTimes();
        }

        public void SetCardColor(CardAttackColor attColor)
        {
            this.cardInfo.attColor = attColor;
        }

        public void SwapCardColor()
        {
            switch (this.cardInfo.attColor)
            {
                case CardAttackColor.Left:
                    this.cardInfo.attColor = CardAttackColor.Right;
                    break;
                case CardAttackColor.Right:
                    this.cardInfo.attColor = CardAttackColor.Left;
                    break;
            }
        }
        #endregion
    }
}
