using System;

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
}
