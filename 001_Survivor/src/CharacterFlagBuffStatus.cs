namespace Survivor
{
    public enum CharacterFlagBuffStatus
    {
        /// <summary>
        /// None is zero, so an unset flag has no buff category.
        /// </summary>
        None,
        Buff,           // 增益
        Nerf,           // 减益
        Tile,           // 地块
        Trinket,        // 饰品
        AuraBuff,       // 光环/领域增益
        Mission,        // 任务
    }
}
