namespace Survivor
{
    public enum GameDifficultyType
    {
        /// <summary>
        /// 普通难度
        /// </summary>
        General,
        
        /// <summary>
        /// 简单难度
        /// </summary>
        Rookie,
        
        /// <summary>
        /// 挑战难度
        /// </summary>
        Challenge
    }
}
