using System;

namespace Survivor
{
    /// <summary>
    /// The saved part of a card: which CardData it is (key = asset name), the hand colour of a
    /// combat card and the upgrades bought for it.
    /// </summary>
    [Serializable]
    public class CardInfo
    {
        public string key = string.Empty;
        public CardAttackColor attColor = CardAttackColor.None;
        /// <summary>
        /// Extra uses of the increase power.
        /// </summary>
        public int upgradeIncreaseMax;
        /// <summary>
        /// Added to the card's main number (attack, defend or move).
        /// </summary>
        public int upgradeValue;

        public CardInfo()
        {
        }

        public CardInfo(string key)
        {
            this.key = key;
        }

        public CardInfo ShallowCopy()
        {
            return (CardInfo)this.MemberwiseClone();
        }

        public int GetUpgradeIncreaseMax()
        {
            return this.upgradeIncreaseMax;
        }

        public int GetUpgradeValue()
        {
            return this.upgradeValue;
        }
    }
}
