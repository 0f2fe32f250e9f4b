namespace Survivor
{
    /// <summary>
    /// 符号地砖选择类型
    /// </summary>
    public enum SymbolTileSelectType
    {
        /// <summary>
        /// EnemyAttack is kept apart to style enemy intent.
        /// </summary>
        Move,           // 移动
        Attack,         // 攻击
        UseCard,        // 使用卡片
        EnemyAttack,    // 敌方攻击
        Combine,
        CombineTile,
        SelectRange,
        SelectRangeTile,
    }
}
