namespace Survivor
{
    /// <summary>
    /// 可追踪的行动对象
    /// </summary>
    public interface ITraceable
    {
        /// <summary>
        /// 所处地砖
        /// </summary>
        TileUnit tile { get; }
        
        /// <summary>
        /// 标签文本
        /// </summary>
        string tag { get; }
        
        /// <summary>
        /// 标题文本
        /// </summary>
        string title { get; }
        
        /// <summary>
        /// 是否可追踪
        /// </summary>
        bool canTrace { get; }
        
        /// <summary>
        /// 是否是冻结移动状态
        /// </summary>
        /// <returns></returns>
        bool IsFreezeMove();
    }
}
