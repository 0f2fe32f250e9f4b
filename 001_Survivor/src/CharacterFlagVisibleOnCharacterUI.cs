namespace Survivor
{
    /// <summary>
    /// 角色状态显示参数
    /// </summary>
    public enum CharacterFlagVisibleOnCharacterUI
    {
        /// <summary>
        /// Chooses when a status icon appears on the character UI.
        /// </summary>
        AlwaysHide,     // 总是不显示
        AlwaysShow,     // 总是显示
        InActiveShow,   // 激活时显示
        HasAmountShow,  // 当拥有数量时显示
        HasStackShow,   // 叠加时显示
    }
}
