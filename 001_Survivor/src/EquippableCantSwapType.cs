namespace Survivor
{
    public enum EquippableCantSwapType
    {
        /// <summary>
        /// 已经使用过
        /// </summary>
        Used,
        
        /// <summary>
        /// 没法取消装备
        /// </summary>
        DisableUnequip,
    }
}
