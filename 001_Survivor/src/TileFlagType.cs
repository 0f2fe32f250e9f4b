namespace Survivor
{
    /// <summary>
    /// 地砖状态类型
    /// </summary>
    public enum TileFlagType
    {
        /// <summary>
        /// Range entries mark reach; the others mark valid targets.
        /// </summary>
        TileAction,                 // 角色可行动的地砖
        TileActionRange,            // 角色行动范围内的地砖
        TileAttack,                 // 角色可攻击的地砖
        TileAttackRange,            // 角色攻击范围内的地砖
        TileSelf,                   // 角色自己所在的地砖
    }
}
