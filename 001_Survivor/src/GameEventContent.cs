/*
 * What one game event entry acts on: health, money, deck cards, equipment, items, character flags
 * or ExitLoop; None acts on nothing.
 */
namespace Survivor
{
    public enum GameEventContent
    {
        None,           // 什么都没有

        Hp,             // 角色状态
        HpMaxPercent,
        HpCurrentPercent,
        HpMax,

        Money,          // 资源
        MoneyPercent,

        AddCard,        // 卡组
        RemoveCard,
        LevelupCard,
        CloneCard,

        AddEquipments,
        
        AddItems,
        
        AddCharacterFlag,     // 加减状态时
        
        EquipmentLeft,
        EquipmentRight,
        
        ExitLoop,
    }
}
