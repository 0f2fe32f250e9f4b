namespace Survivor
{
    /// <summary>
    /// 执行区域类型
    /// 卡片执行区域从这些类型中选择
    /// </summary>
    public enum ExecuteAreaType
    {
        /// <summary>
        /// None and NoUse differ: NoUse means an area exists but is not shown.
        /// </summary>
        None,
        Single,     // 指定单格
        Circle,     // 角色周围一圈
        Sector,     // 角色扇形
        Cleave,     // 指定单格，以及方向的散射区域
        Line,       // 角色朝向的线型
        NoUse,      // 不显示区域    
        LineWidth,  // 角色朝向的线型加宽
        /// <summary>
        /// ForceExeAreaToThird switches a card's range to ThirdCircle.
        /// </summary>
        ThirdCircle, // 单格 + 三圈
        DirectCircle,// 单格 + 自己八方向
    }

    /// <summary>
    /// 战斗中的 Spawn 类型
    /// </summary>
    public enum FightSpawnType
    {
        None,
        NoNeighbor,         // 相邻的各个方向上没有其它角色
    }
}
