namespace Survivor
{
    /// <summary>
    /// 角色状态数量显示类型
    /// </summary>
    public enum CharacterFlagAmountVisibleType
    {
        /// <summary>
        /// 普通，有数量就显示
        /// </summary>
        General,
        
        /// <summary>
        /// 叠加类型
        /// </summary>
        Stack
    }
}
