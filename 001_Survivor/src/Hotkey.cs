/*
 * Hotkeys in gameplay: the tile info toggle, end turn press and release, the two increase buttons,
 * two equipment slots, nine hand positions and three item pack slots.
 */
namespace Survivor
{
    public enum Hotkey
    {
        UIGamePlay_CardOfTile,          // 切换角色高亮Tile信息
        
        UIGamePlay_EndTurnBtnDown,      // 结束回合按钮 Down
        UIGamePlay_EndTurnBtnUp,        // 结束回合按钮 Up
        
        UIGamePlay_EquipmentIncreaseLeft,        // 强化按钮
        UIGamePlay_EquipmentIncreaseRight,
        
        UIGamePlay_EquipmentSlotRight,          // 右边装备槽
        UIGamePlay_EquipmentSlotLeft,           // 左边装备槽
        
        /// <summary>
        /// One entry for each hand position, nine in all.
        /// </summary>
        UIGamePlay_Hand_1,              // 手牌
        UIGamePlay_Hand_2,
        UIGamePlay_Hand_3,
        UIGamePlay_Hand_4,
        UIGamePlay_Hand_5,
        UIGamePlay_Hand_6,
        UIGamePlay_Hand_7,
        UIGamePlay_Hand_8,
        UIGamePlay_Hand_9,
        
        UIGamePlay_ItemPack_1,          // 道具包
        UIGamePlay_ItemPack_2,
        UIGamePlay_ItemPack_3
    }
}
