namespace Survivor
{
    public enum UICardItemBorderType
    {
        /// <summary>
        /// Border kind by card class.
        /// </summary>
        UICardBorder,       // 常规
        UICardBorder_Item,  // 道具
        UICardBorder_Status, // 状态
        UICardBorder_Trinket // 饰品
    }
}
