/*
 * UI slots: two hands, recycle, three item packs and three trinkets.
 */
namespace Survivor
{
    public enum UIEquipSlotType
    {
        Left,
        Right,
        Recycle,
        ItemPack00,
        ItemPack01,
        ItemPack02,
        Trinket00,
        Trinket01,
        Trinket02
    }
}
