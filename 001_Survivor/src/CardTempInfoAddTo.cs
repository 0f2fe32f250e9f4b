namespace Survivor
{
    /// <summary>
    /// 卡片临时属性增益的作用范围
    /// </summary>
    public enum CardTempInfoAddTo
    {
        /// <summary>
        /// 回合结束消失
        /// </summary>
        Round,

        /// <summary>
        /// 战斗结束消失
        /// </summary>
        Fight,
        
        /// <summary>
        /// 行动后消失
        /// </summary>
        Action
    }
}
