/*
 * Modes in which the deck equipment view is opened.
 */
namespace Survivor
{
    public enum UIDeckEquipMode
    {
        Equip,
        NewEquip,
        SellCards,
        GetItemOnEndFight,
        NewTrinket,
        LostItems,
        MissionReward
    }
}
