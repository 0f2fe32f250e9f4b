/*
 * Slot graphic for a card: equipment, charm trinket or another trinket.
 */
namespace Survivor
{
    public enum UICardItemSlotType
    {
        UISlotEquip,            // 装备
        UISlotTrinketCharm,     // 护身符
        UISlotTrinketOther      // 其它饰品
    }
}
