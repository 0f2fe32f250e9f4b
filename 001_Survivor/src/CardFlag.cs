using System;
using UnityEngine;

namespace Survivor
{
    /// <summary>
    /// One flag of a card: its kind, its value and the data it refers to. The Temp* fields tell
    /// which flag a card flag puts on other cards, and for how long.
    /// </summary>
    [Serializable]
    public class CardFlag
    {
        public CardFlagType flag;
        public float value;
        public CardData cardDataRef;
        public CharacterFlagData characterFlagDataRef;
        public bool isHideCardDataRefOnUIKeyword;
        public CardFlagType tempCardFlagAddType;
        public CardTempInfoAddTo tempInfoAddTo;

        public CardFlag()
        {
        }

        public CardFlag(CardFlagType flag, float value)
        {
            this.flag = flag;
            this.value = value;
        }

        /// <summary>
        /// Kinds whose rule reads cardDataRef.
        /// </summary>
        public bool IsRequireCardDataRef()
        {
            switch (this.flag)
            {
                case CardFlagType.AddDmgByTotalCardCnt:
                case CardFlagType.AddDmgByHand:
                case CardFlagType.AddSrcCharFlagByCostHand:
                case CardFlagType.SetTrap:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A flag has a keyword when the card flag strings hold an entry named after its kind.
        /// </summary>
        public bool HasKeyword()
        {
            var db = StringDB_CardFlag.instance;
            if (db == null)
            {
                return false;
            }

            string key = this.flag.ToString();
            return db.GetStringGroup(key).Count > 0;
        }

        public string GetKeyword()
        {
            return StringDB_CardFlag.instance.GetLocString(this.flag.ToString());
        }

        /// <summary>
        /// The "{kind}Desc" string: {0} is the value, {1} the referenced status or card.
        /// </summary>
        public string GetDesc()
        {
            string desc = StringDB_CardFlag.instance.GetLocString(this.flag.ToString() + "Desc");
            if (string.IsNullOrEmpty(desc))
            {
                return desc;
            }

            string refName = string.Empty;
            if (this.characterFlagDataRef != null)
            {
                refName = this.characterFlagDataRef.GetKeyword();
            }
            else if (this.cardDataRef != null && !this.isHideCardDataRefOnUIKeyword)
            {
                refName = this.cardDataRef.GetTitle();
            }

            return desc.Replace("{0}", Mathf.RoundToInt(this.value).ToString()).Replace("{1}", refName);
        }
    }
}
