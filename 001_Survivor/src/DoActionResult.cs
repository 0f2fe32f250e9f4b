namespace Survivor
{
    public enum DoActionResult
    {
        /// <summary>
        /// Only the first five values mean an action took place; the rest give why it was refused.
        /// </summary>
        Donothing,          // 什么都没做
        DoMove,             // 执行移动
        DoAttack,           // 攻击
        DoDefend,           // 防御
        DoUseCard,          // 使用卡片
        NotIncludeActionMap,    // 不包含在Action Map中
        DoActButStruggling, // 不可行动
        DoActButNeedReload, // 需要装填
        DoActButFreezeMove,  // 被冻结 
    }
}
